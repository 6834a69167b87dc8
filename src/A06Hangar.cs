using UnityEngine;

/// <summary>
/// The hangar of level a06, opened and closed during its dialogues (DialogueMenu). Opening fades
/// the hangar in over m_AnimationTime seconds, closing fades it out; the map inside can be hidden
/// on its own.
/// </summary>
public class A06Hangar : MonoBehaviour
{
	public float m_AnimationTime = 1f;
	public GameObject m_Map;

	/// <summary>
	/// Starts opening; returns how long it takes.
	/// </summary>
	public float StartShowingHangar()
	{
		Utils.SetVisibleRecursively(gameObject, true);
		iTween.Stop(gameObject);
		iTween.FadeTo(gameObject, 1f, m_AnimationTime);
		return m_AnimationTime;
	}

	/// <summary>
	/// Starts closing; returns how long it takes.
	/// </summary>
	public float StartHidingHangar()
	{
		iTween.Stop(gameObject);
		iTween.FadeTo(gameObject, 0f, m_AnimationTime);
		return m_AnimationTime;
	}

	public void ShowHangar()
	{
		iTween.Stop(gameObject);
		iTween.FadeTo(gameObject, 1f, 0f);
		Utils.SetVisibleRecursively(gameObject, true);
	}

	public void HideHangar()
	{
		iTween.Stop(gameObject);
		Utils.SetVisibleRecursively(gameObject, false);
	}

	public void HideMap()
	{
		if (m_Map != null)
		{
			Utils.SetVisibleRecursively(m_Map, false);
		}
	}
}
