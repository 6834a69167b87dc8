/*
 * Owns a fixed pool of rafts and the ordered path they sail. Awake reads spawn settings from
 * dynamic fields, builds m_SpawnLimit hidden rafts and waits for LevelStarted. From then on, a
 * timer fires SpawnRaft after a random delay. Each firing may launch one pooled raft loaded with a
 * random resource or, in coin frenzy, a weighted coin, and the timer re-arms while fewer than
 * m_SpawnLimit rafts are out. RaftGoal objects fill the goal, gate and wait-time lists through
 * AddGoal, rafts read them by index, and RaftKilled returns a raft to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaftSpawner : StateBehaviour
{
    #region serialized private variables

    public GameObject m_SpawnPrefab;
    public string m_ResourceTypes;
    public int m_SpawnChance;
    public int m_SpawnLimit;

    public string m_Time;
    /// <summary>
    /// Parsed from the "spawntime" string as "min max" seconds between spawn attempts.
    /// </summary>
    private float m_SpawnTimeMin;
    private float m_SpawnTimeMax;

    private bool m_HasCoin;

    #endregion

    #region private variables
    /// <summary>
    /// Pool of idle rafts; launches take from the end and RaftKilled adds back.
    /// </summary>
    private List<Raft> m_Rafts;
    /// <summary>
    /// This and the next two lists run in parallel, indexed by zero-based goal index; any gaps hold
    /// null or a zero wait.
    /// </summary>
    private List<Field> m_RaftGoals;
    private List<Obstacle> m_RaftGates;
    private List<Vector2> m_RaftWaitTimes;

    /// <summary>
    /// Rafts currently out. Each launch adds one and each RaftKilled removes one, so together with
    /// the pool count it sums to m_SpawnLimit.
    /// </summary>
    private int m_RaftsSpawned;

    private Field ParentField; // initial raft spawner parent, used to store raft when killed

    public string m_CoinProbabs;
    private Vector3 m_CoinProbabsVector;

    public string m_RaftSpeed;
    private Vector2 m_RaftSpeedVector;
    #endregion

    public bool HasCoin
    {
        get { return m_HasCoin; }
        set { m_HasCoin = value; }
    }
    protected void Awake()
    {
        Utils.SetVisible(this.gameObject, false);

        m_Rafts = new List<Raft>();
        m_RaftGoals = new List<Field>();
        m_RaftGates = new List<Obstacle>();
        m_RaftWaitTimes = new List<Vector2>();

        DynamicFields dynf = GetComponent<DynamicFields>();

        if (dynf != null)
        {
            //Spawn Chance
            if (dynf.HasField("spawnchance"))
            {
                m_SpawnChance = Utils.ToInt(dynf.GetValue("spawnchance"),0);
            }
            else
                Debug.LogError("Raft spawner error: no spawnChance value set");

            //Spawn Limit
            if (dynf.HasField("spawnlimit"))
            {
                m_SpawnLimit = Utils.ToInt(dynf.GetValue("spawnlimit"),0);
            }
            else
                Debug.LogError("Raft spawner error: no spawnLimit value set");

            if (dynf.HasField("spawntime"))
            {
                m_Time = dynf.GetValue("spawntime");
                
            }
            else
                Debug.LogError("Raft spawner error: no spawnTime values set");

            //Resource Types
            if (dynf.HasField("restypes"))
            {
                m_ResourceTypes = dynf.GetValue("restypes").ToString();
            }
            else
                Debug.LogError("Raft spawner error: no spawnTime values set");

            // Raft speed
            if (dynf.HasField("raftspeed"))
            {
                m_RaftSpeed = dynf.GetValue("raftspeed");
            }                
       }

        Vector2 spawnTimes = Utils.ToVector2(m_Time);

        m_SpawnTimeMin = spawnTimes.x;
        m_SpawnTimeMax = spawnTimes.y;

        m_RaftSpeedVector = Utils.ToVector2(m_RaftSpeed);

        m_RaftsSpawned = 0;

        // Coin rafts are used only in coin frenzy and when the resource type string contains
        // "Coin"; the weights then come from "coinprobabs".
        if (GameWorld.Instance.CoinFrenzy)
        {
            if (m_ResourceTypes.Contains("Coin"))
            {
                if (dynf != null)
                {
                    m_CoinProbabs = dynf.GetValue("coinprobabs");
                }
                m_CoinProbabsVector = Utils.ToVector3(m_CoinProbabs);
                m_HasCoin = true;
            }
            else
                m_HasCoin = false;
        }
        else
            m_HasCoin = false;


        // All rafts are created up front. A spawn limit of zero leaves the list empty, and no
        // raft is ever parked back.
        for (int i = 0; i < m_SpawnLimit; ++i)
        {
            m_Rafts.Add(SpawnCreature());
        }

        // The first raft's field is kept as the place where returned rafts are parked.
        if (m_Rafts.Count > 0)
            ParentField = m_Rafts[0].ParentField;
        EventManager.Instance.Bind(GameEvent.LevelStarted, this,
            (object param) =>
            {
                OnLevelStarted();
            });

    }
    protected void OnLevelStarted()
    {
        BeginRaftSpawnEvent();
    }
    private Raft SpawnCreature()
    {
        GameObject raftObject = Instantiate(m_SpawnPrefab, this.transform.position, Quaternion.identity) as GameObject;
        Raft raft = raftObject.GetComponent<Raft>();
        // Overwritten with the spawner's own flag by SetParentSpawner when the raft is launched.
        raft.HasCoin = true;
        raft.setHome(GetComponent<HomeObject>());
        Utils.SetVisible(raft.gameObject, false);
        raft.HideAllResources();
        return raft;
    }

    /// <summary>
    /// Stores a goal at a one-based id; for example, id 3 pads each list to three entries and
    /// writes index 2, so goals may register in any order. The lists are created here if still
    /// null, so a goal can be added whether or not Awake has run.
    /// </summary>
    public void AddGoal(int id, Obstacle gate, Vector2 waitTime, Field field)
    {
        id--;
        if (m_RaftGoals == null)
            m_RaftGoals = new List<Field>();
        if (m_RaftGates == null)
            m_RaftGates = new List<Obstacle>();
        if (m_RaftWaitTimes == null)
            m_RaftWaitTimes = new List<Vector2>();

        while (m_RaftGoals.Count - 1 < id)
            m_RaftGoals.Add(null);

        while (m_RaftGates.Count - 1 < id)
            m_RaftGates.Add(null);

        while (m_RaftWaitTimes.Count - 1 < id)
            m_RaftWaitTimes.Add(new Vector2(0.0f, 0.0f));

        m_RaftGoals[id] = field;
        m_RaftGates[id] = gate;
        m_RaftWaitTimes[id] = waitTime;
    }

    /// <summary>
    /// Returns null past the end, which MoveToNextGoal treats as the end of the path.
    /// </summary>
    public Field GetGoal(int id)
    {
        if (id < m_RaftGoals.Count)
            return m_RaftGoals[id];

        return null;
    }

    public Obstacle GetGate(int id)
    {
        if (id < m_RaftGates.Count)
            return m_RaftGates[id];

        return null;
    }

    public Vector2 GetWaitTime(int id)
    {
        if (id < m_RaftWaitTimes.Count)
            return m_RaftWaitTimes[id];

        return new Vector2(0.0f, 0.0f);
    }

    private void BeginRaftSpawnEvent()
    {
        // Float Range, so the delay can be anywhere from min to max.
        float randomTime = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
        Invoke("SpawnRaft", randomTime);
    }

    private void SpawnRaft()
    {
        if (m_RaftsSpawned < m_SpawnLimit)
        {
            // Range(0, 99) with int arguments returns 0..98, so a spawn chance of 99 or more
            // always launches a raft.
            float rand = UnityEngine.Random.Range(0, 99);
            // A spawn chance of 0 never launches, since the roll is at least 0. A failed roll
            // still re-arms the timer below.
            if (m_SpawnChance > rand)
            {
                Raft raft = m_Rafts[m_Rafts.Count - 1];
                m_Rafts.RemoveAt(m_Rafts.Count - 1);

                raft.transform.position = this.transform.position;
                Utils.SetVisible(raft.gameObject, true);
                
                raft.SetParentSpawner(this);

                // Integer Range excludes the maximum, so "3 6" gives speeds 3 to 5. A zero vector
                // leaves the raft's own speed unchanged.
                if (m_RaftSpeedVector != Vector2.zero)
                    raft.SetSpeed(UnityEngine.Random.Range((int)m_RaftSpeedVector.x, (int)m_RaftSpeedVector.y));

                m_RaftsSpawned++;

                if (m_HasCoin==false)
                    raft.GenerateNewResource(m_ResourceTypes);
                else
                    raft.GenerateNewCoin(m_CoinProbabsVector);

                raft.MoveToNextGoal();

                
            }
        }

        // Once the limit is reached the timer stops; RaftKilled restarts it.
        if (m_RaftsSpawned < m_SpawnLimit)
            BeginRaftSpawnEvent();

    }

    /// <summary>
    /// Called by a raft that has passed its last goal. It frees a slot, makes the raft's cargo
    /// alive, parks the raft at ParentField and restarts the spawn timer unless one is already
    /// pending.
    /// </summary>
    public void RaftKilled(Raft raft)
    {
        m_RaftsSpawned--;
        raft.GeneratedResource().makeAlive();
        raft.ParentField = ParentField;

        m_Rafts.Add(raft);

        if (IsInvoking("SpawnRaft") == false)
            if (m_RaftsSpawned < m_SpawnLimit)
                BeginRaftSpawnEvent();

    }

    #region delegated methods
    /// <summary>
    /// After unbinding events and cancelling the timer, destroys the pooled rafts and every
    /// registered goal field and gate object.
    /// </summary>
    public void OnDestroy()
    {
        if (Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);

        CancelInvoke();

        if (m_Rafts != null)
            foreach (Raft raft in m_Rafts)
            {
                if (raft != null)
                    Destroy(raft.gameObject);
            }

        if (m_RaftGoals != null)
            foreach (Field raftgoal in m_RaftGoals)
            {
                if (raftgoal != null)
                    Destroy(raftgoal.gameObject);
            }
        if (m_RaftGates != null)
            foreach (Obstacle raftgate in m_RaftGates)
            {
                if (raftgate != null)
                    Destroy(raftgate.gameObject);
            }
    }
    #endregion
}
