/*
 * Runs the in-level tutorial popups. Level start, finished object actions, clicks, resource
 * shortages and the OK button each pick a text id and call ShowInfo, which fades a panel in, can
 * freeze time, puts arrows on named scene objects and switches their collision. ShowInfo and
 * HideTutorial share state: the current id, the list of objects whose collision was changed, the
 * arrows keyed by object name, and the blocking and clear-on-close flags that decide what
 * HideTutorial restores. The skip path removes arrows and collision blocking and sets a flag that
 * stops the later handlers. Start must run before any ShowInfo that anchors an arrow to a screen
 * side, because it measures the camera half width.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class Tutorial : MonoBehaviour {
	/// <summary>
	/// Fade durations in seconds, written into m_FadeParams by showComponents; the tween ignores
	/// time scale, so fades still play while ShowInfo holds Time.timeScale at 0.
	/// </summary>
	public float m_FadeInTime;
	public float m_FadeOutTime;

	/// <summary>
	/// Cloned once for m_CustomArrow in Awake and once per listed object in ShowInfo.
	/// </summary>
	public UnityEngine.Object m_TutorialArrowPrefab;

	/// <summary>
	/// Set in Awake when tutorials are off in the save settings, and by the skip path; the level,
	/// action, click and resource handlers return early while it is set.
	/// </summary>
	private bool m_SkipTutorial;
	/// <summary>
	/// When true, HideTutorial clears the global collision block and removes every arrow instead of
	/// only re-enabling the stored object list.
	/// </summary>
	private bool m_ClearBlocklistOnClose;

	private string m_LevelID;
	private string m_CurrentTutorial;
	/// <summary>
	/// Names of the objects whose collision the last blocking ShowInfo turned off;
	/// UnlockTutorialObjects turns them back on.
	/// </summary>
	private List<string> m_CurrentUnlockedList = null;
	private bool m_IsBlocking;

	/// <summary>
	/// One table reused for every fade; showComponents rewrites alpha and time before each call.
	/// </summary>
	private Hashtable m_FadeParams = iTween.Hash("alpha", 1f, "time", 0f, "ignoretimescale", true);
	private TutorialArrow m_CustomArrow = null;
	/// <summary>
	/// Keyed by object name so each object gets one arrow; RemoveArrow drops an entry when that
	/// object's action finishes.
	/// </summary>
	private Dictionary<string, TutorialArrow> m_TutorialArrows;

	private TextMesh m_DescriptionObj;

	public bool IsTutorialSkipped
	{ 
		get
		{
			return m_SkipTutorial;
		}
	}

	public bool IsBlocking
	{ 
		get
		{
			// Example: a blocking info that does not clear on close leaves this true after the
			// panel hides (m_IsBlocking true, clear flag false); skipping makes it false in every
			// case.
			return ((m_IsBlocking && m_ClearBlocklistOnClose == false) || Shown) && m_SkipTutorial == false;
		}
	}

	public static Tutorial Instance = null;

	public bool Shown
	{
		get;
		set;
	}

	public bool TutorialFirst
	{ 
		get
		{
			// Returns false whenever tutorials are off; otherwise true only for the level ids
			// listed below.
			if (Singleton<SaveManager>.Instance.AreTutorialsOn == false)
				return false;
			
			switch (m_LevelID) {
				case "a01": case "a02": case "a03": case "a04": case "a05": case "a06":
				case "b01": case "b02": case "b03": case "b04": case "b05": case "b06": case "b08": case "b09":
				case "c01": case "c02": case "c03": case "c07":
				case "d02": case "d04": case "d06":
				case "e01": case "e02": case "e04":
				case "x02": case "x05":
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Half the camera view width in world units, used by ShowInfo to turn distances from a screen
	/// edge into positions.
	/// </summary>
	private float m_GuiCameraHalfWidth;

	public bool TutorialOn
	{
		get{
			return m_CurrentTutorial != string.Empty;
		}
	}

	void Awake () {
		// A second instance only logs the error and still goes on to initialise itself.
		if (Instance == null) { 
			Instance = this; 
		} else {
			Debug.LogError("CRITICAL ERROR: Two Tutorials? Hello? Why?");
		}

		if (Singleton<SaveManager>.Instance.AreTutorialsOn)
			m_SkipTutorial = false;
		else
			m_SkipTutorial = true;

		m_ClearBlocklistOnClose = false;

		m_LevelID = Singleton<LevelManager>.Instance.LevelID;

		LangManager lang = Singleton<LangManager>.Instance;

		// Children are matched by exact name: the description mesh is kept for ShowTutorial, and
		// the OK and skip buttons get localised labels and click handlers; other children are left
		// alone.
		foreach (Transform child in transform) {
			switch (child.name) {
				case "tutorialDesc":
					m_DescriptionObj = child.GetComponentInChildren<TextMesh>();
					break;
				case "tutorialOkButton":
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("tutorialOKButton");
					child.GetComponentInChildren<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) { OnOkButtonClicked(); };
					break;
				case "tutorialSkipButton":
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("tutorialSkipButton");
					child.GetComponentInChildren<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) { OnSkipButtonClicked(); };
					break;
			}
		}

		// Every renderer starts fully transparent, so the panel stays invisible until the first
		// fade-in.
		foreach (var r in transform.GetComponentsInChildren<Renderer>()) {
			r.material.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}

		// Each binding is tied to this object, so OnDestroy can remove them all with one Unbind.
		Singleton<EventManager>.Instance.Bind(GameEvent.ObjectActionFinish, this, delegate(object o) { OnObjectActionFinish(o as ObjectBase); });
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, delegate(object o) { OnLevelStarted(); });

		m_TutorialArrows = new Dictionary<string, TutorialArrow>();

		// The custom arrow is moved to the GUI layer because it points at positions given
		// directly, not at scene objects.
		if (m_TutorialArrowPrefab != null) {
			m_CustomArrow = (UnityEngine.Object.Instantiate(m_TutorialArrowPrefab) as GameObject).GetComponent<TutorialArrow>();
			m_CustomArrow.ChangeToGuiLayer(true);
		}

		// Also disables the panel colliders and sets Shown to false, so the hidden buttons cannot
		// be clicked.
		showComponents(false);

		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, delegate(object param) { OnLevelFinished (); });
    }


	// Use this for initialization

	void Start () {
		// Uses the camera tagged GuiCamera and falls back to the main camera. For example, aspect
		// 1.5 and orthographic size 320 give a half width of 480.
		GameObject cam = GameObject.FindGameObjectWithTag("GuiCamera");
		if (cam == null)
		{
			cam = GameObject.FindGameObjectWithTag("MainCamera");
		}
		Camera guiCamera = cam.GetComponent<Camera>();
		m_GuiCameraHalfWidth = guiCamera.aspect * guiCamera.orthographicSize;
	}
	

	void OnDestroy() {
		// The event manager may already be gone during teardown, so unbinding only happens when it
		// still exists.
		if (Singleton<EventManager>.Instance)
			Singleton<EventManager>.Instance.Unbind(this);
	}

	/// <summary>
	/// The id is also the language key for the text, which Utils.SetText fits to a width of 320.
	/// The world is marked as having a tutorial open before the panel fades in at pos.
	/// </summary>
	public void ShowTutorial(string id, Vector2 pos) {
		if (GameWorld.Instance != null)
			GameWorld.Instance.TutorialOpen = true;

		m_CurrentTutorial = id;
		showComponents(true);
		
		transform.gameObject.transform.position = pos;

		Singleton<AudioManager>.Instance.PlayFX("g_tut_show", 1.0f);

		Utils.SetText(m_DescriptionObj, Singleton<LangManager>.Instance.GetTextWithNewLines(id), 320f);

		
		
	}

    /// <summary>
    /// Every popup goes through here. Arrows, collision state and time scale are set up first, then
    /// ShowTutorial shows the text, and the custom arrow is placed last.
    /// </summary>
    public void ShowInfo(string name, Vector2 pos, List<string> objs = null, bool isBlocking = false, bool clearOnClose = false, Vector2? arrow_pos = null, string arrow_dir = "SW", bool? isStickyLeft = null, bool stopTime=true) {

		// An open panel is closed first, so HideTutorial restores its arrows, blocks and frozen
		// time before the new state is set.
		if(m_CurrentTutorial != string.Empty || !Singleton<SaveManager>.Instance.AreTutorialsOn) {
			HideTutorial();
		}

		// Converts arrow x from a distance measured from a screen edge. With half width 480 and x
		// 100, sticky left gives -380 and sticky right gives 380. Without isStickyLeft, the
		// position is used unchanged.
		if (arrow_pos.HasValue && isStickyLeft.HasValue) {
			if(isStickyLeft.Value) {
				Vector2 pos_ = arrow_pos.Value;
				pos_.x -= m_GuiCameraHalfWidth;
				arrow_pos = pos_;
			}else {
				Vector2 pos_ = arrow_pos.Value;
				pos_.x = m_GuiCameraHalfWidth - pos_.x;
				arrow_pos = pos_;
			}
		}

		// This is a static flag read through ObjectBase. It is cleared by a clear-on-close
		// HideTutorial, by the skip path and by some action handlers below.
		if(ObjectBase.IgnoreCollisionsOnObjects == false) {
			ObjectBase.IgnoreCollisionsOnObjects = true;
		}

		// reset custom arrow
		m_CustomArrow.hide();

		// The clear flag is reset here and only set from clearOnClose after the arrow loop. If
		// that loop ends the tutorial early, the flag stays false.
		m_ClearBlocklistOnClose = false;
        m_IsBlocking = isBlocking;
        // For a blocking info, the previous list and the new list both lose collision, and the new
        // list is stored. A non-blocking info leaves the stored list as it was.
        if (isBlocking)
        {
            UnlockListObjects(m_CurrentUnlockedList, false);
            UnlockListObjects(objs, false);
            m_CurrentUnlockedList = objs;
		}

		// Objects that already have an arrow are skipped. A name missing from the scene sends
		// control to the skip path and returns before the panel is shown.
		if (objs != null) {
			foreach(string tutObjName in objs) {
				if (m_TutorialArrows.ContainsKey( tutObjName ) == false) {
					TutorialArrow arrow = (UnityEngine.Object.Instantiate(m_TutorialArrowPrefab) as GameObject).GetComponent<TutorialArrow>();
					GameObject obj = GameObject.Find(tutObjName);
					if (obj == null) {
						OnSkipButtonClicked();
						Debug.LogError("Tutorial object not found! Object name: " + tutObjName);
						return;
					}
					ObjectBase baseObj = obj.GetComponent<ObjectBase>();
					// The arrow sits on the object, points SW, is sized by the object's renderer
					// bounds and is passed the object's BalanceID.
					arrow.show(baseObj.transform.position, "SW", baseObj.renderer.bounds.size, baseObj.ObjectLevelObject.BalanceID);
					m_TutorialArrows[tutObjName] = arrow;
				}
			}
		}

		m_ClearBlocklistOnClose = clearOnClose;

		// Without stopTime, the stored objects are enabled again at once. This happens before
		// ShowTutorial sets Shown, because UnlockTutorialObjects does nothing while the panel is
		// shown.
		if (stopTime) {
			Time.timeScale = 0f;
		} else {
			UnlockTutorialObjects();
		}
		
		ShowTutorial(name, pos);

		// The custom arrow shows only when a position was given, at that position and in
		// arrow_dir.
		if (arrow_pos.HasValue) {
			// show custom arrow
			m_CustomArrow.show(arrow_pos.Value, arrow_dir);
		} else {
			// hide custom arrow
			m_CustomArrow.hide();
		}
	}
	
	/// <summary>
	/// Closes the current panel. The clear flag chooses between lifting the global collision block
	/// and re-enabling the stored list, and either way time is set back to normal speed.
	/// </summary>
	public void HideTutorial() {

		showComponents(false);

		if(m_ClearBlocklistOnClose) {

			ObjectBase.IgnoreCollisionsOnObjects = false;

			// In thief mode, each FieldThiefMode also gets its collision back.
			if(GameWorld.Instance != null && GameWorld.Instance.ThiefMode) {
				// thief tutorial

				FieldThiefMode[] objs = UnityEngine.Object.FindObjectsOfType<FieldThiefMode>();
				foreach(FieldThiefMode obj in objs) {
					obj.IgnoreCollisionsOnField = false;
				}
			}
		} else {
			// unblock objects:
			UnlockTutorialObjects();
		}
		Time.timeScale = 1f;

		m_CurrentTutorial = string.Empty;

		// Arrows are kept after a blocking info that does not clear on close, so objects not yet
		// used in a chain stay marked.
		if(!m_IsBlocking || m_ClearBlocklistOnClose) {
		
			m_CustomArrow.hide();

			foreach(KeyValuePair<string, TutorialArrow> pair in m_TutorialArrows) {
				UnityEngine.Object.Destroy(pair.Value.gameObject);
			}
			m_TutorialArrows.Clear();

		}


		if (GameWorld.Instance != null)
			GameWorld.Instance.TutorialOpen = false;
	}
	
	/// <summary>
	/// Gives other code the same path as pressing the skip button.
	/// </summary>
	public void Skip() {
		OnSkipButtonClicked();
	}
	
	/// <summary>
	/// Does nothing while the panel is shown; HideTutorial and ShowInfo call it only once Shown is
	/// false.
	/// </summary>
	public void UnlockTutorialObjects() {
		if (!Shown)
			UnlockListObjects(m_CurrentUnlockedList, true);
	}

	/// <summary>
	/// Names without an arrow are ignored.
	/// </summary>
	private void RemoveArrow(string objName) {
		if(m_TutorialArrows.ContainsKey(objName)) {
			TutorialArrow arrow = m_TutorialArrows[objName];
			m_TutorialArrows.Remove(objName);

			UnityEngine.Object.Destroy(arrow.gameObject);
		}
	}
	
	/// <summary>
	/// Sets EnableCollision on each named object. A null list does nothing. At the first missing
	/// name it runs the skip path and stops, so objects earlier in the list are already changed and
	/// later ones are not.
	/// </summary>
	private void UnlockListObjects(List<string> objs, bool isTrue) {
		if (objs != null) {
			foreach(string tutObjName in objs) {
				GameObject obj = GameObject.Find(tutObjName);
				if (obj == null) {
					OnSkipButtonClicked();
					Debug.LogError("Tutorial object not found! Object name: " + tutObjName);
					return;
				}
				obj.GetComponent<ObjectBase>().EnableCollision = isTrue;
			}
		}
	}
	
	/// <summary>
	/// Removes any running tween before starting the new fade, so the fades do not stack; the
	/// colliders and Shown change at once, without waiting for the fade.
	/// </summary>
	private void showComponents(bool isTrue) {
		if (gameObject.GetComponent<iTween>() != null)
			Destroy(gameObject.GetComponent<iTween>());
		
		if (isTrue) {
			m_FadeParams["alpha"] = 1.0f;
			m_FadeParams["time"] = m_FadeInTime;
			iTween.FadeTo(gameObject, m_FadeParams);
		}
		else {
			m_FadeParams["alpha"] = 0.0f;
			m_FadeParams["time"] = m_FadeOutTime;
			iTween.FadeTo(gameObject, m_FadeParams);
		}

		foreach (Collider2D c in transform.GetComponentsInChildren<Collider2D>())
            c.enabled = isTrue;

		Shown = isTrue;
	}
	
	private void OnOkButtonClicked() {
		// A click during a fade does nothing, because the fade tween is still attached to the
		// panel.
		if (gameObject.GetComponent<iTween>() != null)
			return;

		// The id is saved before HideTutorial clears it, so the follow-up can be chosen from the
		// panel that just closed.
		string tmpTutorial = m_CurrentTutorial;

		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1f);
		HideTutorial();

		if (tmpTutorial == "tut_a01_1") {
			ShowInfo("tut_a01_1b", new Vector2(-230f,105f), new List<string>{"toolRes3", "toolRes4", "seedRes1"}, true, false, null, stopTime: false);
		}
		else if (tmpTutorial == "tut_a01_3") {
			ShowInfo("tut_a01_3b", new Vector2(-230f,105f), new List<string>{"PotAPlant1"}, true, false, null, stopTime: false);
		}
		else if (tmpTutorial == "tut_a01_7") {
			// Arrow positions in follow-ups come from scene objects found by name at click time,
			// with fixed offsets; for tut_a01_8 that is 170 right of and 10 below the clock.
			Vector3 pos1 = GameObject.Find("clock(Clone)").transform.position;
			ShowInfo("tut_a01_8", new Vector2(0f,0f), null, true, false, new Vector2(pos1.x+170f,pos1.y-10f), "NW");
		}
		else if (tmpTutorial == "tut_a01_8") {
			Vector3 pos1 = GameObject.Find("Coin1").transform.position;
			// This step clears on close, so closing tut_a01_9 lifts the blocking kept by the
			// earlier a01 steps.
			ShowInfo("tut_a01_9", new Vector2(0f,0f), null, true, true, new Vector2(pos1.x+25f,pos1.y+25f));
		}
		else if (tmpTutorial == "tut_a02_1") {
			ShowInfo("tut_a02_2", new Vector2(0f,100f), new List<string>{"toolRes1", "toolRes2", "toolRes3", "Van"}, true, false, stopTime: false);
		}
		else if (tmpTutorial == "tut_a03_1") {
			ShowInfo("tut_a03_2", new Vector2(-250f,-140f), new List<string>{"Rock1", "Rock2", "Rock3", "Rock4", "Rock5", "Rock6", "Rock7"}, false, true);
		}
		else if (tmpTutorial == "tut_a04_1") {
			ShowInfo("tut_a04_1b", new Vector2(-200f,0f), new List<string>{"SwitchStand"}, true, true);
		}
		else if (tmpTutorial == "tut_a05_1") {
			Vector3 pos1 = GameObject.Find("WorkerShack").transform.position;
			ShowInfo("tut_a05_2", new Vector2(0f,0f), null, true, true, new Vector2(pos1.x,pos1.y+10f));
		}
		else if (tmpTutorial == "tut_a04_6") {
			ShowInfo("tut_a04_7", new Vector2(0f,0f), null, true, true,  new Vector2(0f,-275f), "S");
			// Besides the next tip, tut_a04_6 turns the fastWork bonus button active.
			BonusMenu.Instance.GetBonusButtonByName("fastWork").TurnIntoActive();
		}
		else if (tmpTutorial == "tut_b02_1") {
			ShowInfo("tut_b04_1", new Vector2(0f, -200f), new List<string>{"RockPierB"}, true, true);
		}
		else if (tmpTutorial == "tut_b05_1") {
			ShowInfo("tut_b05_2", new Vector2(0f,150f), new List<string>{"Switch","Switch1","Switch2","Switch3","Switch4",
				"Gate1","Gate2","Gate3","Gate4","Gate5","Gate6"}, true, true);
		}
		else if (tmpTutorial == "tut_b09_1") {
			ShowInfo("tut_b09_2", new Vector2(0f,0f), null, true, true);
		}
		else if (tmpTutorial == "tut_b09_2") {
			ShowInfo("tut_b09_3", new Vector2(0f,0f), null, true, true);
		}
		else if (tmpTutorial == "tut_c02_1") {
			ShowInfo("tut_c02_2", new Vector2(0f, 0f), new List<string>{"OxygenStation"}, true, true);
		}
		else if (tmpTutorial == "tut_c07_1") {
			ShowInfo("tut_c07_2", new Vector2(0f, 0f), new List<string>{"Alarm2", "Alarm1"}, true, true);
		}
		else if (tmpTutorial == "tut_e01_1") {
			ShowInfo("tut_e01_2", new Vector2(-80f,100f), new List<string>{"DemoPit"}, true, true);
		}


	}
	
	/// <summary>
	/// Sets the skip flag, then removes the arrows and lifts the collision blocks. Arrows and
	/// global flags are cleared only while a GameWorld exists.
	/// </summary>
	private void OnSkipButtonClicked() {
		m_SkipTutorial = true;
		if (m_CustomArrow != null) {
			m_CustomArrow.hide();
		}
		if (GameWorld.Instance != null) {
			foreach (TutorialArrow arrow in m_TutorialArrows.Values) {
				UnityEngine.Object.Destroy(arrow.gameObject);
			}
			m_TutorialArrows.Clear();
			
			ObjectBase.IgnoreCollisionsOnObjects = false;
			
			if (GameWorld.Instance.ThiefMode) {
				FieldThiefMode[] objs = UnityEngine.Object.FindObjectsOfType<FieldThiefMode> ();
				foreach (FieldThiefMode obj in objs) {
					obj.IgnoreCollisionsOnField = false;
				}
			}
		}
		// The stored list is dropped, so HideTutorial does not unlock it again: a missing name in
		// it would lead back here.
		m_CurrentUnlockedList = null;
		HideTutorial();
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1f);
		if (GameWorld.Instance != null) {
			// Each level below gets back the one menu or bonus button that its tutorial kept
			// locked.
			if (m_LevelID == "f02" && IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu) {
				IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu = false;
				IngameMenu.Instance.ChoiceMenu.TutorialBlockButtons = false;
			}
			else if (m_LevelID == "f04" 
				&& BonusMenu.Instance.GetBonusButtonByName("fastRun").gameObject.activeSelf) {
				BonusMenu.Instance.GetBonusButtonByName("fastRun").Clickable = true;
			}
			else if (m_LevelID == "a04" 
				&& BonusMenu.Instance.GetBonusButtonByName("fastWork").gameObject.activeSelf) {
				BonusMenu.Instance.GetBonusButtonByName("fastWork").Clickable = true;
			}
		}
	}

	/// <summary>
	/// Shows the first tip for each level that has one; any other level gets nothing.
	/// </summary>
	private void OnLevelStarted() {

		if(m_SkipTutorial) {
			return;
		}

		IngameMenu.Instance.hideSubtitles();

		switch(m_LevelID) {
		case "a01":
			Vector3 a01 = GameObject.Find("goal").transform.position;
			// The arrow is 10 right of and 50 above the goal and points down (S).
			ShowInfo("tut_a01_1", new Vector2(0f,0f), null, true, false, new Vector2(a01.x+10,a01.y+50), "S");
			break;
		case "a02":
			ShowInfo("tut_a02_1", new Vector2(0f,100f), null, false, false);
			break;
		case "a03":
			Vector3 a03 = GameObject.Find("bonusFastRunButton").transform.position;
			ShowInfo("tut_a03_1", new Vector2(0f,0f), null, false, true, new Vector2(a03.x-60,a03.y), "E");
			break;
		case "a04":
			ShowInfo("tut_a04_1", new Vector2(-200f,0f), new List<string>{"SwitchStand"}, true, true);
			break;
		case "a05":
			ShowInfo("tut_a05_1", new Vector2(0f,0f), new List<string>{"WaterAPlant1", "WaterAPlant2", "WaterAPlant3", "WaterAPlant4", "WaterStand"}, true, true);
			break;
		case "a06":
			ShowInfo("tut_a06_1", new Vector2(0f,0f), new List<string>{"ChestSilver"}, true, true);
			break;
		case "b01":
			ShowInfo("tut_b01_1", new Vector2(0f, 0f), new List<string>{"WorkBenchTool"}, true, true);
			break;
		case "b02":
			ShowInfo("tut_b02_1", new Vector2(0f, 0f), new List<string>{"ExchangeOutpost"}, true, true);
			break;
		case "b03":
			ShowInfo("tut_b03_1", new Vector2(200f, -160f), new List<string>{"InsectStand", "WaspObj6", "WaspObj5", "WaspObj4", "WaspObj3", "WaspObj2", "WaspObj1"}, true, true);
			break;
		case "b04":
			ShowInfo("tut_b04_2", new Vector2(0f,0f), new List<string>{"Pump"}, true, true);
			break;
		case "b05":
			ShowInfo("tut_b05_1", new Vector2(0f,0f), new List<string>{"Laptop"}, true, true);
			break;
		case "b06":
			ShowInfo("tut_b06_1", new Vector2(0f,0f), new List<string>{"NicoleBoatDynamic"}, true, true);
			break;
		case "b09":
			ShowInfo("tut_b09_1", new Vector2(0f,0f), null, true, true);
			break;
		case "b08":
			ShowInfo("tut_b08_1", new Vector2(0f,0f), null, true, true);
			break;
		case "c01":
			ShowInfo("tut_c01_1", new Vector2(0f,0f), new List<string>{"StorageStand"}, true, true);
			break;
		case "c02":
			ShowInfo("tut_c02_1", new Vector2(0f, -50f), new List<string>{"DiverStand"}, true, true);
			break;
		case "c03":
			ShowInfo("tut_c03_1", new Vector2(200f, 0f), new List<string>{"Chapel"}, true, true);
			break;
		case "c07":
			ShowInfo("tut_c07_1", new Vector2(0f, -100f), new List<string>{"SecurityStand"}, true, true);
			break;
		case "d02":
			ShowInfo("tut_d02_1", new Vector2(0f,0f), new List<string>{"TimeRes", "TimeRes1"}, true, true);
			break;
		case "d04":
			ShowInfo("tut_d04_1", new Vector2(-300f,50f), new List<string>{ "AnimalStand", "ScorpionObj1", "ScorpionObj2", "ScorpionObj3", "ScorpionObj4", "ScorpionObj5", "ScorpionObj6"}, true, true);
			break;
		case "d06":
			ShowInfo("tut_d06_1", new Vector2(0f,-50f), new List<string>{"AnimalStand", "SnakeObj4", "SnakeObj2", "SnakeObj3", "SnakeObj1"}, true, true);
			break;
		case "e01":
			ShowInfo("tut_e01_1", new Vector2(-80f,100f), new List<string>{"DemoSmall1", "DemoSmall2", "DemoSmall3", "DemoSmallB1", "DemoSmallB2", "DemoStand"}, true, true);
			break;
		case "e02":
			ShowInfo("tut_e02_1", new Vector2(0f,0f), new List<string>{"SwitchableWorkerStand", "SwitchableWorkerStand1"}, true, true);
			break;
		case "e04":
			ShowInfo("tut_e04_1", new Vector2(120f, 0f), new List<string>{"GeneralStand1", "GeneralStand2", "GeneralStand3"}, true, true);
			break;
		case "x02":
			ShowInfo("tut_x02_1", new Vector2(100f, 0f), new List<string>{"CashStatue"}, true, true);
			break;
		case "x05":
			ShowInfo("tut_x05_1", new Vector2(100f, 0f), new List<string>{"GhostObj1", "GhostObj2", "GhostObj3", "GhostObj4", "SwitchableWorkerStand1"}, true, true);
			break;
		}
	}

	/// <summary>
	/// Any finished object loses its arrow first, whatever the level; the rest chains tips by level
	/// and object name.
	/// </summary>
	private void OnObjectActionFinish(ObjectBase obj) {
		if(m_SkipTutorial) {
			return;
		}

		string objName = obj.name;

		RemoveArrow(objName);
		
		switch(m_LevelID) {
		case "a01":
			if (objName.Equals( "toolRes3" ) || objName.Equals( "toolRes4" ) || objName.Equals( "seedRes1" )) {
				tut_a01_1_count++;
				// The check is for exactly 3, so tut_a01_2 appears once even if the counter keeps
				// rising. For example, toolRes3, toolRes4 and seedRes1 finishing in any order fire
				// it on the third.
				if(tut_a01_1_count == 3) {
					ShowInfo("tut_a01_2", new Vector2(-250f,105f), new List<string>{"Leafs1", "Leafs2", "Leafs3", "Leafs4"}, true, false, stopTime: false);
				}
			}
			else if (objName.Equals("Leafs4") || objName.Equals("Leafs1") || objName.Equals("Leafs2") || objName.Equals("Leafs3")) {
				tut_a01_2_count++;
				// Same rule: the fourth leaf of Leafs1 to Leafs4 opens tut_a01_3.
				if(tut_a01_2_count == 4) {
					Vector3 pos = GameObject.Find("goalBonus(Clone)").transform.position;
					ShowInfo("tut_a01_3", new Vector2(0f,0f), null, true, false, new Vector2(pos.x-30, pos.y+50), "SE");
				}
			}
			else if (objName.Equals("PotAPlant1")) {
				// The flag makes tut_a01_7 appear only the first time PotAPlant1 finishes;
				// OnObjectClicked reads the same flag.
				if(a01PlantTutorialEnded) {
					return;
				}
				a01PlantTutorialEnded = true;
				ShowInfo("tut_a01_7", new Vector2(0f,0f), null, false, true);
			} else if (objName.Equals("seedRes2")) {
				// Finishing any of these three sources lifts the global collision block in a01.
				ObjectBase.IgnoreCollisionsOnObjects = false;
			} else if (objName.Equals("toolRes1")) {
				ObjectBase.IgnoreCollisionsOnObjects = false;
			} else if (objName.Equals("toolRes2")) {
				ObjectBase.IgnoreCollisionsOnObjects = false;
			}
			break;
		case "a02":
			if (objName.Equals( "toolRes1" ) || objName.Equals( "toolRes2" ) || objName.Equals( "toolRes3" ) || objName.Equals( "Van" )) {
				tut_a02_2_count++;
				if(tut_a02_2_count == 4) {
					ShowInfo("tut_a02_3", new Vector2(150f,0f), new List<string>{"woodRes", "ToolStand"}, true, false, stopTime: false);
				}
			}
			else if (objName.Equals( "ToolStand" )) {
				ShowInfo("tut_a02_3b", new Vector2(0f,0f), null, false, true);
			}
			break;
		case "b08":
			// The tut_b08_2 flag limits this tip to the first WaspObj action.
			if (objName.Equals("WaspObj") && tut_b08_2 == false) {
				tut_b08_2 = true;
				ShowInfo("tut_b08_2", new Vector2(0f, 0f), new List<string>{"WaspHive1", "WaspHive2", "WaspHive3", "WaspHive4"}, true, true);
			}
			break;
		case "c04":
			if ( objName.Equals("ChestGold") ) {
				// ChestGoldHack is called by name one second later and picks the bonus tip for the
				// level.
				Invoke ("ChestGoldHack", 1.0f);
			}
			break;
		case "d07":
			if ( objName.Equals("ChestGold") ) {
				Invoke ("ChestGoldHack", 1.0f);
			}
			break;

		}
	}

	/// <summary>
	/// Only a01 reacts to clicks. Until the plant tip ends, clicking PotAPlant1 removes its arrow,
	/// shows tut_a01_3c and blocks the choice menu; once it has ended, any click unblocks the menu.
	/// </summary>
	public void OnObjectClicked(ObjectBase obj) {
		if(m_SkipTutorial) {
			return;
		}
		
		if(m_LevelID == "a01") {
			if (a01PlantTutorialEnded)
				IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu = false;

			string name = obj.name;
			if(name.Equals("PotAPlant1")) {
				if(a01PlantTutorialEnded) {
					return;
				}
				RemoveArrow("PotAPlant1");
				
				ShowInfo("tut_a01_3c", new Vector2(-230f,105f), null, true, false, stopTime: false);
				IngameMenu.Instance.ChoiceMenu.TutorialBlockChoiceMenu = true;
			}
		}
	}

	/// <summary>
	/// In a01 only, points the player to spent resource sources when they cannot afford a build.
	/// </summary>
	public void OnNotEnoughResources(ObjectBase obj) {
		if(m_SkipTutorial) {
			return;
		}
		
		if(m_LevelID == "a01") {

			int[] costs = obj.getObjectCosts ();

			// Nothing happens while a panel is open.
			if (Shown)
				return;

			// Cost entries are negative; index 0 is checked against tools and index 1 against
			// seeds. Example: a cost of -3 with 2 tools owned gives 3 > 2, so the tool branch
			// runs, and seeds are checked only when tools are enough.
			if(-costs[0] > Singleton<ResourceManager>.Instance.GetResource(ResourceType.Tool)) {
				ObjectBase objTool2 = GameObject.Find( "toolRes2" ).GetComponent<ObjectBase>();
				
				List<string> tools = new List<string>();
				if(objTool2.isDead()) {
					tools.Add(objTool2.name);
				}
				
				ObjectBase objTool1 = GameObject.Find( "toolRes1" ).GetComponent<ObjectBase>();
				if(objTool1.isDead()) {
					tools.Add(objTool1.name);
				}

				// The tip only shows when at least one tool source is dead, and its arrows go on
				// those sources.
				if(tools.Count > 0) {
					ShowInfo("tut_a01_10b", new Vector2(0f,0f), tools, false, true);
				}
			}else if(-costs[1] > Singleton<ResourceManager>.Instance.GetResource(ResourceType.Seed)) {
				ObjectBase objSeed = GameObject.Find( "seedRes2" ).GetComponent<ObjectBase>();
				if(objSeed.isDead()) {
					ShowInfo("tut_a01_10", new Vector2(0f,0f), new List<string>{"seedRes2"}, false, true);
				}
			}

			// The choice menu closes whenever this a01 path runs with no panel shown, even when no
			// tip appears.
			IngameMenu.Instance.ChoiceMenu.Hide();
		}
	}

	public void PlantTutorialA02Hack() {
	}

	public void CustomArrowA02Hack() {
		// Hides the custom arrow and puts it back on the GUI layer.
		m_CustomArrow.hide ();
		m_CustomArrow.ChangeToGuiLayer (true);
	}

	public void OnFastWorkBonusA04Hack() {
		// The global block is lifted before HideTutorial, so the bonus can act even when the open
		// info does not clear on close.
		ObjectBase.IgnoreCollisionsOnObjects = false;
		HideTutorial();
	}

	/// <summary>
	/// Shows the bonus tip for the level. Unlike the level handlers, it does not check the skip
	/// flag.
	/// </summary>
	public void ChestGoldHack() {
		switch(m_LevelID) {
			case "a04":
				ShowInfo("tut_a04_6", new Vector2(0f,0f), null, true, true, new Vector2(0f,-275f), "S");
				break;
			case "b01":
				ShowInfo("tut_bonus_2", new Vector2(0f,0f), null, true, true);
				break;
			case "b07":
				ShowInfo("tut_bonus_3", new Vector2(0f,0f), null, true, true);
				break;
			case "c04":
				ShowInfo("tut_bonus_4", new Vector2(0f,0f), null, true, true);
				break;
			case "d07":
				ShowInfo("tut_bonus_5", new Vector2(0f,0f), null, true, true);
				break;
		}
	}

	/// <summary>
	/// Each villa menu step shows its tip at most once, and only after VillaMenuTutorialStarted has
	/// set tut_villa_on.
	/// </summary>
	bool tut_villa_on = false, tut_villa_afterStore = false, tut_villa_afterBuyButton = false, tut_villa_afterBuy = false;

	public void VillaMenuTutorialStarted() {
		tut_villa_on = true;
		ShowInfo("tut_villa", new Vector2(0f,0f), null, false, false, stopTime: false);
	}

	public void VillaMenuTutorialOnStoreButton() {
		if(tut_villa_on && !tut_villa_afterStore && !m_SkipTutorial) {
			tut_villa_afterStore = true;
			ShowInfo("tut_villa_2", new Vector2(-300f,70f), null, false, false, stopTime: false);
		}
	}

	public void VillaMenuTutorialOnBuyButton() {
		// The buy-button step only records that it happened and shows no tip.
		if(tut_villa_on && !tut_villa_afterBuyButton && !m_SkipTutorial) {
			tut_villa_afterBuyButton = true;
		}
	}

	public void VillaMenuTutorialOnBuy() {
		if(tut_villa_on && !tut_villa_afterBuy && !m_SkipTutorial) {
			tut_villa_afterBuy = true;
			ShowInfo("tut_villa_4", new Vector2(-300f,-70f), null, false, false, stopTime: false);
		}
	}

	/// <summary>
	/// Per-level progress for the a01, a02 and b08 chains, kept for the life of this component.
	/// </summary>
	bool a01PlantTutorialEnded = false;

	int tut_a01_1_count = 0, tut_a01_2_count = 0, tut_a02_2_count = 0;

	bool tut_b08_2 = false;

	public void OnFinishButtonAppeared() {
		if(m_SkipTutorial) {
			return;
		}
		
		Vector3 pos = GameObject.Find("Van").transform.position;
		// ShowInfo freezes time by default here; the next two lines lift the collision block and
		// undo that freeze, so play goes on while the tip is shown.
		ShowInfo("tut_a01_12", new Vector2(-230f,105f), null, false, true, new Vector2(pos.x+50,pos.y+50), "SW");


		ObjectBase.IgnoreCollisionsOnObjects = false;
		UnityEngine.Time.timeScale = 1.0f;
	}

	public void OnLevelFinished() {
		// When the level finishes, only the custom arrow is hidden; the arrows on objects and the
		// panel stay as they are.
		m_CustomArrow.hide();

	}
}
