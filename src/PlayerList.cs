/*
 * Runs the profile picker. Awake localizes and wires Create, Delete and Select, gives each slot in
 * m_PlayerListButtons a click handler bound to its index, and starts transparent with its
 * colliders off. updateButtons shows one slot per saved player and selects the current player's
 * slot. m_CurrentProfile holds the selected slot, and its TextMesh text is the name used by Select
 * and Delete. Create hands off to PlayerCreateMenu, which returns through
 * OnPlayerProfileCreationFinished. Delete goes through ConfirmMenu.
 */
using UnityEngine;

public class PlayerList : MonoBehaviour 
{
public Transform[] m_PlayerListButtons;
public float m_FadeInTime;


private Transform m_CurrentProfile;

/// <summary>
/// Capacity equals the number of slot buttons assigned, set in Awake. Create is clickable only
/// below it.
/// </summary>
private int m_MaximumProfileCount;
private int m_ProfileCount;

private bool m_Visible;

private PlayerCreateMenu m_PlayerCreateMenu;
private MainMenu m_MainMenu;
private ConfirmMenu m_ConfirmMenu;
private string m_ConfirmDeleteText;

private GuiBehavior m_SelectBehavior;
private GuiBehavior m_DeleteBehavior;
private GuiBehavior m_CreateBehavior;

	#region accesors
	public MainMenu MainMenu                           { set { m_MainMenu = value; }            }
	public ConfirmMenu ConfirmMenu                     { set { m_ConfirmMenu = value; }         }
	public PlayerCreateMenu PlayerCreateMenu           { set { m_PlayerCreateMenu = value; }    }
	#endregion

	/******************
 	 *     Awake      *
 	 ******************/

void Awake() 
{
	LangManager lang = Singleton<LangManager>.Instance;
	
	m_MaximumProfileCount = m_PlayerListButtons.Length;
	
	foreach(Transform child in gameObject.transform)
	{
		switch(child.name)
		{
			case "playerListCreateBtn":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("playerListCreateBtn");
				m_CreateBehavior = child.GetComponentInChildren<GuiBehavior>();
				m_CreateBehavior.OnMouseClick = (o) => { OnCreateButtonClicked(); };
				break;
				
			case "playerListDeleteBtn":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("playerListDeleteBtn");
				m_DeleteBehavior = child.GetComponentInChildren<GuiBehavior>();
				m_DeleteBehavior.OnMouseClick = (o) => { OnDeleteButtonClicked(); };
				break;
				
			case "playerListSelectBtn":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("playerListSelectBtn");
				m_SelectBehavior = child.GetComponentInChildren<GuiBehavior>();
				m_SelectBehavior.OnMouseClick = (o) => { OnSelectButtonClicked(); };
				break;
				
			case "selectPlayerText":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("selectProfile");
				break;
		}
	}
	
	initializeListButtons();
	m_ConfirmDeleteText = lang.GetText("areYouSureYouWantToDelete");
	
	foreach(Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
	{
		renderer.material.color = new Color(1, 1, 1, 0);
	}
	
	enableComponents(false);
}

/******************
 * Update      	  *
 ******************/

public void Update()
{
	if(!m_Visible) return;
	
	// Escape acts as Select only while the create dialog is closed. OnSelectButtonClicked ignores
	// it when nothing is selected.
	if(!m_PlayerCreateMenu.IsVisible && Input.GetKeyUp(KeyCode.Escape)) OnSelectButtonClicked();
}

/*********************
 * InitializeList    *
 *********************/

private void initializeListButtons()
{
	for (int i = 0; i < m_MaximumProfileCount; ++i) 
	{
		// j is a fresh copy per iteration. A for-loop variable is shared across iterations, so
		// capturing i would give every handler m_MaximumProfileCount.
		int j = i;
		m_PlayerListButtons[i].GetComponentInChildren<GuiBehavior>().OnMouseClick = (o) => { OnPlayerButtonClicked(j); };
	}
}

/******************
 * updateButtons  *
 * 
 ******************/

private void updateButtons()
{
	m_ProfileCount = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerCount;
	string currentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer;
	
	// Unused slots are hidden from the end downward. For example, with 5 buttons and 2 profiles,
	// slots 4, 3 and 2 are hidden and slots 0 and 1 are shown.
	for (int i = m_MaximumProfileCount - 1; i >= m_ProfileCount; --i) 
	{
		m_PlayerListButtons[i].gameObject.SetActive(false);
	}
	
	for (int i = 0; i < m_ProfileCount; i++) 
	{
		m_PlayerListButtons[i].gameObject.SetActive(true);
		
		string playerName = string.Empty;
		
		// Only slots 0 to 4 have stored names. Any higher slot keeps an empty label.
		if(i == 0) playerName = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName1;
		else if(i == 1) playerName = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName2;
		else if(i == 2) playerName = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName3;
		else if(i == 3) playerName = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName4;
		else if(i == 4) playerName = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName5;
		
		m_PlayerListButtons[i].GetComponentInChildren<TextMesh>().text = playerName;
		
		// The slot whose name equals the stored CurrentPlayer becomes selected, replacing any
		// earlier selection. If no name matches, the previous selection stays.
		if(playerName == currentPlayer)
		{
			if(m_CurrentProfile != null) deselectCurrentProfile();
			selectCurrentProfile(i);	
		}
	}
	
	if(m_ProfileCount == m_MaximumProfileCount)	m_CreateBehavior.Clickable = false;
	else m_CreateBehavior.Clickable = true;
}

/****************
 * ShowComponents
 *    isTrue
 ***************/

private void showComponents(bool isTrue)
{
	if(isTrue) iTween.FadeTo(gameObject, 1, m_FadeInTime);
	else iTween.FadeTo(gameObject, 0, 0);
	
	enableComponents(isTrue);
}

private void enableComponents(bool isTrue)
{
	Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
	foreach(Collider2D collider in colliders) collider.enabled = isTrue;
	
	// m_Visible follows the collider state, not the fade. Update's Escape handling therefore also
	// stops while the create or confirm dialog has disabled this list.
	m_Visible = isTrue;
}

/****************
 * Show         *
 ***************/

public void show()
{
	updateButtons();
	showComponents(true);

	Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
}

/****************
 * Hide         *
 ***************/

public void hide()
{
	showComponents(false);
	Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
}

/***********************
 * OnCreateButtonClicked
 * 
 **********************/

private void OnCreateButtonClicked()
{
	enableComponents(false);
	m_PlayerCreateMenu.show();
}

/****************
 * OnDeleteButtonClicked
 * 
 ****************/

private void OnDeleteButtonClicked()
{
	// m_ProfileCount comes from the last updateButtons call. With no profiles, Delete does
	// nothing.
	if(m_ProfileCount == 0) return;
	
	GuiBehavior.MouseDelegate onConfirm = (o) => OnDeleteConfirmed();
	GuiBehavior.MouseDelegate onCancel = (o) => 
	{
		enableComponents(true);
		m_ConfirmMenu.transform.position = Vector3.zero;
	};
	
	enableComponents(false);
	m_ConfirmMenu.setConfirmMenu(m_ConfirmDeleteText, onConfirm, onCancel);
	// The confirm dialog is moved to this list's height while open. Both confirm and cancel return
	// it to the origin.
	m_ConfirmMenu.transform.position = new Vector3(0, transform.position.y, 0);
	m_ConfirmMenu.show();
}

private void OnDeleteConfirmed()
{
	m_ConfirmMenu.transform.position = Vector3.zero;
	m_ConfirmMenu.hide();
	enableComponents(true);
	
	// The name is read from the selected slot's label before deselectCurrentProfile clears
	// m_CurrentProfile.
	string deletedPlayer = m_CurrentProfile.GetComponentInChildren<TextMesh>().text;
	deselectCurrentProfile();
	
	Singleton<SaveManager>.Instance.RemovePlayer(deletedPlayer);
	

	// The count is reread after removal. With none left, the create dialog opens. Otherwise slot 0
	// is selected and PlayerName1 becomes current, before updateButtons relabels the slots and
	// reselects to match.
	m_ProfileCount = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerCount;

	if(m_ProfileCount == 0) m_PlayerCreateMenu.show();
	else
	{
		selectCurrentProfile(0);
		Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName1;
	}
	updateButtons();
}

/****************
 * OnSelectButtonClicked
 * 
 ****************/

private void OnSelectButtonClicked()
{
	if(m_CurrentProfile == null) return;
	
	hide();
	
	// The current player is the text of the selected slot's label.
	Singleton<SaveManager>.Instance.CurrentPlayer = m_CurrentProfile.GetComponentInChildren<TextMesh>().text;
	m_MainMenu.OnPlayerProfileSelected();
}

/****************
 * OnPlayerButtonClicked
 * 
 ****************/

private void OnPlayerButtonClicked(int i)
{
	// Clicking the already selected slot changes nothing, and selectCurrentProfile also makes that
	// slot unclickable.
	if(m_PlayerListButtons[i] != m_CurrentProfile)
	{
		if(m_CurrentProfile != null) deselectCurrentProfile();
		selectCurrentProfile(i);
	}
}

/****************
 * selectProfile
 * 
 ****************/

private void selectCurrentProfile(int index)
{
	GuiBehavior guiBehavior = m_PlayerListButtons[index].GetComponentInChildren<GuiBehavior>();
	// Selection sets FrameDisabled to 3 and makes the slot unclickable. deselectCurrentProfile
	// sets 2 and makes it clickable again.
	guiBehavior.FrameDisabled = 3;
	guiBehavior.Clickable = false;
	m_CurrentProfile = m_PlayerListButtons[index];
	
	// Once any slot is selected, Select and Delete become clickable.
	m_SelectBehavior.Clickable = true;
	m_DeleteBehavior.Clickable = true;
}	

/****************
 * DeselectProfile()
 * 
 ****************/

private void deselectCurrentProfile()
{
	GuiBehavior guiBehavior = m_CurrentProfile.GetComponentInChildren<GuiBehavior>();
	guiBehavior.FrameDisabled = 2;
	guiBehavior.Clickable = true;
	
	m_CurrentProfile = null;
}

public void OnPlayerProfileCreationFinished()
{
	// Called by PlayerCreateMenu after create or cancel. Rebuilding from saved prefs picks up a
	// newly created current player before the list fades back in.
	updateButtons();
	showComponents(true);
}


}
