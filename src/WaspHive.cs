/*
 * Pairs an obstacle with a wasp swarm and controls its anger. Awake creates the swarm silent, and
 * Start parks it as a home-bound attack swarm. The first wasp killed anywhere calls
 * OnFirstWaspKilled, which limits the swarm to fields within m_MaxDistance and starts it roaming,
 * once per hive. Finishing the hive's own action kills the swarm.
 */
using UnityEngine;

public class WaspHive : Obstacle
{
    /// <summary>
    /// Radius around the hive that the swarm may fly within, passed to SetMaxDistance.
    /// </summary>
    public float m_MaxDistance = 255f;

    public Object m_WaspPrefab;

    private Color m_OldFieldColor;
    private Wasp m_WaspSwarm;
    /// <summary>
    /// Ensures the swarm is angered once; it is saved so that Load can restore it.
    /// </summary>
    private bool m_WaspAngry;

    protected override void Awake ()
    {
        base.Awake();
        if (m_WaspPrefab != null)
        {
            m_WaspSwarm = (Instantiate(m_WaspPrefab, transform.position, transform.rotation) as GameObject).GetComponent<Wasp>();
        }
        m_WaspSwarm.SetParticleEmission(false, true);
        m_WaspAngry = false;
    }

    protected override void Start()
    {
        base.Start();
        m_WaspSwarm.IsBackAtHive(true);
        m_WaspSwarm.SwitchToAttackMode();
        m_WaspSwarm.HomeHive = this;
    }

    protected override void OnActionFinish()
    {
        // The swarm leaves the chain list before the base action ends, then dies about 1 s later
        // through SwitchToDeath.
        m_WaspSwarm.RemoveFromChainList();
        base.OnActionFinish();
        m_WaspSwarm.SwitchToDeath();
        Singleton<AudioManager>.Instance.PlayFX("g_special_waspHive", transform);
    }

    public void OnFirstWaspKilled()
    {
        if(!m_WaspAngry)
        {
            m_WaspSwarm.SetMaxDistance(transform.position, m_MaxDistance);
            m_WaspSwarm.SwitchToRandomMove();
            m_WaspAngry = true;
        }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);

        ctx["waspAngry"] = m_WaspAngry;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        // When the hive still stands and its swarm was angry, the swarm roams again as after the
        // first wasp killed, so the level continues as it was saved.
        if(System.Convert.ToBoolean(ctx["waspAngry"]) == true && isDead() == true)
        {
            if (m_WaspPrefab != null)
            {
                OnFirstWaspKilled();
            }
        }
    }

    private void ShowPossibleFields()
    {
        Field[] fields = GetComponents<Field>();
        for(int i = fields.Length - 1; i >= 0; i--)
        {
            if(Vector3.Distance(transform.position, fields[i].transform.position) < m_MaxDistance)
            {
                 fields[i].renderer.material.color = Color.blue;
            }
        }
    }
}
