using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Game-wide event hub: owners bind callbacks to events, and a trigger calls every callback
/// bound to that event in bind order. Bindings may change while an event is being sent, and
/// the bindings of destroyed owners are dropped.
/// </summary>
public class EventManager : Singleton<EventManager>
{
	public delegate void EventCallback(object param);

	private class Binding
	{
		public object Owner;
		public EventCallback Callback;
		public bool Removed;
	}

	private Dictionary<GameEvent, List<Binding>> m_Bindings = new Dictionary<GameEvent, List<Binding>>();

	public void Bind(GameEvent evt, object owner, EventCallback callback)
	{
		List<Binding> list;
		if (!m_Bindings.TryGetValue(evt, out list))
		{
			list = new List<Binding>();
			m_Bindings[evt] = list;
		}
		Binding binding = new Binding();
		binding.Owner = owner;
		binding.Callback = callback;
		list.Add(binding);
	}

	/// <summary>
	/// Removes every binding of the owner.
	/// </summary>
	public void Unbind(object owner)
	{
		foreach (GameEvent evt in new List<GameEvent>(m_Bindings.Keys))
		{
			Unbind(evt, owner);
		}
	}

	/// <summary>
	/// Removes the owner's bindings of one event.
	/// </summary>
	public void Unbind(GameEvent evt, object owner)
	{
		List<Binding> list;
		if (!m_Bindings.TryGetValue(evt, out list))
		{
			return;
		}
		foreach (Binding binding in list)
		{
			if (binding.Owner == owner)
			{
				binding.Removed = true;
			}
		}
		list.RemoveAll(b => b.Removed);
	}

	/// <summary>
	/// Calls the callbacks bound to the event at the moment of the call. A binding removed by an
	/// earlier callback of the same trigger is not called.
	/// </summary>
	public void Trigger(GameEvent evt, object param = null)
	{
		List<Binding> list;
		if (!m_Bindings.TryGetValue(evt, out list))
		{
			return;
		}
		foreach (Binding binding in list.ToArray())
		{
			if (binding.Removed)
			{
				continue;
			}
			UnityEngine.Object unityOwner = binding.Owner as UnityEngine.Object;
			if (!ReferenceEquals(unityOwner, null) && unityOwner == null)
			{
				binding.Removed = true;
				list.Remove(binding);
				continue;
			}
			binding.Callback(param);
		}
	}
}
