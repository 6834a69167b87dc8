using UnityEngine;

/// <summary>
/// A big rock taken apart piece by piece. Its children are the TheRockObstacleFake objects, one per
/// piece, and the visible piece of the same name, which fades out while the piece is worked on.
/// </summary>
public class TheRock : MonoBehaviour
{
	private bool m_Dead;

	/// <summary>
	/// Set back to false whenever a worker starts on a piece.
	/// </summary>
	public bool Dead
	{
		set { m_Dead = value; }
	}

	/// <summary>
	/// Fades the piece out over the work time.
	/// </summary>
	public void ActivateFade(string partName, float time)
	{
		GameObject part = findPart(partName);
		if (part != null)
		{
			iTween.Stop(part);
			iTween.FadeTo(part, 0f, time);
		}
	}

	/// <summary>
	/// The piece is done and disappears from the rock.
	/// </summary>
	public void onSwitchDestroyType(string partName)
	{
		GameObject part = findPart(partName);
		if (part != null)
		{
			Utils.SetVisible(part, false);
		}
	}

	/// <summary>
	/// The visible piece: a child of that name that is not the piece's fake obstacle.
	/// </summary>
	private GameObject findPart(string partName)
	{
		foreach (Transform child in GetComponentsInChildren<Transform>(true))
		{
			if (child.name == partName && child.GetComponent<TheRockObstacleFake>() == null)
			{
				return child.gameObject;
			}
		}
		return null;
	}
}
