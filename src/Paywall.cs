using UnityEngine;

/// <summary>
/// The paywall screen of the survey build. A click quits the game when QuitAfterClick is set,
/// and otherwise goes on to the map.
/// </summary>
public class Paywall : MonoBehaviour
{
	private static bool m_QuitAfterClick;

	public static bool QuitAfterClick
	{
		get { return m_QuitAfterClick; }
		set { m_QuitAfterClick = value; }
	}

	private void Update()
	{
		if (Input.GetMouseButtonUp(0))
		{
			if (m_QuitAfterClick)
			{
				Application.Quit();
			}
			else
			{
				Application.LoadLevel("levelMenu");
			}
		}
	}
}
