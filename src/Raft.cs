/*
 * Drives a raft that sails a spawner's path of goal fields carrying one cargo item or a coin, then
 * hands itself back to the spawner when the path ends. The spawner calls SetParentSpawner, then
 * GenerateNewResource or GenerateNewCoin, then MoveToNextGoal. Each arrival opens that stop's
 * gate, enables the cargo's collider and schedules the next departure after a random wait.
 * m_CurrentPathId is the shared cursor into the spawner's goal, gate and wait-time lists. A fake
 * action on the raft pauses the departure, and its finish sends the raft on at once; past the last
 * goal the raft fades out and is returned through RaftKilled.
 */
using System;
using System.Collections;
using UnityEngine;

public class Raft : ObstacleCreature
{
    #region private variables
    /// <summary>
    /// Slots 0 to 4 hold Tool, Wood, Rock, Seed and the coin raft, matching the cases in
    /// SelectResource; Awake fills them from child objects by name.
    /// </summary>
    private Obstacle[] m_ResourceList;
    private CoinRaft m_Coin;
    /// <summary>
    /// Gate fetched from the spawner at the last arrival; it is made alive on arrival and made dead
    /// on departure.
    /// </summary>
    private Obstacle m_CurrentGate;
    private Obstacle m_Resource;   
    private string m_GeneratedResource;
    private string m_LastGenResource;
    private ParticleSystem m_Wake;    
    /// <summary>
    /// Index of the next goal to reach. OnArrival advances it after scheduling the departure, so
    /// MoveToNextGoal reads the goal after the one just reached; it is reset to 0 when the path
    /// ends.
    /// </summary>
    private int m_CurrentPathId;
    private float m_RndSpeed;
    private RaftSpawner m_parentSpawner;
    /// <summary>
    /// Copied from the spawner in SetParentSpawner; OnArrival enables the coin collider only when
    /// this is set.
    /// </summary>
    private bool m_HasCoin;
    private int m_ResTypeCount;

    public bool HasCoin
    {
        get { return m_HasCoin; }
        set { m_HasCoin = value; }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        m_FakeObstacle.FakeDead = false;
        m_CurrentPathId = 0;
        Offset = new Vector3(0.0f, 0.0f, 0.0f);
              
        m_ResourceList = new Obstacle[5];
        
        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "Tool":
                {
                    m_ResourceList[0] = child.GetComponent<Obstacle>();
                    break;
                }
                case "Wood":
                {
                    m_ResourceList[1] = child.GetComponent<Obstacle>();
                    break;
                }
                case "Rock":
                {
                    m_ResourceList[2] = child.GetComponent<Obstacle>();
                    break;
                }
                case "Seed":
                {
                    m_ResourceList[3] = child.GetComponent<Obstacle>();
                    break;
                }
                case "Wake":
                {
                    m_Wake = child.GetComponent<ParticleSystem>();
                    break;
                }
                case "CoinRaft":
                {
                    // The coin child fills slot 4 as an Obstacle and is also kept as m_Coin for
                    // coin-specific calls.
                    m_ResourceList[4] = child.GetComponent<CoinRaft>();
                    m_Coin = child.GetComponent<CoinRaft>();
                    break;
                }
            }
        }

        foreach (Obstacle resource in m_ResourceList)
        {
            resource.IsOnRaft = true;
        }
        
        // Time 0 and alpha 0, so the raft starts fully transparent.
        RaftFadeTo(true, false);

    }

    #region delegated calls

    public Obstacle GeneratedResource()
    {
        return m_Resource;
    }

    /// <summary>
    /// Resets every cargo slot: colliders are turned off and makeAlive is called on each, and the
    /// coin is hidden with its collider off. It runs before a new cargo is selected, so only the
    /// selected item is then made dead.
    /// </summary>
    public void HideAllResources()
    {
        foreach(Obstacle o in m_ResourceList)
        {
            o.GetComponent<Collider2D>().enabled = false;
            o.makeAlive();
        }
        m_Coin.HideCoin();
        m_Coin.GetComponent<CircleCollider2D>().enabled = false;
    }


    /// <summary>
    /// Maps a cargo name to its slot and makes that item dead; for the coin it also shows the coin.
    /// Names must match the child names read in Awake.
    /// </summary>
    public void SelectResource(string name)
    {
        switch (name)
        {
            case "Tool":
                {
                    m_Resource = m_ResourceList[0];
                    break;
                }
            case "Wood":
                {
                    m_Resource = m_ResourceList[1];
                    break;
                }
            case "Rock":
                {
                    m_Resource = m_ResourceList[2];
                    break;
                }
            case "Seed":
                {
                    m_Resource = m_ResourceList[3];
                    break;
                }
            case "CoinRaft":
                {
                    m_Resource = m_ResourceList[4];
                    m_Coin.ShowCoin();
                    break;
                }
            default:
                Debug.LogError("Raft Error: Resource Not Found");
                break;
        }
        
        m_Resource.makeDead();
    }
    #endregion

    public void SetParentSpawner(RaftSpawner parent)
    {
        m_parentSpawner = parent;

        m_HasCoin = m_parentSpawner.HasCoin;
    }

    /// <summary>
    /// Departs toward goal m_CurrentPathId, or ends the trip when the spawner has no goal at that
    /// index. Cargo colliders are turned off first, so nothing can be collected while the raft is
    /// moving.
    /// </summary>
    public void MoveToNextGoal()
    {
        foreach (Obstacle o in m_ResourceList)
        {
            o.GetComponent<Collider2D>().enabled = false;
        }

        if (m_Resource.Chained)
            Singleton<ChainManager>.Instance.RemoveFromChainList(m_Resource);

        // When the cargo is not dead the gate closes after 0.4 seconds; otherwise it closes at
        // once.
        if(m_CurrentGate!= null)
            if (!m_Resource.isDead())
                    Invoke("MakeCurrentGateDead", 0.4f);
            else
                    MakeCurrentGateDead() ;

        Field nextGoal = m_parentSpawner.GetGoal(m_CurrentPathId);

        if (nextGoal != null)
        {
            Goto(nextGoal);
            // The wake particles are turned to match the heading: GetDirection plus 90 degrees,
            // converted to radians.
            if (m_TargetField!=null)
                m_Wake.startRotation = Mathf.Deg2Rad * (GetDirection() + 90);

            m_Wake.Play();

            // The set-sail sound plays only on the leg toward the final goal while the cargo is
            // still dead, and is not restarted if it is already playing.
            if ((m_parentSpawner.GetGoal(m_CurrentPathId + 1) == null) && (m_Resource.isDead()))
                if (AudioManager.Instance.IsPlayingFX("g_raft_set_sail") == false)
                    AudioManager.Instance.PlayFX("g_raft_set_sail", 1);
        }
        else
        {
            // Fades out over one second, and the path cursor is reset before the raft returns to
            // the spawner's pool.
            RaftFadeTo(false, false);
            m_CurrentPathId = 0;
            m_parentSpawner.RaftKilled(this);
        }
    }

    public void MakeCurrentGateDead()
    {
        m_CurrentGate.makeDead();
    }

    #region delegated calls

    /// <summary>
    /// Runs when a goal field is reached. It stops the wake, opens this stop's gate, plays the
    /// mooring sound once, and makes the cargo collectable at target with this raft as its
    /// controller. The stop lasts a random time between the goal's x and y wait values; for
    /// example, (2,5) gives 2 to 5 seconds.
    /// </summary>
    public override void OnArrival(Field target)
    {
        base.OnArrival(target);

        m_Wake.Stop();
        m_CurrentGate = m_parentSpawner.GetGate(m_CurrentPathId);

        if(m_CurrentGate!= null)
            m_CurrentGate.makeAlive();

        if (AudioManager.Instance.IsPlayingFX("g_raft_moor") == false)
            AudioManager.Instance.PlayFX("g_raft_moor", 1);

        Vector2 waitTime = m_parentSpawner.GetWaitTime(m_CurrentPathId);

        float rnd = UnityEngine.Random.Range(waitTime.x, waitTime.y);

        if (HasCoin)
            m_Coin.GetComponent<CircleCollider2D>().enabled = true;

        m_Resource.GetComponent<Collider2D>().enabled = true;
        m_Resource.ParentField = target;
        m_Resource.ControllingCreature = this;

        Invoke("MoveToNextGoal", rnd);
        
        // Incremented after GetGate and GetWaitTime have used the current index, so the next
        // departure targets the following goal.
        m_CurrentPathId++;

    }

    public override void OnFakeActionStarted()
    {
        // Cancelling the scheduled departure keeps the raft in place during the fake action.
        CancelInvoke("MoveToNextGoal");
        base.OnFakeActionStarted();
    }

    public override void OnFakeActionFinished()
    {
        // When the fake action ends, the raft leaves at once and the cargo is made alive again.
        Invoke("MoveToNextGoal", 0.0f);

        m_Resource.makeAlive();
        base.OnFakeActionFinished();
    }

    public override void OnFakeCreatureArrived(float workTime)
    {
        base.OnFakeCreatureArrived(workTime);
    }

  
    #endregion

    public void GenerateNewResource(string res)
    {
        // Split with no arguments splits on whitespace. With more than one token, one is picked
        // uniformly; for example, "Wood Rock" gives Range(0,2), so index 0 or 1.
        string[] tokens = res.Split();
        int count = tokens.Length;
        
        HideAllResources();

        if (count > 1)
        {
            int rnd = UnityEngine.Random.Range(0,count);
            string resType = tokens[rnd];
            SelectResource(resType);
        }
        else
            SelectResource(tokens[0]);

        // Fades the raft and the chosen cargo in over one second.
        RaftFadeTo(false, true);
    }

    /// <summary>
    /// The weights are cumulative. For (2,3,5) the bounds are 2, 5 and 10, and Range(0,10) returns
    /// 0..9, so 0–1 gives Coin, 2–4 Coin2 and 5–9 Coin3.
    /// </summary>
    public void GenerateNewCoin(Vector3 coinProbabs)
    {
        int resType1Max = (int)coinProbabs.x;
        int resType2Max = resType1Max + (int)coinProbabs.y;
        int resType3Max = resType2Max + (int)coinProbabs.z;
        int rnd = UnityEngine.Random.Range(0,resType3Max);

        string selected = string.Empty;

        if (rnd < resType1Max)
            selected = "Coin";
        else if (rnd < resType2Max)
            selected = "Coin2";
        else if (rnd < resType3Max)
            selected = "Coin3";
        
        // The coin kind is set before SelectResource shows the coin.
        m_Coin.SetCoins(selected);

        HideAllResources();
        SelectResource("CoinRaft");

        RaftFadeTo(false, true);
    }

    public void SetSpeed(int speed)
    {
        // Read by the progress formula in FixedUpdate; a higher value shortens each leg.
        m_Speed = speed;
    }

    #region Locomotion methods
    protected override void FixedUpdate()
    {
        // Update the position once fixed frame
        if(m_data != null)
        {
            // t is the fraction of the current segment covered: elapsed time times speed and
            // WORKER_SPEED_MOD, divided by the segment length. At t of 1 or more the raft snaps to
            // the segment end and Step moves on to the next segment.
            float t = (Time.time - m_data.StartTime) * m_Speed * WORKER_SPEED_MOD / m_data.Length;
            if (t >= 1.0f)
            {
                transform.position = Vector3.Lerp(m_data.Begin, m_data.End, 1.0f);

                Step();
            }
            else
            {
                transform.position = Vector3.Lerp(m_data.Begin, m_data.End, t);
            }
        }

        // Update sound if the object is visible
        if(this.renderer != null && this.renderer.enabled)
        {
            _sfx.Update(transform);
        }
    }

    protected override void Step()
    {
        // After the base advances to the next segment, the wake is re-aimed toward the new target
        // field.
        base.Step();
        //set particle direction
        if (m_TargetField != null)
            m_Wake.startRotation = Mathf.Deg2Rad * (GetDirection() + 90);
    }

    /// <summary>
    /// Returns a heading in whole degrees from 0 to 359 toward m_TargetField, measured from
    /// straight up and increasing clockwise; m_TargetField must be set. For a target directly
    /// above, atan2 gives -90, so 180 minus trunc(-180.5) is 360, which mod 360 is 0. For a target
    /// directly to the right, atan2 gives 180, trunc(89.5) is 89, and 180 minus 89 is 91.
    /// </summary>
    public float GetDirection()
    {
        Vector2 targetPosition = m_TargetField.transform.position;
        int part = 360;
        float pieace = 360.0f / part;
        return (part / 2 - (int)((Mathf.Atan2(
                    transform.position.y - targetPosition.y,
                    transform.position.x - targetPosition.x
            ) * Mathf.Rad2Deg - 90f - pieace / 2.0f) / pieace)) % part;
    }

    /// <summary>
    /// Turns a 16-step direction index into a wake rotation in 22.5 degree steps. The index is
    /// mirrored and shifted half a turn: 0 becomes 8, giving 8 * -22.5 - 90 = -270 degrees, and 4
    /// stays 4, giving -180 degrees. Inputs 0 to 15 map back into 0 to 15.
    /// </summary>
    public void setDirection(int direction)
    {
        direction = 16 - direction;
        direction += 8;
        if (direction > 15)
        {
            direction -= 16;
        }
        m_Wake.startRotation = Mathf.Deg2Rad * (direction * -22.5f - 90f);
    }
    #endregion

    protected override void OnDestroy()
    {
        m_parentSpawner = null;
    }

    public void RaftFadeTo(bool instant, bool visible)
    {
        float t = 1.0f;
        if (instant)
            t = 0.0f;
        
        float a = 1.0f;
        if (!visible)
            a = 0.0f;

        // Because includechildren is false, the cargo is faded separately below. Stop cancels any
        // running tween first so fades do not overlap.
        Hashtable args = iTween.Hash("time", t, "alpha", a, "includechildren", false);

        iTween.Stop(gameObject);
        iTween.FadeTo(gameObject, args);

        if (m_Resource != null)
        {
            iTween.Stop(m_Resource.gameObject);
            iTween.FadeTo(m_Resource.gameObject, args);
        }
    }

}
