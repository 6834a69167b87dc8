/*
 * Pools crows and releases them on a timer. Start reads its settings from DynamicFields, creates
 * spawnlimit hidden crows and activates. Each SpawnCrow call, scheduled at a random time between
 * the spawntime bounds, may take one crow from the pool, place it near the spawner and send it to
 * steal, then schedules the next call. CrowKilled puts a crow back in the pool; only the active
 * flag is saved and loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowSpawner : StateBehaviour
{

	public GameObject m_SpawnCrowPrefab;
	public GameObject m_SpawnCrowMiniPrefab;

	private bool m_SpawnerActive;
	private int m_SpawnChance;
	private int m_SpawnLimit;
	private float m_SpawnTimeMin;
	private float m_SpawnTimeMax;

	private List<Crow> m_Crows;
	private int m_CrowsSpawned;
	private Field ParentField;

	private bool				m_CrowMini = false;
	private bool				m_CrowNoSteal = false;
	/// <summary>
	/// Filled from crowescapesections; the same array object is handed to every crow.
	/// </summary>
	private bool[]				m_CrowEscapeSections = new bool[4];
	private int					m_CrowPosToleranceX = -1;	// initialized also as -1 for default value
	private int					m_CrowPosToleranceY = -1;	// initialized also as -1 for default value



	protected void Start()
	{
		Utils.SetVisible( gameObject, false );

		m_Crows = new List<Crow>();
		m_SpawnerActive = false;

		DynamicFields fields = GetComponent<DynamicFields>();
		if( fields != null )
		{
			if( fields.HasField("spawnchance") )
				m_SpawnChance = Utils.ToInt( fields.GetValue("spawnchance"), 0 );
			else
				Debug.LogError("Crow spawner error: no spawnChance value set");

			if( fields.HasField("spawnlimit") )
				m_SpawnLimit = Utils.ToInt( fields.GetValue("spawnlimit"), 0 );
			else
				Debug.LogError("Crow spawner error: no spawnLimit value set");

			if( fields.HasField("spawntime") )
			{
				// spawntime holds the minimum and maximum delay as the x and y of a Vector2.
				Vector2 spawnTime = Utils.ToVector2( fields.GetValue("spawntime") );
				m_SpawnTimeMin = spawnTime.x;
				m_SpawnTimeMax = spawnTime.y;
			}
			else
				Debug.LogError("Crow spawner error: no spawnTime values set");

			if( fields.HasField("crowmini") )
				m_CrowMini = fields.GetValue("crowmini") == "true"; 

			if( fields.HasField("crownosteal") )
				m_CrowNoSteal = fields.GetValue("crownosteal") == "true"; 

			if( fields.HasField("crowpostolerance") )
			{
				string[] sizesToUse = fields.GetValue ("crowpostolerance").Split (' ');
				// Tolerances are halved with integer division, so crowpostolerance "40 25" places
				// crows within ±20 in x and ±12 in y.
				m_CrowPosToleranceX = (System.Convert.ToInt16(sizesToUse[0]) ) /2;	
				m_CrowPosToleranceY = (System.Convert.ToInt16(sizesToUse[1]) ) /2;	
			}
			
			if( fields.HasField("crowescapesections") )
			{
				string[] sizesToUse = fields.GetValue ("crowescapesections").Split (' ');
				foreach (string section in sizesToUse)
				{
					// Sections in the data are numbered 1–4 and stored at index 0–3, so
					// crowescapesections "1 3" sets indices 0 and 2.
					m_CrowEscapeSections[System.Convert.ToInt16(section) - 1] = true;
				}
			}
		}

		m_CrowsSpawned = 0;

		// The pool holds exactly spawnlimit crows, all built up front; without a spawnlimit field
		// it stays empty.
		for (int i = 0; i < m_SpawnLimit; ++i) { 			
			m_Crows.Add( SpawnCreature() );
		}

		ActivateSpawner();

	}

	public override string UniqueID
	{
		get{ return string.Format("{0}_{1}_{2}",name,transform.position.x,transform.position.y);}
	}

	public override void Save( StateContext ctx )
	{
		base.Save ( ctx );
		ctx["spawnerActive"] = m_SpawnerActive;
	}

	public override void Load(StateContext ctx)
	{

		base.Load ( ctx);

		if (System.Convert.ToBoolean(ctx["spawnerActive"])){
			ActivateSpawner();
		}
		else {
			DeactivateSpawner();
		}
	}


	private Crow SpawnCreature() 
	{
		GameObject o;
		if( m_CrowMini )
		{
			o = Instantiate(m_SpawnCrowMiniPrefab, transform.position, Quaternion.identity ) as GameObject;
		}
		else
		{
			o = Instantiate(m_SpawnCrowPrefab, transform.position, Quaternion.identity ) as GameObject;
		}

		Crow crow = o.GetComponent<Crow>();
		crow.CrowMini = m_CrowMini;
		crow.CrowNoSteal = m_CrowNoSteal;
		crow.CrowEscapeSections = m_CrowEscapeSections;
		crow.setHome (GetComponent<HomeObject>() );
		crow.SetSpawner(this);
		crow.SwitchToAttackMode();
		// Pooled crows start hidden, fully faded out and not alive; SpawnCrow shows them and fades
		// them in.
		crow.IsAlive = false;
		Utils.SetVisible ( crow.gameObject, false );
		iTween.FadeTo (crow.gameObject, 0, 0);
		return crow;
	}

	public void DeactivateSpawner()
	{
		// Only the flag is cleared; a pending SpawnCrow still fires but returns without scheduling
		// another.
		if (!m_SpawnerActive) return;
		m_SpawnerActive = false;
	}

	public void ActivateSpawner()
	{
		if ( m_SpawnerActive ) return;
		m_SpawnerActive = true;
		// A spawn still pending from before a deactivation goes on; no second one is started.
		if (!IsInvoking("SpawnCrow")) BeginCrowSpawnEvent();
	}
	
	private void BeginCrowSpawnEvent()
	{
		float time = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
		Invoke("SpawnCrow", time);
	}

	private void SpawnCrow()
	{
		if (!m_SpawnerActive) return;
		
		// Normal crows wait for the level to start and just reschedule until then; mini crows may
		// spawn before that.
		if ( !m_CrowMini && !GameWorld.Instance.IsLevelStarted ) 
		{
			BeginCrowSpawnEvent();
			return;
		}
		
		if (m_CrowsSpawned < m_SpawnLimit)
		{
			// The integer overload of Random.Range excludes 99, so chance gives 0–98. A 99 or higher
			// chance always spawns.
			float chance = UnityEngine.Random.Range (0, 99);
			// For example, spawnchance 30 spawns when the roll is 0–29, which is 30 of the 99
			// outcomes.
			if (m_SpawnChance > chance)	// divert spawn chance based on percentage chance
			{
				// Crows leave from and return to the end of the list.
				Crow crow = m_Crows[m_Crows.Count - 1];
				m_Crows.RemoveAt(m_Crows.Count - 1);
				if( m_CrowPosToleranceX != -1 )
				{
					Vector3 posOffset = transform.position;
					posOffset.x = UnityEngine.Random.Range(posOffset.x - m_CrowPosToleranceX, posOffset.x + m_CrowPosToleranceX);
					posOffset.y = UnityEngine.Random.Range(posOffset.y - m_CrowPosToleranceY, posOffset.y + m_CrowPosToleranceY);
					crow.transform.position = posOffset;
				}
				Utils.SetVisible ( crow.gameObject, true );
				iTween.FadeTo (crow.gameObject, 1, 0.5f);
				++m_CrowsSpawned;
				crow.ResetAttackCrow();
			}
		}
		// A new check is scheduled after every roll, spawned or not, so the timer keeps running
		// until the spawner is deactivated.
		BeginCrowSpawnEvent();
	}

	public void CrowKilled(Crow crow)
	{
		// Returns a crow to the pool hidden and faded out, freeing one spawn slot.
		m_CrowsSpawned--;
		Utils.SetVisible( crow.gameObject, false );
		iTween.FadeTo (crow.gameObject, 0, 0);
		m_Crows.Add(crow);
	}
	
	protected void OnDestroy()
	{
		if( m_Crows != null )
		{
			foreach( Crow crow in m_Crows )
			{
				// Only pooled crows are destroyed, with their game objects. Crows that are out
				// flying are left alone.
				Destroy( crow.gameObject );
			}
		}
	}

}
