/*
 * Runs the in-game pause overlay. Awake localizes and wires the five named buttons, creates the
 * confirm and settings dialogs from their prefabs, and sizes a full-screen BoxCollider2D before
 * starting hidden. show stops time and disables the bonus and goal controls, and hide undoes each
 * of these. The restart, map and main-menu buttons open the shared ConfirmMenu and turn this
 * menu's colliders off until its cancel action turns them back on. Settings turns them off until
 * OnSettingsChanged is called.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour 
{
public float m_FadeInTime;
public Object m_ConfirmMenuPrefab;
public Object m_SettingsMenuPrefab;

public Vector2 m_InitPosition;

private bool m_Visible;

private MenuButton m_MenuButton;
private ConfirmMenu m_ConfirmMenu;
private SettingsMenu m_SettingsMenu;

private string m_RestartConfirmText;
private string m_MapConfirmText;
private string m_MainMenuConfirmText;

/// <summary>
/// Built once in Awake and passed as the cancel action of every confirm dialog, so cancelling any
/// of them turns this menu's colliders back on.
/// </summary>
private GuiBehavior.MouseDelegate m_EnableComponentsDelegate;

public bool Visible                  { get { return m_Visible; } }
#region accesors

public MenuButton MenuButton         { set { m_MenuButton = value; }               }
#endregion

/******************
 * Awake
 * 
 ******************/

private void Awake()
{
	LangManager langManager = Singleton<LangManager>.Instance;
	
	transform.position = m_InitPosition;
	
	foreach(Transform child in gameObject.transform)
	{
		switch(child.name)
		{
			case "pauseButtonMainMenu":
			{
				child.GetComponentInChildren<TextMesh>().text = langManager.GetText("pauseButtonMainMenu");
				child.GetComponent<GuiBehavior>().OnMouseClick += (o) => { OnMainMenuButtonClicked(); };
				break;
			}
			case "pauseButtonMap":
			{
				child.GetComponentInChildren<TextMesh>().text = langManager.GetText("pauseButtonMap");
				child.GetComponent<GuiBehavior>().OnMouseClick += (o) => { OnMapButtonClicked(); };
				break;
			}
			case "pauseButtonSettings":
			{
				child.GetComponentInChildren<TextMesh>().text = langManager.GetText("pauseButtonSettings");
				child.GetComponent<GuiBehavior>().OnMouseClick += (o) => { OnSettingsButtonClicked(); };
				break;
			}
			case "pauseButtonRestart":
			{
				child.GetComponentInChildren<TextMesh>().text = langManager.GetText("pauseButtonRestart");
				child.GetComponent<GuiBehavior>().OnMouseClick += (o) => { OnRestartButtonClicked(); };
				break;
			}
			case "pauseButtonResume":
			{
				child.GetComponentInChildren<TextMesh>().text = langManager.GetText("pauseButtonResume");
				child.GetComponent<GuiBehavior>().OnMouseClick += (o) => { OnResumeButtonClicked(); };
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	if(m_ConfirmMenuPrefab != null) m_ConfirmMenu = ((GameObject)Object.Instantiate(m_ConfirmMenuPrefab)).GetComponentInChildren<ConfirmMenu>();
	if(m_SettingsMenuPrefab != null) 
	{
		m_SettingsMenu = ((GameObject)Object.Instantiate(m_SettingsMenuPrefab)).GetComponentInChildren<SettingsMenu>();
		m_SettingsMenu.PauseMenu = this;
	}
	
	m_MainMenuConfirmText = langManager.GetTextWithNewLines("areYouSureYouWantToExitToMenu");
	m_MapConfirmText = langManager.GetTextWithNewLines("areYouSureYouWantToExitToMap");
	m_RestartConfirmText = langManager.GetTextWithNewLines("areYouSureYouWantToRestartLevel");
	m_EnableComponentsDelegate = (GuiBehavior b) => { enableComponents(true); };
	
	BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
	if(boxCollider != null)
	{
		Camera guiCamera = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();
		// The collider spans the whole orthographic view: width is 2 × orthographicSize × aspect
		// and height is 2 × orthographicSize. For example, size 5 with aspect 1.6 gives 16 × 10
		// world units.
		boxCollider.size = new Vector2(guiCamera.orthographicSize * guiCamera.aspect * 2, guiCamera.orthographicSize * 2);
	}
	showComponents(false);
}

/******************
 * Update
 * 
 ******************/

private void Update()
{
	// Escape does nothing while this menu is hidden or settings are open; the settings menu
	// re-enables this one through OnSettingsChanged.
	if(!Input.GetKeyUp(KeyCode.Escape) || !m_Visible || m_SettingsMenu.Visible) return;

    SummaryMenu summary = FindObjectOfType<SummaryMenu>();
    if (summary.renderer.enabled)
    {
        // hack, don't show pause menu if summary visible
        return;
    }
	
	// Escape closes an open confirm dialog through its own hideWithAction path. Only when no
	// dialog is open does it resume the game, the same as pressing Resume.
	if(m_ConfirmMenu.Visible) m_ConfirmMenu.hideWithAction();
	else hideWithAction();
}
/****************
 * ShowComponents
 * 
 ***************/

private void showComponents(bool isTrue)
{
	// Unlike enableComponents, this also toggles the renderers and records m_Visible, which Update
	// checks before handling Escape.
	Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
	foreach (Renderer renderer in renderers) renderer.enabled = isTrue;
	
	PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
	foreach(PolygonCollider2D collider in colliders) collider.enabled = isTrue;
	BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
	if(boxCollider != null) boxCollider.enabled = isTrue;
	
	m_Visible = isTrue;
}

private void enableComponents(bool isTrue)
{
	// Toggles only the colliders and leaves the menu drawn, so a dialog opened on top blocks
	// clicks here while m_Visible stays true.
	PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
	foreach(PolygonCollider2D collider in colliders) collider.enabled = isTrue;
	
	BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
	if(boxCollider != null) boxCollider.enabled = isTrue;
}

/****************
 * Show
 ****************/

public void show()
{	
	showComponents(true);
	// Scaled time stops while paused. Every scene-changing confirm action sets timeScale back to 1
	// before loading.
	Time.timeScale = 0;
	
	// While paused, collisions on ObjectBase objects are ignored and the bonus and goal controls
	// are disabled. hide reverses each of these.
	ObjectBase.IgnoreCollisionsOnObjects = true;
    BonusMenu.Instance.EnableComponents(false);
	IngameMenu.Instance.EnableGoalButtons(false);
	IngameMenu.Instance.MenuVisible = true;
}

/****************
 * Hide
 ****************/

public void hide()
{
	showComponents(false);
	IngameMenu.Instance.resumeGame();
	
	// With a blocking tutorial, collisions are left ignored and the tutorial unlocks its own
	// objects instead. Otherwise collisions are restored directly.
	if(Tutorial.Instance != null && Tutorial.Instance.IsBlocking) Tutorial.Instance.UnlockTutorialObjects();
	else ObjectBase.IgnoreCollisionsOnObjects = false;
	BonusMenu.Instance.EnableComponents(true);
	IngameMenu.Instance.EnableGoalButtons(true);
	IngameMenu.Instance.MenuVisible = false;
}

public void hideWithAction()
{
	OnResumeButtonClicked();
}

/****************
 * OnResumeButtonClicked
 * 
 ****************/

private void OnResumeButtonClicked()
{
	hide();
	
	// Escape and hideWithAction also take this path, so m_MenuButton must be assigned through the
	// MenuButton property before the menu can be resumed.
	m_MenuButton.Activate = true;
	m_MenuButton.SetFrameDisabled = 0;
}

/****************
 * OnRestartButtonClicked
 * 
 ****************/

private void OnRestartButtonClicked()
{
	GuiBehavior.MouseDelegate onConfirm = (ooo) => 
	{ 
		// Bonuses are switched off before the current level is reloaded by its LevelID.
		BonusMenu.Instance.TurnOffAllBonuses();
		LoadingMenu.LoadLevel(Singleton<LevelManager>.Instance.LevelID);
	};
	GuiBehavior.MouseDelegate onCancel = m_EnableComponentsDelegate;
	
	m_ConfirmMenu.setConfirmMenu(m_RestartConfirmText, onConfirm, onCancel);
	m_ConfirmMenu.show();
	// The colliders go off after the dialog is shown, so only the dialog takes clicks until its
	// cancel delegate re-enables them.
	enableComponents(false);
}

/****************
 * OnSettingsButtonClicked
 * 
 ****************/

private void OnSettingsButtonClicked()
{
	m_SettingsMenu.show();
	// Settings opens without a confirm step. This menu's colliders stay off until
	// OnSettingsChanged runs.
	enableComponents(false);
}

/****************
 * OnMapButtonClicked
 * 
 ****************/

private void OnMapButtonClicked()
{
    GuiBehavior.MouseDelegate onConfirm;
    // A scene whose loaded name starts with "x" returns to "CElevelMenu", and any other returns to
    // "levelMenu". Both actions first restore timeScale to 1, because show set it to 0.
    if (Application.loadedLevelName.StartsWith("x"))
    {
        onConfirm = (ooo) => { Time.timeScale = 1.0f; Application.LoadLevel("CElevelMenu"); };
    }
    else
    {
        onConfirm = (ooo) => { Time.timeScale = 1.0f; Application.LoadLevel("levelMenu"); };
    }
	GuiBehavior.MouseDelegate onCancel = m_EnableComponentsDelegate;
	
	m_ConfirmMenu.setConfirmMenu(m_MapConfirmText, onConfirm, onCancel);
	m_ConfirmMenu.show();
	enableComponents(false);
}

/****************
 * OnMainMenuButtonClicked
 * 
 ****************/

private void OnMainMenuButtonClicked()
{
	GuiBehavior.MouseDelegate onConfirm = (ooo) => { Time.timeScale = 1.0f; Application.LoadLevel("mainMenu"); }; 
	GuiBehavior.MouseDelegate onCancel = m_EnableComponentsDelegate;
	
	m_ConfirmMenu.setConfirmMenu(m_MainMenuConfirmText, onConfirm, onCancel);
	m_ConfirmMenu.show();
	enableComponents(false);
}

/****************
 * OnSettingsChanged
 * 
 ***************/

public void OnSettingsChanged()
{
	// Only the colliders need re-enabling, since opening settings never hid the renderers.
	enableComponents(true);
}

}
