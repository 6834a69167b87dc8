/*
 * SaveManager keeps settings and the profile list in a LocalPlayerPrefs object and the active
 * profile in a SaveData, and hands every disk read and write to SaveBackupUtils. Awake runs Load,
 * which prepares the save folder, loads and reconciles the prefs, then loads the current profile
 * if one is named. The audio and toggle methods change LocalPlayerPrefs and, for audio,
 * AudioManager at once but do not write to disk; SaveSettings does that. Start and Update track
 * the screen size so that any windowed resize reruns ChangeToWindowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveManager : Singleton<SaveManager>
{
	/// <summary>
	/// Most properties below read through this with no null check, so it must be filled by
	/// LoadLocalPlayerPrefs before they are used; Load calls into it right after loading.
	/// </summary>
	private LocalPlayerPrefs m_LocalPlayerPrefs;

	public const float DEFAULT_MASTER_VOLUME = 1f;

	public const float DEFAULT_SOUND_VOLUME = 1f;

	public const float DEFAULT_MUSIC_VOLUME = 1f;

	public const float DEFAULT_AMBIENT_VOLUME = 1f;

	public const float DEFAULT_VO_VOLUME = 1f;

	public const int DEFAULT_MUTE_SOUND = 0;

	public const int DEFAULT_MUTE_MUSIC = 0;

	public const int DEFAULT_MUTE_AMBIENT = 0;

	public const int DEFAULT_TUTORIALS = 1;

	public const int DEFAULT_PROGRESSBARS = 0;

	public const int DEFAULT_FULLSCREEN = 1;

	public const int DEFAULT_MUTE_VO = 0;

	private string m_SavePath;

	public static readonly bool CE;

	public static readonly bool SURVEY;

	public static readonly bool SURVEY_LINK;

	public static readonly bool ENABLE_GOLD;

	public static readonly bool ENABLE_GUIDE;
	
	private SaveData m_CurrentPlayerData;
	
	public static readonly string MAIN_FILENAME = "Main";
	
	public SaveData ProfileData
	{
		get { return m_CurrentPlayerData; }
		set { m_CurrentPlayerData = value; }
	}
	
	public LocalPlayerPrefs LocalPlayerPrefs
	{
		get { return m_LocalPlayerPrefs; }
		set { m_LocalPlayerPrefs = value; }
	}
	
	/// <summary>
	/// Setting a name writes the prefs at once; a non-empty name then loads that profile, while an
	/// empty string only clears the selection.
	/// </summary>
	public string CurrentPlayer
	{
		get { return LocalPlayerPrefs.CurrentPlayer; }
		set
		{
			LocalPlayerPrefs.CurrentPlayer = value;
			SaveLocalPlayerPrefs();
			
			if (value.Length > 0)
			{
				this.LoadProfile();
			}			
		}
	}

	/// <summary>
	/// The test is a case-sensitive substring match on the current player name, so any name
	/// containing "Gold" counts while ENABLE_GOLD is set.
	/// </summary>
	public bool IsGoldProfile
	{
		get
		{
			if (ENABLE_GOLD)
				return CurrentPlayer.Contains("Gold");
			else
				return false;
		}
	}
	
	public float VoVolume
	{
		get { return LocalPlayerPrefs.VOVolume; }
	}
	
	public float MusicVolume
	{
		get { return LocalPlayerPrefs.MusicVolume; }
	}

	public float FXVolume
	{
		get { return LocalPlayerPrefs.SoundVolume; }
	}
	
	public float AmbientVolume
	{
		get { return LocalPlayerPrefs.AmbientVolume; }
	}
	
	public bool IsMuteMusic
	{
		get { return LocalPlayerPrefs.MuteMusic; }
	}
	
	public bool IsMuteAmbient
	{
		get { return LocalPlayerPrefs.MuteAmbient; }
	}
	
	public bool IsMuteFX
	{
		get { return LocalPlayerPrefs.MuteSound; }
	}
	
	public bool IsMuteVO
	{
		get { return LocalPlayerPrefs.MuteVO; }
	}
	
	public bool AreTutorialsOn
	{
		get { return LocalPlayerPrefs.Tutorials; }
	}
	
	public bool AreProgressBarsOn
	{
		get { return LocalPlayerPrefs.ProgressBars; }
	}
	
	public bool IsFullscreen
	{
		get { return LocalPlayerPrefs.FullScreen; }
	}

	public int ScreenHight
	{
		get { return LocalPlayerPrefs.ScreenHeight; }
	}

	public int ScreenWidht
	{
		get { return LocalPlayerPrefs.ScreenWidth; }
	}

	public override void Awake ()
	{
		this.Load();
	}

	/// <summary>
	/// The folder is created before the prefs are loaded so later writes have somewhere to go, and
	/// the environment variable is set before LoadProfile so profile loading runs with it.
	/// </summary>
	private void Load()
	{
		m_SavePath = Application.persistentDataPath + "/Saves/";
		Directory.CreateDirectory(Application.persistentDataPath + "/Saves");
		LoadLocalPlayerPrefs();
		
		LocalPlayerPrefs.CheckWithPlayerPrefs();
		
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		
		// Unlike the CurrentPlayer setter, this path also treats null as "no profile selected".
		if(LocalPlayerPrefs.CurrentPlayer != null && LocalPlayerPrefs.CurrentPlayer != string.Empty)
		{
			LoadProfile();
		}
	}
	
	/// <summary>
	/// Names fill five fixed slots by count: with two players the new name goes to PlayerName3 and
	/// the count becomes 3. Duplicates are not checked, and a sixth add raises the count to 6
	/// without storing the name.
	/// </summary>
	public void AddPlayer(string name)
	{
		int count = LocalPlayerPrefs.PlayerCount;
		
		++count;
		
		if(count == 1)
		{
			LocalPlayerPrefs.PlayerName1 = name;
		}
		else if(count == 2)
		{
			LocalPlayerPrefs.PlayerName2 = name;
		}
		else if(count == 3)
		{
			LocalPlayerPrefs.PlayerName3 = name;
		}
		else if(count == 4)
		{
			LocalPlayerPrefs.PlayerName4 = name;
		}
		else if(count == 5)
		{
			LocalPlayerPrefs.PlayerName5 = name;
		}
		
		LocalPlayerPrefs.PlayerCount = count;
		SaveLocalPlayerPrefs();
	}
	
	/// <summary>
	/// The first matching slot is removed and later names shift up one, so A, B, C minus B gives A,
	/// C and an empty slot. The count drops and DeleteProfile runs even when no slot matched; at
	/// zero players the current player is cleared.
	/// </summary>
	public void RemovePlayer(string name)
	{
		int count = LocalPlayerPrefs.PlayerCount;
		
		if(name == LocalPlayerPrefs.PlayerName1)
		{
			LocalPlayerPrefs.PlayerName1 = LocalPlayerPrefs.PlayerName2;
			LocalPlayerPrefs.PlayerName2 = LocalPlayerPrefs.PlayerName3;
			LocalPlayerPrefs.PlayerName3 = LocalPlayerPrefs.PlayerName4;
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if(name == LocalPlayerPrefs.PlayerName2)
		{
			LocalPlayerPrefs.PlayerName2 = LocalPlayerPrefs.PlayerName3;
			LocalPlayerPrefs.PlayerName3 = LocalPlayerPrefs.PlayerName4;
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if(name == LocalPlayerPrefs.PlayerName3)
		{
			LocalPlayerPrefs.PlayerName3 = LocalPlayerPrefs.PlayerName4;
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if(name == LocalPlayerPrefs.PlayerName4)
		{
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if(name == LocalPlayerPrefs.PlayerName5)
		{
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		
		DeleteProfile( name );
		
		--count;
		
		if(count <= 0)
		{
			count = 0;
			LocalPlayerPrefs.CurrentPlayer = string.Empty;
		}
		
		LocalPlayerPrefs.PlayerCount = count;
		SaveLocalPlayerPrefs();
	}
	
	/// <summary>
	/// Builds a fresh profile with level "a01" unlocked; gold profiles also get full access and
	/// 1000000 money. The result is returned only, not stored in ProfileData or saved.
	/// </summary>
	public SaveData CreateNewProfile()
	{
		SaveData data = new SaveData();
		SaveData.ProfileLevelData level = data.GetLevelData("a01");
		level.LevelUnlocked = true;
		
		if(this.IsGoldProfile)
		{
			data.FullAcess = true;
			data.VillaMoneyAmount = 1000000;
		}
		
		return data;
	}
	
	/// <summary>
	/// These wrappers only forward to SaveBackupUtils; DeleteProfile alone passes an argument, the
	/// name being removed.
	/// </summary>
	public void SaveProfile()
	{
		SaveBackupUtils.SaveProfileWithBackup();
	}
	
	public void LoadProfile()
	{
		SaveBackupUtils.LoadProfileWithBackup();
	}
	
	private void DeleteProfile(string name)
	{
		SaveBackupUtils.DeleteProfileWithBackup(name);
	}
	
	public void LoadLocalPlayerPrefs()
	{
		SaveBackupUtils.LoadLocalPlayerPrefsWithBackup();
	}
	
	public void SaveLocalPlayerPrefs()
	{
		SaveBackupUtils.SaveLocalPlayerPrefsWithBackup();
	}
	
	public void MuteMusic( bool isTrue )
	{
		LocalPlayerPrefs.MuteMusic = isTrue;
		AudioManager.Instance.MuteMusic = isTrue;
	}
	
	/// <summary>
	/// FX and ambient share one mute here, just as ChangeSoundVolume sets both volumes from one
	/// value.
	/// </summary>
	public void MuteSound( bool isTrue )
	{
		LocalPlayerPrefs.MuteSound = isTrue;
		LocalPlayerPrefs.MuteAmbient = isTrue;

		AudioManager.Instance.MuteFX = isTrue;
		AudioManager.Instance.MuteAmbient = isTrue;
	}
	
	public void MuteVO( bool isTrue )
	{
		LocalPlayerPrefs.MuteVO = isTrue;
		AudioManager.Instance.MuteVO = isTrue;
	}
	
	/// <summary>
	/// Turning tutorials off also skips a running tutorial; turning them on starts nothing.
	/// </summary>
	public void ToggleTutorials( bool isTrue )
	{
		LocalPlayerPrefs.Tutorials = isTrue;
		if ( !isTrue && Tutorial.Instance != null )
		{
			Tutorial.Instance.Skip();
		}
	}
	
	public void ToggleProgressBars( bool isTrue )
	{
		LocalPlayerPrefs.ProgressBars = isTrue;
	}
	
	/// <summary>
	/// Fullscreen snaps to the first listed size at or above the current width, so width 1280
	/// becomes 1366x768; widths above 1920 keep their size.
	/// </summary>
	public void ToggleFullscreen( bool isTrue )
	{
		LocalPlayerPrefs.FullScreen = isTrue;

		if (!isTrue)
		{
			StartCoroutine( ChangeToWindowed() );
		}
		else
		{
			if (Screen.width <= 1024)
				Screen.SetResolution(1024, 768, true);
			else if (Screen.width <= 1366)
				Screen.SetResolution(1366, 768, true);
			else if (Screen.width <= 1920)
				Screen.SetResolution(1920, 1080, true);
			else
				Screen.fullScreen = true;
		}
	}
	
	/// <summary>
	/// Values pass unclamped to both the prefs and AudioManager.
	/// </summary>
	public void ChangeMusicVolume(float val)
	{
		LocalPlayerPrefs.MusicVolume = val;
		AudioManager.Instance.VolumeMusic = val;
	}
	
	public void ChangeVOVolume(float val)
	{
		LocalPlayerPrefs.VOVolume = val;
		AudioManager.Instance.VolumeVO = val;
	}
	
	public void ChangeSoundVolume(float val)
	{
		LocalPlayerPrefs.SoundVolume = val;
		LocalPlayerPrefs.AmbientVolume = val;

		AudioManager.Instance.VolumeFX = val;
		AudioManager.Instance.VolumeAmbient = val;
	}

	/// <summary>
	/// These hold last frame's size; Update calls CheckResolutions before refreshing them, so that
	/// order is what lets a change be seen.
	/// </summary>
	private int m_screenWidth;
	private int m_screenHight;

	void Start()
	{
		m_screenHight = Screen.height;
		m_screenWidth = Screen.width;

		// A game launched windowed is fitted to the monitor on its first frame.
		if (!Screen.fullScreen)
		{
			StartCoroutine( ChangeToWindowed() );
		}
	}

	void Update()
	{
		CheckResolutions();

		m_screenHight = Screen.height;
		m_screenWidth = Screen.width;
	}

	/// <summary>
	/// Waits one frame so Screen values reflect a mode change. A window exactly filling the monitor
	/// shrinks by an aspect-based margin: 1920x1080 (16:9) becomes 1824x1026; 1680x1050 (aspect
	/// 1.6) loses 42 rows and 67+1 columns, becoming 1612x1008.
	/// </summary>
	public IEnumerator ChangeToWindowed()
	{
		yield return null;

		if (Screen.height == Screen.currentResolution.height)
		{
			if (Screen.width == Screen.currentResolution.width)
			{
				float aspect = (float)Screen.width / (float)Screen.height;
				Debug.Log(Screen.width + " " + Screen.height + " " + aspect);

				if (aspect == (16f / 9f)) //widescreen
				{
					Screen.SetResolution(Screen.currentResolution.width - (96), Screen.currentResolution.height - (54), false);
				}
				else if (aspect == 4f / 3f)
				{
					Screen.SetResolution(Screen.currentResolution.width - (64), Screen.currentResolution.height - (48), false);
				}
				else
				{
					Screen.SetResolution(Screen.currentResolution.width - ((int)(42 * aspect)) - 1, Screen.currentResolution.height - (42), false);
				}
				yield break;
			}
		}

		// Height matches the monitor but width does not, so the margin comes off the current
		// window width instead.
		if (Screen.height == Screen.currentResolution.height)
		{
			float aspect = (float)Screen.width / (float)Screen.height;

			if (aspect == (16f / 9f))
			{
				Screen.SetResolution(Screen.width - (96), Screen.currentResolution.height - (54), false);
			}
			else if (aspect == 4f / 3f)
			{
				Screen.SetResolution(Screen.width - (64), Screen.currentResolution.height - (48), false);
			}
			else
			{
				Screen.SetResolution(Screen.width - ((int)(42 * aspect)) - 1, Screen.currentResolution.height - (42), false);
			}
		}
		else if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			if (Screen.width > Screen.currentResolution.width || Screen.height > Screen.currentResolution.height)
			{
				float ratio = 1;
				if (((int)(Screen.height * 0.75f)) < Screen.currentResolution.height && ((int)(Screen.width * 0.75f)) < Screen.currentResolution.width)
				{
					ratio = 0.75f;
				}
				else if (((int)(Screen.height * 0.5f)) < Screen.currentResolution.height && ((int)(Screen.width * 0.5f)) < Screen.currentResolution.width)
				{
					ratio = 0.5f;
				}
				else
				{
					ratio = 0.25f;
				}
				Screen.fullScreen = false;

				// Screen.width and height are read again after this wait, so the ratio applies to
				// the size at that moment.
				yield return new WaitForSeconds(2);

				Screen.SetResolution((int)(Screen.width * ratio), (int)(Screen.height * ratio), false);
			}
		}
	}

	/// <summary>
	/// Does nothing in fullscreen or until SettingsMenu has filled its resolution list; after that,
	/// any size change since last frame restarts the coroutine.
	/// </summary>
	private void CheckResolutions()
	{
		if (!Screen.fullScreen)
		{
			List<Resolution> resolutions = SettingsMenu.ResolutionList;
			if (resolutions == null || resolutions.Count == 0)
			{
				return;
			}

			if (m_screenHight != Screen.height || m_screenWidth != Screen.width)
			{
				StartCoroutine(this.ChangeToWindowed());
			}
		}
	}

	/// <summary>
	/// Returns true once it has asked Unity to load the "paywall" scene, which needs SURVEY set and
	/// level "b04" completed in the current profile.
	/// </summary>
	public bool CheckForPaywall()
	{
		if (SURVEY && Singleton<SaveManager>.Instance.ProfileData.GetLevelData("b04").LevelCompleted)
		{
			Application.LoadLevel("paywall");
			return true;
		}

		return false;
	}

	/// <summary>
	/// Flushes Unity's PlayerPrefs first, then writes LocalPlayerPrefs through the backup path.
	/// </summary>
	public void SaveSettings()
	{
		PlayerPrefs.Save();
		SaveLocalPlayerPrefs();
	}

	/// <summary>
	/// With SURVEY_LINK set, a missing SurveyConfig.ini in the data folder is created with a
	/// default address, then whatever address the file holds is opened, so editing the file changes
	/// the link; the base quit handling runs last.
	/// </summary>
	protected override void OnApplicationQuit()
	{
		if (SURVEY_LINK)
		{
			const string filename = "SurveyConfig.ini";
			string fullpath = Path.Combine(Application.dataPath, filename);
			if (!File.Exists(fullpath))
				File.WriteAllText(fullpath, "http://www.survey-site.example");
			Application.OpenURL(File.ReadAllText(fullpath));
		}

		base.OnApplicationQuit();
	}
}
