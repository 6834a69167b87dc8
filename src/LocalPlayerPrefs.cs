using System;

using UnityEngine;

/// <summary>
/// The settings shared by all players and the list of player profiles, written whole to
/// Main_&lt;n&gt;.dat. The settings are properties, because the settings menu finds them by name.
/// </summary>
[Serializable]
public class LocalPlayerPrefs
{
	public string CurrentPlayer { get; set; }

	public int PlayerCount { get; set; }

	public string PlayerName1 { get; set; }

	public string PlayerName2 { get; set; }

	public string PlayerName3 { get; set; }

	public string PlayerName4 { get; set; }

	public string PlayerName5 { get; set; }

	public float MusicVolume { get; set; }

	public float SoundVolume { get; set; }

	public float AmbientVolume { get; set; }

	public float VOVolume { get; set; }

	public bool MuteMusic { get; set; }

	public bool MuteSound { get; set; }

	public bool MuteAmbient { get; set; }

	public bool MuteVO { get; set; }

	public bool Tutorials { get; set; }

	public bool ProgressBars { get; set; }

	public bool FullScreen { get; set; }

	/// <summary>
	/// 0 means not set yet.
	/// </summary>
	public int ScreenWidth { get; set; }

	public int ScreenHeight { get; set; }

	public LocalPlayerPrefs()
	{
		CurrentPlayer = string.Empty;
		PlayerName1 = string.Empty;
		PlayerName2 = string.Empty;
		PlayerName3 = string.Empty;
		PlayerName4 = string.Empty;
		PlayerName5 = string.Empty;
		// The defaults are SaveManager's DEFAULT_* values.
		MusicVolume = 1f;
		SoundVolume = 1f;
		AmbientVolume = 1f;
		VOVolume = 1f;
		Tutorials = true;
		FullScreen = true;
	}

	/// <summary>
	/// Takes over the screen size that the splash screen stores in the engine's PlayerPrefs.
	/// </summary>
	public void CheckWithPlayerPrefs()
	{
		if (PlayerPrefs.HasKey("screenWidth"))
		{
			ScreenWidth = PlayerPrefs.GetInt("screenWidth");
		}
		if (PlayerPrefs.HasKey("screenHeight"))
		{
			ScreenHeight = PlayerPrefs.GetInt("screenHeight");
		}
	}
}
