using UnityEngine;

/// <summary>
/// Decides once whether the large-screen layout is used. It is, unless the game runs on a
/// handheld device with a small screen.
/// </summary>
public static class MobileUtils
{
	/// <summary>
	/// Screens whose longer side has fewer pixels than this count as small.
	/// </summary>
	private const int SMALL_SCREEN_SIZE = 1024;

	private static bool m_IsTablet = true;

	public static bool IsTablet
	{
		get { return m_IsTablet; }
	}

	public static void CheckMobileDevice()
	{
		bool handheld = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		m_IsTablet = !handheld || Mathf.Max(Screen.width, Screen.height) >= SMALL_SCREEN_SIZE;
	}
}
