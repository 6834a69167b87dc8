/*
 * Keeps a pool of hidden vandals created at Start and, while active, releases one at random
 * intervals based on a percentage roll, until its own limit or the world-wide vandal limit is
 * reached. Spawn chance, limit and time range come from DynamicFields, and the pool size equals
 * the limit. SpawnVandal reschedules itself through Invoke, with guards so only one call is
 * pending. Once a limit stops it, VandalKilled or the VandalCanRestartSpawn event starts it again.
 * Only the active flag is saved; loading an inactive state also stops the level start from
 * reactivating the spawner.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class VandalSpawner : StateBehaviour
{
    public GameObject m_SpawnPrefab;

    private bool m_SpawnerActive;
    /// <summary>
    /// Cleared by Load when the saved state was inactive, so OnLevelStarted leaves the spawner off.
    /// </summary>
    private bool m_SpawnerActiveOnLevelStart;
    private int m_SpawnChance;
    private int m_SpawnLimit;
    private float m_SpawnTimeMin;
    private float m_SpawnTimeMax;
    /// <summary>
    /// Holds only pooled, hidden vandals; SpawnVandal removes from it and VandalKilled adds back.
    /// </summary>
    private List<Vandal> m_Vandals;         //list with vandals, all dead at game start
    private int m_VandalsSpawned;           //number of spawned vandals
    /// <summary>
    /// Taken from the first pooled vandal's field and given to each vandal it releases.
    /// </summary>
    private Field ParentField;

    protected void Start()
    {
        Utils.SetVisible(gameObject, false);
        m_Vandals = new List<Vandal>();
        m_SpawnerActive = false;
        m_SpawnerActiveOnLevelStart = true;

        // A missing key only logs an error and leaves the value at 0. With no spawnlimit or no
        // DynamicFields component, no vandals are created and ParentField stays unset.
        DynamicFields dynamicFields = GetComponent<DynamicFields>();
        if (dynamicFields != null)
        {
            if (dynamicFields.HasField("spawnchance"))
            {
                m_SpawnChance = Utils.ToInt(dynamicFields.GetValue("spawnchance"));
            }
            else
            {
                Debug.LogError("Burglar spawner error: no spawnChance value set");
            }

            if (dynamicFields.HasField("spawnlimit"))
            {
                m_SpawnLimit = Utils.ToInt(dynamicFields.GetValue("spawnlimit"));
            }
            else
            {
                Debug.LogError("Burglar spawner error: no spawnLimit value set");
            }

            if (dynamicFields.HasField("spawntime"))
            {
                // x is the minimum and y the maximum delay in seconds between spawn attempts.
                Vector2 spawnTime = Utils.ToVector2(dynamicFields.GetValue("spawntime"));
                m_SpawnTimeMin = spawnTime.x;
                m_SpawnTimeMax = spawnTime.y;
            }
            else
            {
                Debug.LogError("Burglar spawner error: no spawnTime values set");
            }
        }

        m_VandalsSpawned = 0;

        //prepare vandals array at start of game.
        for (int i = 0; i < m_SpawnLimit; i++)
        {
            m_Vandals.Add(SpawnCreature());
        }

        // set spawner to parent field
        if (m_Vandals.Count > 0)
            GetComponent<HomeObject>().ParentField = ParentField = m_Vandals[0].ParentField;

        // Both bindings are removed in OnDestroy through Unbind(this).
        Singleton<EventManager>.Instance.Bind(GameEvent.VandalCanRestartSpawn, this, delegate(object param) { OnVandalCanRestartSpawn(); });
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, delegate(object param) { OnLevelStarted(); });
    }

    public override string UniqueID
    {
        // Identity for saving is name plus x and y position, so two same-named spawners at the
        // same x and y share one key.
        get { return string.Format("{0}_{1}_{2}", this.name, this.transform.position.x, this.transform.position.y); }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["spawnerActive"] = m_SpawnerActive;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);

        // ActivateSpawner also schedules the first spawn attempt if the spawner was inactive.
        if (Convert.ToBoolean(ctx["spawnerActive"]))
        {
            ActivateSpawner();
        }
        else
        {
            DeactivateSpawner();
            m_SpawnerActiveOnLevelStart = false;
        }
    }

    private void OnLevelStarted()
    {
        if (m_SpawnerActiveOnLevelStart)
        {
            ActivateSpawner();
        }
    }

    //Creates new instance of vandal
    private Vandal SpawnCreature()
    {
        // Creates one vandal for the pool at the spawner's position and leaves it hidden and
        // marked dead.
        GameObject vandalObject = (GameObject)Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity);
        Vandal vandal = vandalObject.GetComponent<Vandal>();
        vandal.setHome(GetComponent<HomeObject>());

        vandal.SetSpawner(this);
        vandal.SwitchToAttackMode();
        vandal.IsAlive = false;

        Utils.SetVisible(vandal.gameObject, false);
        // Alpha is set to 0 instantly so the later FadeTo(1, 0.5) fades the vandal in.
        iTween.FadeTo(vandal.gameObject, 0f, 0f);

        return vandal;
    }

    /// <summary>
    /// Only clears the flag; a pending SpawnVandal still runs but returns early without
    /// rescheduling.
    /// </summary>
    public void DeactivateSpawner()
    {
        if (m_SpawnerActive == false)
            return;

        m_SpawnerActive = false;
    }

    public void ActivateSpawner()
    {
        if (m_SpawnerActive == true)
            return;

        m_SpawnerActive = true;
        BeginVandalSpawnEvent();
    }

    private void OnVandalCanRestartSpawn()
    {
        if (!IsInvoking("SpawnVandal"))
        {
            BeginVandalSpawnEvent();
        }
    }

    /// <summary>
    /// The guard prevents a second pending call. With spawntime (10, 20), the next attempt comes 10
    /// to 20 seconds later.
    /// </summary>
    private void BeginVandalSpawnEvent()
    {
        float randomTime = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);

        if (!IsInvoking("SpawnVandal"))
            Invoke("SpawnVandal", randomTime);
    }

    private void SpawnVandal()
    {
        if (!m_SpawnerActive)
            return;

        if (m_VandalsSpawned < m_SpawnLimit && !GameWorld.Instance.IsVandalLimitReached())
        {
            // The integer Range excludes its upper bound and yields 0 to 98, so spawnchance 50
            // succeeds on 50 of 99 values.
            int chance = UnityEngine.Random.Range(0, 99);
            if (chance < m_SpawnChance)
            {
                // Takes the last pooled vandal, moves it to the spawner and makes it visible
                // before ResetAttackVandal starts its wandering.
                Vandal vandal = m_Vandals[m_Vandals.Count - 1];

                m_Vandals.RemoveAt(m_Vandals.Count - 1);
                vandal.transform.position = transform.position;
                vandal.ParentField = ParentField;

                Utils.SetVisible(vandal.gameObject, true);
                iTween.FadeTo(vandal.gameObject, 1f, 0.5f);

                GameWorld.Instance.OnVandalSpawn();
                m_VandalsSpawned++;
                vandal.ResetAttackVandal();
            }
        }

        // Rescheduled whether or not the roll succeeded, but only while both limits allow another
        // vandal.
        if (m_VandalsSpawned < m_SpawnLimit && !GameWorld.Instance.IsVandalLimitReached())
        {
            BeginVandalSpawnEvent();
        }
    }

    /// <summary>
    /// The check runs before the decrement: at the limit no attempt was pending, so one is
    /// scheduled. For example, with limit 3 and 3 out, a timer starts and the count drops to 2.
    /// </summary>
    public void VandalKilled(Vandal vandal)
    {
        //was max. number of vandals -> begin respawn event after that one is killed
        if (m_VandalsSpawned == m_SpawnLimit)
        {
            BeginVandalSpawnEvent();
        }

        m_VandalsSpawned--;

        Utils.SetVisible(vandal.gameObject, false);
        iTween.FadeTo(vandal.gameObject, 0f, 0f);

        m_Vandals.Add(vandal);
        GameWorld.Instance.OnVandalKilled();
    }

    /// <summary>
    /// Destroys the vandals still pooled in m_Vandals; vandals out in the level are not in the
    /// list.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_Vandals != null)
        {
            foreach(Vandal vandal in m_Vandals)
            {
                Destroy(vandal.gameObject);
            }
        }

        if (Singleton<EventManager>.Instance)Singleton<EventManager>.Instance.Unbind(this);
    }
}
