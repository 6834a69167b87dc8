using UnityEngine;

/// <summary>
/// Base of every behaviour whose level state can be written into and read back from a
/// StateContext. It declares no Unity messages: its subclasses declare their own.
/// </summary>
public class StateBehaviour : MonoBehaviour
{
	/// <summary>
	/// The key under which this object's state is stored; null means it is not stored.
	/// </summary>
	public virtual string UniqueID
	{
		get { return null; }
	}

	/// <summary>
	/// Writes this object's state into the context. The base writes nothing.
	/// </summary>
	public virtual void Save(StateContext ctx)
	{
	}

	/// <summary>
	/// Restores this object's state from the context. The base reads nothing.
	/// </summary>
	public virtual void Load(StateContext ctx)
	{
	}

	/// <summary>
	/// Called on restore when no context was stored for this object. The base does nothing.
	/// </summary>
	public virtual void StateContextNotFound()
	{
	}
}
