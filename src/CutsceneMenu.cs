using UnityEngine;

/// <summary>
/// Plays a cutscene and then goes on to where the game continues after it: the map after the
/// intro, level x01 after the CE intro, and after a level's cutscene the screen the summary would
/// have opened. No cutscene has pictures, so playing one only logs it.
/// </summary>
public class CutsceneMenu : MonoBehaviour
{
	public static void PlayCutscene(string name)
	{
		Debug.Log("CutsceneMenu: playing " + name);
		Continue(name);
	}

	private static void Continue(string name)
	{
		if (name == "CutIntro")
		{
			Application.LoadLevel("levelMenu");
		}
		else if (name == "CutCEIntro")
		{
			LoadingMenu.LoadLevel("x01");
		}
		else if (Singleton<LevelManager>.Instance.LevelID == "b04" && SaveManager.SURVEY)
		{
			Paywall.QuitAfterClick = false;
			Application.LoadLevel("paywall");
		}
		else if (VillaMenu.IsGotoVilla())
		{
			Application.LoadLevel("villaMenu");
		}
		else if (Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
		{
			Application.LoadLevel("CElevelMenu");
		}
		else
		{
			Application.LoadLevel("levelMenu");
		}
	}
}
