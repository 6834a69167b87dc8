/*
 * Runs the settings panel. Awake builds the shared ResolutionList and hides the panel. Start finds
 * each child by name, localizes its label and binds sliders and switches to SaveManager setters.
 * show, hide and the OK button fade the panel in or out. Sliders and switches read their starting
 * state from LocalPlayerPrefs when SettingName is assigned, so each callback is attached only
 * after that assignment. The resolution slider routes through OnResolutionChange, which maps a 0–1
 * value onto an entry of ResolutionList, applies it with Screen.SetResolution and stores the
 * result in LocalPlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;
using System.Linq;



public class SettingsMenu : MonoBehaviour{
	/// <summary>
	/// Seconds the fade-in tween takes; the fade-out hash is built with a time of 0, so hiding is
	/// instant.
	/// </summary>
	public float m_FadeInTime;
	
	private SettingsSwitchButton m_ToggleMusicButton;
	private SettingsSwitchButton m_ToggleFXButton;
	private SettingsSwitchButton m_ToggleTutorialButton;
	private SettingsSwitchButton m_ToggleProgressBarButton;
	private SettingsSwitchButton m_ToogleFullscreen;
	private SettingsSwitchButton m_ToggleVOButton;

	private SettingsSlider m_VOSlider;
	private SettingsSlider m_MusicSlider;
	private SettingsSlider m_SoundSlider;
	private SettingsSlider m_ResolutionSlider;

	public MainMenu MainMenu { get; set; }
	public PauseMenu PauseMenu { get; set; }

	/// <summary>
	/// Tween settings built once in Awake and reused by every showComponents call.
	/// </summary>
	private Hashtable m_FadeInProps;
	private Hashtable m_FadeOutProps;

	/// <summary>
	/// Last resolution slider value. float.MaxValue is the marker that OnResolutionConfirmed treats
	/// as no change yet; it is set in Awake and by every showComponents call.
	/// </summary>
	private float m_ResVal;

	/// <summary>
	/// Target sizes that SetResolution looks for in Screen.resolutions. 1280x800 stands in when
	/// 1366x768 is missing, and 1680x1050 stands in when 1920x1080 is missing.
	/// </summary>
	public const int LowHeight = 768;
	public const int HighHeight = 1080;
	public const int LowWidth = 1024;
	public const int LowWidescreen = 1366;
	public const int HighWidth = 1920;
	public const int LowNarrowWidth = 1280;
	public const int LowNarrowHeight = 800;
	public const int HighNarrowWidth = 1680;
	public const int HighNarrowHeight = 1050;
	
	/// <summary>
	/// Static so SettingsSlider can read it. It is rebuilt in this class's Awake, which has to run
	/// before any slider's SettingName setter or Start reads its Count.
	/// </summary>
	public static List<Resolution> ResolutionList;

	private bool m_Visible;

	public bool Visible {
		get{
			return m_Visible;
		}
	}

	/// <summary>
	/// ResolutionList is built here, in Awake, so it exists before the Start methods that read it.
	/// Child renderers start fully transparent and colliders are disabled, so the panel neither
	/// shows nor takes clicks until show fades it in.
	/// </summary>
	void Awake () {
		SetResolution();

		m_FadeInProps = iTween.Hash("time", m_FadeInTime, "alpha", 1f, "ignoretimescale", true);
		m_FadeOutProps = iTween.Hash("time", 0f, "alpha", 0f, "ignoretimescale", true);

		foreach(Renderer r in this.gameObject.transform.GetComponentsInChildren<Renderer>()){
			r.material.color = new Color(1f,1f,1f,0f);
		}

		showComponents(false);

		m_ResVal = float.MaxValue;
	}

	/// <summary>
	/// Children are matched by exact GameObject name. A child with an unlisted name is left
	/// untouched, and a missing child leaves its field unassigned.
	/// </summary>
	void Start(){
		LangManager lang = Singleton<LangManager>.Instance;

		foreach(Transform component in this.gameObject.transform){
			switch(component.name){
				case "profileMenuButtonOK":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("profileMenuButtonOK");
					component.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o)=>{OnOkButtonClicked();};
				break;
				case "profileMenuButtonDefault":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("profileMenuButtonDefault");
					component.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o)=>{OnDefaultButtonClicked();};
				break;
				case "profileMenuSettingsMusic":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("music");
					m_MusicSlider = component.GetComponent<SettingsSlider>();
					// SettingName is assigned before OnSliderChange because the setter positions
					// the knob from the saved value. For non-resolution sliders it would otherwise
					// fire the callback and write that value straight back.
					m_MusicSlider.SettingName = "MusicVolume";
					m_MusicSlider.OnSliderChange = Singleton<SaveManager>.Instance.ChangeMusicVolume;
				break;
				case "profileMenuSettingsFX":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("FX");
					m_SoundSlider = component.GetComponent<SettingsSlider>();
					m_SoundSlider.SettingName = "SoundVolume";
					m_SoundSlider.OnSliderChange = Singleton<SaveManager>.Instance.ChangeSoundVolume;
				break;
				case "profileMenuSettingsMusicMute":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("mute");
					m_ToggleMusicButton = component.GetComponent<SettingsSwitchButton>();
					m_ToggleMusicButton.SettingName = "MuteMusic";
					m_ToggleMusicButton.OnSettingChange = Singleton<SaveManager>.Instance.MuteMusic;
				break;
				case "profileMenuSettingsFXMute":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("mute");
					m_ToggleFXButton = component.GetComponent<SettingsSwitchButton>();
					m_ToggleFXButton.SettingName = "MuteSound";
					m_ToggleFXButton.OnSettingChange = Singleton<SaveManager>.Instance.MuteSound;
				break;
				case "profileMenuSettingsTutorials":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("tutorialsOn");
					m_ToggleTutorialButton = component.GetComponent<SettingsSwitchButton>();
					m_ToggleTutorialButton.SettingName = "Tutorials";
					m_ToggleTutorialButton.OnSettingChange = Singleton<SaveManager>.Instance.ToggleTutorials;
				break;
				case "profileMenuSettingsProgressBars":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("progressbarsAlwaysOn");
					m_ToggleProgressBarButton = component.GetComponent<SettingsSwitchButton>();
					m_ToggleProgressBarButton.SettingName = "ProgressBars";
					m_ToggleProgressBarButton.OnSettingChange = Singleton<SaveManager>.Instance.ToggleProgressBars;
				break;
				case "profileMenuSettingsFullscreen":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("fullScreenOn");
					m_ToogleFullscreen = component.GetComponent<SettingsSwitchButton>();
					m_ToogleFullscreen.SettingName = "FullScreen";
					// This call comes after SettingName, which finds the tick renderer that
					// UpdateTick uses. It also comes before OnSettingChange is attached, so it
					// only matches the tick to the current window mode and does not call
					// ToggleFullscreen.
					m_ToogleFullscreen.UpdateTick(Screen.fullScreen);
					m_ToogleFullscreen.OnSettingChange = Singleton<SaveManager>.Instance.ToggleFullscreen;
				break;
				case "profileMenuSettingsVO":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("vo");
					m_VOSlider = component.GetComponent<SettingsSlider>();
					m_VOSlider.SettingName = "VOVolume";
					m_VOSlider.OnSliderChange = Singleton<SaveManager>.Instance.ChangeVOVolume;
				break;
				case "profileMenuSettingsVOMute":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("mute");
					m_ToggleVOButton = component.GetComponent<SettingsSwitchButton>();
					m_ToggleVOButton.SettingName = "MuteVO";
					m_ToggleVOButton.OnSettingChange = Singleton<SaveManager>.Instance.MuteVO;
				break;
				case "profileMenuSettingsResolutions":
					// The three labels are collected so CheckResolutions can hide or move the ones
					// with no matching entry in ResolutionList.
					TextMesh wideLabel = null;
					TextMesh lowLabel = null;
					TextMesh highLabel = null;
					foreach(TextMesh mesh in component.GetComponentsInChildren<TextMesh>()){
						switch(mesh.gameObject.name){
							case "HighLabel":
								mesh.text = lang.GetText("high");
								highLabel = mesh;
							break;
							case "label":
								mesh.text = lang.GetText("resolution");
							break;
							case "LowLabel":
								mesh.text = lang.GetText("low");
								lowLabel = mesh;
							break;
							case "WideLabel":
								wideLabel = mesh;
								mesh.text = lang.GetText("widescreen");
							break;
						}
					}
					m_ResolutionSlider = component.GetComponent<SettingsSlider>();
					m_ResolutionSlider.SettingName = "ScreenWidth";
					// Resolution changes are reported only on mouse release
					// (SettingsSlider.OnMouseUp), not while dragging.
					m_ResolutionSlider.OnSliderChange = OnResolutionChange;

					CheckResolutions(lowLabel, wideLabel, highLabel);
				break;
				case "settingsLabel":
					component.GetComponent<TextMesh>().text = lang.GetText("settings");
					break;
					case "AudioDisabledInfo":
					component.GetComponent<TextMesh>().lineSpacing = 0.5f;
					Utils.SetText(component.GetComponent<TextMesh>(), lang.GetText("audioDisabled"), 400);
					component.GetComponent<TextMesh>().alignment =  TextAlignment.Center;
					break;
			}
		}
	}

	//resolution changed
	private void OnResolutionChange(float val){
		// The value is stored first, so the float.MaxValue guard in OnResolutionConfirmed passes
		// for any slider value from 0 to 1.
		m_ResVal = val;
		OnResolutionConfirmed(val);
	}

	/// <summary>
	/// With three entries, a value of 0.75 or more picks index 2, 0.25 or more picks index 1, and
	/// anything lower picks index 0. With any other count, 0.5 or more picks index 1 and anything
	/// lower sets 1024x768 directly. Example: with 1024x768, 1366x768 and 1920x1080 listed, 0.5
	/// picks 1366x768. Each branch skips SetResolution when the width already matches, except the
	/// low branch on macOS players, which always reapplies.
	/// </summary>
	private void OnResolutionConfirmed(float val){
		//do not call this on first time show
		if(m_ResVal == float.MaxValue){return;}

		//set resolution based on slider val
		if (ResolutionList.Count == 3)
		{
			if (val >= 0.75f)
			{
				if (Screen.width != ResolutionList[2].width)
					Screen.SetResolution(ResolutionList[2].width, ResolutionList[2].height, Screen.fullScreen);
			}
			else if (val >= 0.25f)
			{
				if (Screen.width != ResolutionList[1].width)
					Screen.SetResolution(ResolutionList[1].width, ResolutionList[1].height, Screen.fullScreen);
			}
			else
			{
				if (Screen.width != ResolutionList[0].width)
					Screen.SetResolution(ResolutionList[0].width, ResolutionList[0].height, Screen.fullScreen);
			}
		}
		else
		{
			if (val >= 0.5f)
			{
				if (Screen.width != ResolutionList[1].width)
					Screen.SetResolution(ResolutionList[1].width, ResolutionList[1].height, Screen.fullScreen);

			}
			else if(Screen.width != LowWidth || Application.platform == RuntimePlatform.OSXPlayer)
				Screen.SetResolution(LowWidth, LowHeight, Screen.fullScreen);
		}
		
		// The coroutine runs on this component, so it stops if this object is deactivated or
		// destroyed.
		if(!Screen.fullScreen)
			StartCoroutine(Singleton<SaveManager>.Instance.ChangeToWindowed());

		// Records Screen.currentResolution, which in windowed mode is the desktop's size rather
		// than the window's, and saves it at once.
		SaveManager saveManager = Singleton<SaveManager>.Instance;
		saveManager.LocalPlayerPrefs.ScreenWidth = Screen.currentResolution.width;
		saveManager.LocalPlayerPrefs.ScreenHeight = Screen.currentResolution.height;
		saveManager.SaveLocalPlayerPrefs();
	}

	/// <summary>
	/// Copies only width and height and leaves the refresh rate at its default, so sizes listed at
	/// several refresh rates compare equal for Distinct.
	/// </summary>
	Resolution CreateResolution(int width, int height){
		return new Resolution(){width = width, height = height};
	}

	//sorts resolution from low to high, each size once (a display lists a size at each refresh rate)
	private void SetResolution()
	{
		Resolution[] list = Screen.resolutions;
		ResolutionList = new List<Resolution>();
		List<Resolution> currentList = ResolutionList;

		//set true if resolution is in the list
		bool has1920x1080 = false;
		bool has1366x768 = false;
		bool has1024x768 = false;
		//check if list has optimal resolution: any combination is ok as long it's both narrow or wide
		foreach (Resolution r in list)
		{
			// The first pass keeps exact matches of the three target sizes and records which ones
			// were found.
			if (r.width == LowWidth && r.height == LowHeight)
			{
				has1024x768 = true;
				currentList.Add(CreateResolution(r.width, r.height));
			}
			if (r.width == LowWidescreen && r.height == LowHeight)
			{
				has1366x768 = true;
				currentList.Add(CreateResolution(r.width, r.height));
			}
			if (r.width == HighWidth && r.height == HighHeight)
			{
				has1920x1080 = true;
				currentList.Add(CreateResolution(r.width, r.height));
			}
		}

		//check if lists has opposing ratio resoltuions, add back resolutions not found in the list
		foreach (Resolution r in list)
		{
			//low narrow
			if (has1366x768 == false && r.width == LowNarrowWidth && r.height == LowNarrowHeight)
			{
				// The second pass adds 1280x800 in place of a missing 1366x768, and 1680x1050 in
				// place of a missing 1920x1080.
				currentList.Add(CreateResolution(r.width, r.height));
			}
			//high narrow
			if (has1920x1080 == false && r.width == HighNarrowWidth && r.height == HighNarrowHeight)
			{
				currentList.Add(CreateResolution(r.width, r.height));
			}
		}

		//order list
		currentList = currentList.Distinct().OrderBy(x => x.width).ThenBy(y => y.height).ToList();

		// Distinct collapses the repeats added once per refresh rate, and the sort puts the
		// smallest width at index 0, which the other methods treat as low. Example: a display
		// offering 1024x768 at two rates, 1280x800 and 1920x1080 yields 1024x768, 1280x800,
		// 1920x1080.
		ResolutionList = currentList;
	}

	//checks which res is unsupported, repositions if necessary
	private void CheckResolutions(TextMesh low, TextMesh wide, TextMesh high){
		// The wide label's position is read before the first block moves it, so the low label can
		// take that middle spot. With two entries, the wide label moves to the right end and the
		// high label is hidden. With one entry or none, the low label is also centred and the wide
		// label is hidden.
		Vector3 reposition = wide.gameObject.transform.position;
		if(ResolutionList.Count < 3){
			wide.anchor = TextAnchor.MiddleRight;
			wide.gameObject.transform.position = high.transform.position;
			high.gameObject.SetActive(false);
		}
		if(ResolutionList.Count < 2){
			low.anchor = TextAnchor.MiddleCenter;
			low.gameObject.transform.position = reposition;
			wide.gameObject.SetActive(false);
		}
	}
	

	public void Update() {
		if(!m_Visible){return;}

		// Escape acts like OK, saving and closing the panel.
		if(Input.GetKeyUp(KeyCode.Escape)){
			OnOkButtonClicked();
		}
	}


	public void show() 
	{
		showComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open",transform, 1f);
	}

	public void hide() 
	{
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close",transform, 1f);
	}

	/// <summary>
	/// Fades the panel with iTween and enables or disables every child Collider2D, so a hidden
	/// panel takes no clicks. It also resets the resolution marker.
	/// </summary>
	private void showComponents(bool isTrue){
		if(isTrue){
			iTween.FadeTo(gameObject, m_FadeInProps);
		}
		else{
			iTween.FadeTo(gameObject, m_FadeOutProps);
		}

		foreach(Collider2D c in this.gameObject.transform.GetComponentsInChildren<Collider2D>()){
			c.enabled = isTrue;
		}

		m_Visible = isTrue;
		m_ResVal = float.MaxValue;
	}

	private void OnOkButtonClicked(){
			// Saves all settings and closes the panel without the close sound that hide plays. It
			// then tells whichever parent menu is set; if both are set, both are told.
			Singleton<SaveManager>.Instance.SaveSettings();

		showComponents(false);

		//main menu
		if(this.MainMenu != null){
			this.MainMenu.OnSettingsChanged();
		}
		//pause menu
		if(this.PauseMenu != null){
			this.PauseMenu.OnSettingsChanged();
		}
	}

	/// <summary>
	/// Defaults go through UpdateTick and SliderValue, which call their SaveManager callbacks, so
	/// they are applied and not only shown. Tutorials and fullscreen are turned on, mutes and
	/// always-on progress bars are turned off, and all volumes are set to 1.
	/// </summary>
	private void OnDefaultButtonClicked(){
		//reset switch buttons
		m_ToggleMusicButton.UpdateTick(false);
		m_ToggleFXButton.UpdateTick(false);
		m_ToggleTutorialButton.UpdateTick(true);
		m_ToggleProgressBarButton.UpdateTick(false);
		m_ToogleFullscreen.UpdateTick(true);
		m_ToggleVOButton.UpdateTick(false);

		m_VOSlider.SliderValue = 1;
		m_MusicSlider.SliderValue = 1;
		m_SoundSlider.SliderValue = 1;
		// The resolution slider is moved to its top entry only when at least two entries exist.
		if(ResolutionList.Count >= 2){
			m_ResolutionSlider.SliderValue = 1f;
			// Called directly because setting SliderValue does not call OnSliderChange for the
			// resolution slider; OnResolutionChange clears the marker so the default is applied.
			OnResolutionChange(1f);
		}
		// PlayerPrefs.Save then flushes Unity's preferences to disk.
		Singleton<SaveManager>.Instance.SaveLocalPlayerPrefs();
		PlayerPrefs.Save();
	}
}
