using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The queue of clicked tasks. Objects are queued in click order and keep their chain tick until
/// all their creatures have arrived; free creatures go to the oldest task that still needs their
/// type.
/// </summary>
public class ChainManager : Singleton<ChainManager>
{
	private List<ObjectBase> m_ChainList = new List<ObjectBase>();

	/// <summary>
	/// Queues a paid action and sends every idle creature it needs right away.
	/// </summary>
	public void AddToChainList(ObjectBase obj)
	{
		removeFinished();
		if (!m_ChainList.Contains(obj))
		{
			m_ChainList.Add(obj);
		}
		obj.Chained = true;

		foreach (HumanResourceType type in new List<HumanResourceType>(obj.getCreatureTypesList().Keys))
		{
			sendCreatures(obj, type);
		}
	}

	/// <summary>
	/// A creature has become free (new inhabitant, finished job, freed worker). It is offered to the
	/// oldest queued task that is workable, reachable and still misses its type. True if it was
	/// sent somewhere.
	/// </summary>
	public bool startNextChainedTask(CreatureBase creature)
	{
		removeFinished();
		if (creature == null)
		{
			return false;
		}

		HumanResourceType type = creature.CreatureType;
		foreach (ObjectBase obj in m_ChainList.ToArray())
		{
			if (!obj.isDead() || (!obj.IsReachable && !obj.AllowActionWhenNotReachable))
			{
				continue;
			}
			if (obj.CreaturesMissing(type) <= 0)
			{
				continue;
			}
			if (sendCreatures(obj, type).Contains(creature))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Drops a queued task (its object is stolen, destroyed or gone) and gives back what the click
	/// paid. Objects that are not queued are ignored.
	/// </summary>
	public void RemoveFromChainList(ObjectBase obj)
	{
		removeFinished();
		if (obj != null && m_ChainList.Remove(obj))
		{
			obj.CancelAction();
		}
	}

	/// <summary>
	/// Undoes the newest queued task that no creature has reached yet.
	/// </summary>
	public void RemoveLastFromChainList()
	{
		removeFinished();
		for (int i = m_ChainList.Count - 1; i >= 0; i--)
		{
			ObjectBase obj = m_ChainList[i];
			if (obj.CreaturesArrived == 0)
			{
				m_ChainList.RemoveAt(i);
				obj.CancelAction();
				return;
			}
		}
	}

	/// <summary>
	/// The level is over: nothing queued is carried out any more.
	/// </summary>
	public void OnLevelFinished()
	{
		removeFinished();
		foreach (ObjectBase obj in m_ChainList)
		{
			obj.Chained = false;
		}
		m_ChainList.Clear();
	}

	/// <summary>
	/// Sends the best idle creatures of the type that the object still misses; returns them.
	/// </summary>
	private List<CreatureBase> sendCreatures(ObjectBase obj, HumanResourceType type)
	{
		List<CreatureBase> sent = new List<CreatureBase>();
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		int missing = obj.CreaturesMissing(type);
		if (missing <= 0 || !resources.CheckHumanResource(type, 1))
		{
			return sent;
		}

		List<CreatureBase> found;
		resources.findBestCreatures(type, missing, obj, out found);
		foreach (CreatureBase creature in found)
		{
			if (obj.SendCreature(creature))
			{
				sent.Add(creature);
			}
		}
		return sent;
	}

	/// <summary>
	/// Forgets objects that were destroyed or whose creatures have all arrived.
	/// </summary>
	private void removeFinished()
	{
		m_ChainList.RemoveAll(obj => obj == null || !obj.Chained);
	}
}
