/*
 * Keeps a fixed pool of burglars for one home, creating up to m_SpawnLimit of them hidden at
 * Start. While active, it brings them out one at a time on random timers and takes them back when
 * they reach home. The timer chain is started by the BurglarCanRestartSpawn event and stops once
 * the limit is reached or the spawner is inactive. BurglarKilled restarts the chain when a slot
 * frees up. Only the active flag is saved and restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class BurglarSpawner : StateBehaviour
{
	public GameObject m_SpawnPrefab;
	private bool m_SpawnerActive;
	public int m_SpawnChance;
	public int m_SpawnLimit;
	public Vector2 m_SpawnTime;

	private List<Burglar> m_Burglars;
	private int m_BurglarsSpawned;
	
	private Field ParentField;
	
	/// <summary>
	/// All burglars are created up front, up to m_SpawnLimit, and hidden; spawning reuses them from
	/// this pool. A limit of zero leaves the pool empty.
	/// </summary>
	protected void Start()
	{
		Utils.SetVisible(gameObject, false);
		m_Burglars = new List<Burglar>();

		m_SpawnerActive = false;
		m_BurglarsSpawned = 0;

		for (int i = 0; i < m_SpawnLimit; i++)
		{
			m_Burglars.Add(SpawnCreature());
		}
		
		if (m_Burglars.Count > 0)
			GetComponent<HomeObject>().ParentField = ParentField = m_Burglars[0].ParentField;
		
		Singleton<EventManager>.Instance.Bind(GameEvent.BurglarCanRestartSpawn, this,
			delegate(object param) {OnBurglarCanRestartSpawn();});
		
		// Activation only sets a flag; nothing spawns until the BurglarCanRestartSpawn event or
		// BurglarKilled schedules SpawnBurglar.
		ActivateSpawner();
	}

	public override string UniqueID
	{
		get
		{
			return string.Format("{0}_{1}_{2}", name, transform.position.x, transform.position.y);
		}
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);

		ctx["spawnerActive"] = m_SpawnerActive;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);

		if (System.Convert.ToBoolean(ctx["spawnerActive"]))
		{
			ActivateSpawner();
		}
		else
		{
			DeactivateSpawner();
		}
	}
	
	private Burglar SpawnCreature()
	{
		GameObject fab = Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;
		Burglar creat = fab.GetComponent<Burglar>();
		
		creat.setHome(GetComponent<HomeObject>());

		creat.SetSpawner(this);
		creat.SwitchToAttackMode();
		creat.IsAlive = false;
		
		Utils.SetVisible(creat.gameObject, false);
		iTween.FadeTo(creat.gameObject, 0, 0);
		
		return creat;
	}

	//
	// Spawner methods
	//
	public void DeactivateSpawner()
	{
		if (!m_SpawnerActive) return;
		m_SpawnerActive = false;
	}

	public void ActivateSpawner()
	{
		if (m_SpawnerActive) return;
		m_SpawnerActive = true;
	}
	
	private void OnBurglarCanRestartSpawn()
	{
		if (!IsInvoking("SpawnBurglar"))
			BeginBurglarSpawnEvent();
	}
	
	private void BeginBurglarSpawnEvent()
	{
		var _time = Random.Range(m_SpawnTime.x, m_SpawnTime.y);
		if (!IsInvoking("SpawnBurglar"))
			Invoke("SpawnBurglar", _time);
	}

	private void SpawnBurglar()
	{
		// Returning without rescheduling ends the timer chain until a restart event arrives.
		if (!m_SpawnerActive) return;

		if (m_BurglarsSpawned < m_SpawnLimit && !GameWorld.Instance.IsBurglarLimitReached())
		{
			// The integer overload returns 0–98, so a chance of 30 spawns on 30 of 99 possible
			// rolls.
			float randSpawn = Random.Range(0, 99);
			if (m_SpawnChance > randSpawn)
			{
				// Takes the burglar from the end of the list, which is also where BurglarKilled
				// puts returned burglars back.
				Burglar creat = m_Burglars[m_Burglars.Count - 1];
				
				m_Burglars.RemoveAt(m_Burglars.Count - 1);
				
				creat.transform.position = transform.position;

				creat.ParentField = ParentField;

				Utils.SetVisible(creat.gameObject, true);
				iTween.FadeTo(creat.gameObject, 1, 0.5f);

				GameWorld.Instance.OnBurglarSpawn();

				m_BurglarsSpawned++;
				
				creat.ResetAttackBurglar();
			}
		}
		
		if (m_BurglarsSpawned < m_SpawnLimit && !GameWorld.Instance.IsBurglarLimitReached())
			BeginBurglarSpawnEvent();
	}
	
	public void BurglarKilled(Burglar burglar)
	{
		// The check comes before the decrement. At the limit, SpawnBurglar stopped rescheduling,
		// so freeing a slot must restart it: with a limit of 3 and 3 out, the chain restarts and
		// the count becomes 2.
		if (m_BurglarsSpawned == m_SpawnLimit)
			BeginBurglarSpawnEvent();
		
		m_BurglarsSpawned--;
		
		Utils.SetVisible(burglar.gameObject, false);
		iTween.FadeTo(burglar.gameObject, 0, 0);
		m_Burglars.Add(burglar);
		
		GameWorld.Instance.OnBurglarKilled();
	}

	protected void OnDestroy()
	{
		if (m_Burglars != null)
		{
			// Only pooled, hidden burglars are destroyed here, because spawned ones are not in the
			// list.
			foreach(var b in m_Burglars) Destroy(b.gameObject);
		}
		
		if (Singleton<EventManager>.Instance)
			Singleton<EventManager>.Instance.Unbind(this);
	}
}
