/*
 * Keeps a pool of hidden ghosts and releases them one at a time on a random timer, but only once a
 * ghost hunter is active and the path is clear. Start reads the spawn chance, the spawn limit and
 * the time range from DynamicFields, then pre-creates one hidden ghost per allowed spawn. The
 * GhostHunterActive event and onPathClear both lead to CheckIfAbleToSpawn, which starts a
 * self-rescheduling SpawnGhost timer. GhostKilled hides a ghost, returns it to the pool and
 * restarts the timer if it had stopped at the limit. Save and Load keep the two gate flags and
 * replay them through the same handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GhostSpawner : StateBehaviour
{
    
    public GameObject m_SpawnPrefab;
    
    /// <summary>
    /// Set once by ActivateSpawner, so a second activation cannot start a parallel timer chain.
    /// </summary>
    private bool m_SpawnerActive;
    
    private bool m_HunterActive;
    
    private  bool m_PathClear;
    
    private int m_SpawnChance;
    
    private int m_SpawnLimit;
    
    private float m_SpawnTimeMin;
    
    private float m_SpawnTimeMax;

    /// <summary>
    /// Pool of ghosts that are not in play: SpawnGhost takes from the end and GhostKilled appends,
    /// so the pool size plus m_GhostsSpawned stays equal to the spawn limit.
    /// </summary>
    private List<Ghost> m_Ghosts;

    /// <summary>
    /// Number of pooled ghosts currently released into play, bounded by m_SpawnLimit.
    /// </summary>
    private int m_GhostsSpawned;

    private Field ParentField;

    protected void Start()
    {
        Utils.SetVisible(gameObject, false);
        
        m_Ghosts = new List<Ghost>();
        m_SpawnerActive = false;
        
        m_HunterActive = false;
        m_PathClear = false;
        
        DynamicFields fields = GetComponent<DynamicFields>();
        // Without DynamicFields every setting stays 0, so no ghosts are pooled and the time range
        // is 0 to 0.
        if(fields != null)
        {
            if(fields.HasField("spawnchance"))
            {
                m_SpawnChance = Utils.ToInt(fields.GetValue("spawnchance"), 0);
            }
            else
            {
                Debug.LogError("Ghost spawner error: no spawnChance value set");
            }
            
            if(fields.HasField("spawnlimit"))
            {
                m_SpawnLimit = Utils.ToInt(fields.GetValue("spawnlimit"), 0);
            }
            else
            {
                Debug.LogError("Ghost spawner error: no spawnLimit value set");
            }
            
            if(fields.HasField("spawntime"))
            {
                // x is the shortest and y the longest delay in seconds, both passed to
                // Random.Range.
                Vector2 spawnTime = Utils.ToVector2(fields.GetValue("spawntime"));
                m_SpawnTimeMin = spawnTime.x;
                m_SpawnTimeMax = spawnTime.y;
            }
            else
            {
                Debug.LogError("Ghost spawner error: no spawnTime values set");
            }
        }

        m_GhostsSpawned = 0;
        // The whole pool is built up front, so spawning later only repositions and shows an
        // existing ghost.
        for(int i = 0; i < m_SpawnLimit; i++)
        {
            m_Ghosts.Add(SpawnCreature());
        }

        // Each released ghost is given this field; it stays null when the limit is 0.
        if(m_Ghosts.Count > 0)
            ParentField = m_Ghosts[0].ParentField;
        
        // Both bindings are removed by Unbind in OnDestroy.
        Singleton<EventManager>.Instance.Bind(GameEvent.GhostHunterActive, this, param => OnGhostHunterActive());
        Singleton<EventManager>.Instance.Bind(GameEvent.GhostCanRestartSpawn, this, param => OnGhostCanRestartSpawn());
    }
    
    public override string UniqueID
    {
        get
        {
           // For example, "Spawner" at (3, 4.5) gives "Spawner_3_4.5", so spawners sharing a name
           // need different positions to be saved apart.
           return name +"_"+ transform.position.x +"_"+ transform.position.y;
        }
    }
    
    public override void Save (StateContext ctx)
    {
        base.Save(ctx);
        
        ctx["hunterActive"] = m_HunterActive;
        ctx["pathClear"] = m_PathClear;
    }
    
    public override void Load (StateContext ctx)
    {
        base.Load(ctx);
        
        // Replaying through the handlers means that if both flags were saved true, the second call
        // activates the spawner just as in play.
        if(Convert.ToBoolean(ctx["hunterActive"]))
        {
            OnGhostHunterActive();    
        }
        
        if(Convert.ToBoolean(ctx["pathClear"]))
        {
            onPathClear();
        }
    }
    
    private Ghost SpawnCreature()
    {
        // Each ghost starts at the spawner, in attack mode, not alive and hidden; the zero-length
        // fade to alpha 0 makes the later fade to 1 start from transparent.
        GameObject creature = Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;
        
        Ghost ghost = creature.GetComponent<Ghost>();
        
        ghost.setHome(GetComponent<HomeObject>());
        ghost.SwitchToAttackMode();
        ghost.IsAlive = false;
        
        Utils.SetVisible(ghost.gameObject, false);
        
        iTween.FadeTo(ghost.gameObject, 0f, 0f);
        
        return ghost;
    }

    public void onPathClear()
    {
        m_PathClear = true;
        CheckIfAbleToSpawn();
    }

    private void OnGhostHunterActive()
    {
        
        m_HunterActive = true;
        
        CheckIfAbleToSpawn();

    }
    
    public void CheckIfAbleToSpawn()
    {
        if(m_HunterActive && m_PathClear)
        {
            ActivateSpawner();
        }
    }
    
    public void ActivateSpawner()
    {
        // Guards against a second BeginGhostSpawnEvent chain when the gate conditions are met
        // again.
        if(m_SpawnerActive)
            return;
        
        m_SpawnerActive = true;
        
        BeginGhostSpawnEvent();
    }
    
    private void OnGhostCanRestartSpawn()
    {
        // IsInvoking prevents stacking a second pending SpawnGhost when the chain is still
        // running.
        if(m_SpawnerActive && !IsInvoking("SpawnGhost"))
        {
            BeginGhostSpawnEvent();
        }
    }
    
    private void BeginGhostSpawnEvent()
    {
        // The float overload includes both ends, so a range of (2, 5) gives a delay anywhere from
        // 2 to 5 seconds.
        float timeToSpawn = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
        Invoke("SpawnGhost", timeToSpawn);
    }
    
    private void SpawnGhost()
    {
        // Both the local limit and the world-wide ghost limit must leave room.
        if(m_GhostsSpawned < m_SpawnLimit && !GameWorld.Instance.IsGhostLimitReached())
        {
            // The int overload returns 0 to 98, so a spawn chance of 50 succeeds for draws 0 to
            // 49, which is 50 of 99.
            float chance = UnityEngine.Random.Range(0,99);
        
            if(m_SpawnChance > chance)
            {
                // Taking the last element keeps removal at the list's end.
                Ghost ghost = m_Ghosts[m_Ghosts.Count-1];
                m_Ghosts.RemoveAt(m_Ghosts.Count-1);
                
                ghost.transform.position = transform.position;
                ghost.ParentField = ParentField;
                
                Utils.SetVisible(ghost.gameObject, true);
                
                iTween.FadeTo(ghost.gameObject, 1f, 0.5f);
                
                GameWorld.Instance.OnGhostSpawn();
                
                m_GhostsSpawned++;
                ghost.ResetAttackGhost();
            }
        }
        // Reschedules until either limit is reached; the chain then stops until GhostKilled or
        // GhostCanRestartSpawn starts it again.
        if(m_GhostsSpawned < m_SpawnLimit && !GameWorld.Instance.IsGhostLimitReached())
        {
            BeginGhostSpawnEvent();
        }
    }
    
    public void GhostKilled(Ghost ghost)
    {
        // Checked before the decrement: at the limit no timer is pending, so with limit 3 and 3
        // spawned, a kill schedules the next spawn.
        if(m_GhostsSpawned == m_SpawnLimit)
        {
            BeginGhostSpawnEvent();
        }
        
        m_GhostsSpawned--;
        
        Utils.SetVisible(ghost.gameObject, false);
        iTween.FadeTo(ghost.gameObject, 0f, 0f);
        
        // The ghost goes back into the pool for reuse by SpawnGhost.
        m_Ghosts.Add(ghost);
        
        GameWorld.Instance.OnGhostKilled();
    }
    
    protected void OnDestroy()
    {
        if(m_Ghosts != null)
        {
            // Ghosts that are currently in play are not in the pool, so this loop leaves them
            // alone.
            foreach(Ghost ghost in m_Ghosts)
            {
                Destroy(ghost.gameObject);
            }
        }
        
        if(Singleton<EventManager>.Instance)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }
}
