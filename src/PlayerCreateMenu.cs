/*
 * Runs the new-profile dialog. Awake localizes the labels, wires Create and Cancel, configures the
 * GuiInput (default name, length, allowed characters, width and Enter handler), and starts
 * transparent with its colliders off. show reloads the existing player names from
 * LocalPlayerPrefs. Each frame, Update revalidates the typed name when it changes and enables
 * Create only for a non-empty name that is not already taken. Create saves the player and hands
 * control back to PlayerList or, on a first run, to MainMenu.
 */
using UnityEngine;

public class PlayerCreateMenu : MonoBehaviour 
{
public int m_MaxWidth = 250;
public int m_PlayerNameMaxLength;
public float m_FadeInTime;


private string m_DefaultName = string.Empty;
private string m_InputText;
private string m_PrevValidatedName;
private string m_AllowedCharacters;


private string[] m_PlayerNames;
private PlayerList m_PlayerList;


private GuiBehavior m_CreateBehavior;
private GuiBehavior m_CancelBehavior;


private bool m_IsHidden;
/// <summary>
/// Set by showFirstTime after show returns. It decides whether Create continues to MainMenu instead
/// of PlayerList.
/// </summary>
private bool m_IsFirstTime;
private GuiInput m_Input;
private MainMenu m_MainMenu;
	
	#region accesors
	public PlayerList PlayerList           { set { m_PlayerList = value; }      }
	public MainMenu   MainMenu             { set { m_MainMenu = value; }        }
	public bool       IsVisible            { get { return !m_IsHidden; }        }
	#endregion


	/******************
 	 *     Awake      *
 	 ******************/

void Awake() 
{
	LangManager lang = Singleton<LangManager>.Instance;
	m_AllowedCharacters = lang.GetText("allowedChars");

	foreach(Transform child in gameObject.transform)
	{
		switch(child.name)
		{
			case "playerCancelBtn":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("playerCancelBtn");
				m_CancelBehavior = child.GetComponentInChildren<GuiBehavior>();
				m_CancelBehavior.OnMouseClick = (o) => { OnCancelButtonClicked(); };
				break;
			
			case "playerCreateBtn":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("playerCreateBtn");
				m_CreateBehavior = child.GetComponentInChildren<GuiBehavior>();
				m_CreateBehavior.OnMouseClick = (o) => { OnCreateButtonClicked(); };
				break;
				
			case "playerCreateText":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("createProfile");
				break;
				
			case "playerCreateEnterNameText":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("createProfileEnterName");
				break;
				
			case "playerCreateBox":
				m_Input = child.GetComponent<GuiInput>(); 
				break;
			default:
				break;
		}
	}
	
	
	m_DefaultName = lang.GetText("defaultPlayer"); 
	
	if(m_Input != null)
	{
		m_Input.Text = lang.GetText("defaultPlayer");
		m_Input.MaxLength = m_PlayerNameMaxLength;
		m_Input.AllowedChars = lang.GetText("allowedChars");
		m_Input.OnTextEntered += (GuiInput) => { OnEnterClicked(); };
		m_Input.MaxWidth = m_MaxWidth;
	}
		
	foreach(Renderer renderer in transform.GetComponentsInChildren<Renderer>())
	{
		// Alpha 0 on every child material, so the later iTween.FadeTo in showComponents fades up
		// from invisible.
		renderer.material.color = new Color(1, 1, 1, 0);
	}
	
	enableComponents(false);
	m_IsHidden = true;
}

/******************
 * Update      	  *
 ******************/

void Update()
{
	if(m_IsHidden) return;
	
	m_InputText = m_Input.Text;
	// Validation runs only when the input text differs from the last validated name, which means
	// after edits.
	if(m_PrevValidatedName != m_InputText) validateName();

	// Escape cancels only while Cancel is clickable, and show disables Cancel when no profiles
	// exist.
	if(m_CancelBehavior.Clickable && Input.GetKeyUp(KeyCode.Escape)) Invoke ("OnCancelButtonClicked", 0);
}

/****************
 * Validate     *
 ***************/

private void validateName()
{
	// If the rendered text is wider than MaxWidth scaled by the input's world scale, one trailing
	// character is dropped per pass. For example, MaxWidth 250 with lossyScale.x 0.01 allows 2.5
	// world units.
	if(m_Input.renderer.bounds.size.x>m_Input.MaxWidth*m_Input.transform.lossyScale.x)
	{
		m_InputText = m_InputText.Remove(m_InputText.Length-1, 1);
	}
	for (int i = 0; i < m_InputText.Length; i++) 
	{
		// The i-- keeps the index on the character that slid into the removed slot. For "a#b", '#'
		// at index 1 is removed, giving "ab", and index 1 is checked again, now holding 'b'.
		if(!m_AllowedCharacters.Contains(m_InputText[i].ToString())) { m_InputText = m_InputText.Remove(i, 1); i--; }
	}
	
	bool isCreateClickable = true;
	 
	if(m_InputText.Length == 0) isCreateClickable = false;
		
	foreach(string name in m_PlayerNames)
	{
		// Comparison through ToLower is case-insensitive, so "Bob" clashes with an existing "bob".
		if(name.ToLower() == m_InputText.ToLower()) 
		{
			isCreateClickable = false;
			break;
		}
	}
	
	// The typing sound plays whenever the cleaned name differs from the last validated one.
	if(m_PrevValidatedName != m_InputText) Singleton<AudioManager>.Instance.PlayFX("gui_keyboard_typing", 1.0f);
		
	m_PrevValidatedName = m_InputText;
		
	if(m_CreateBehavior.Clickable != isCreateClickable) m_CreateBehavior.Clickable = isCreateClickable;
}

/****************
 * Show         *
 ***************/

public void show()
{
	LocalPlayerPrefs localPlayerPrefs = Singleton<SaveManager>.Instance.LocalPlayerPrefs;
	
	showComponents(true);
	m_IsHidden = false;
	m_InputText = m_DefaultName;
	m_Input.Text = m_DefaultName;
	// Presetting this makes the validation at the end of show silent.
	m_PrevValidatedName= m_InputText;
	
	int playerCount = localPlayerPrefs.PlayerCount;
	// Only indices 0 to 4 map to the stored slots PlayerName1 to PlayerName5.
	m_PlayerNames = new string[playerCount];
	for(int i = 0; i < playerCount; ++i)
	{
		if(i == 0) m_PlayerNames[i] = localPlayerPrefs.PlayerName1;
		if(i == 1) m_PlayerNames[i] = localPlayerPrefs.PlayerName2;
		if(i == 2) m_PlayerNames[i] = localPlayerPrefs.PlayerName3;
		if(i == 3) m_PlayerNames[i] = localPlayerPrefs.PlayerName4;
		if(i == 4) m_PlayerNames[i] = localPlayerPrefs.PlayerName5;
	}
	// With no profiles, Cancel is disabled, so the dialog can only be left by creating one.
	if(playerCount == 0) m_CancelBehavior.Clickable = false;
	else m_CancelBehavior.Clickable = true;
	
	m_IsFirstTime = false;
	
	Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	validateName();
	
	// Any pending OnFadeIn from an earlier show is cancelled, so the input activates 0.5 s after
	// the latest show. hide cancels it as well.
	if(IsInvoking("OnFadeIn")) CancelInvoke("OnFadeIn");
	// m_IsFirstTime was cleared above, so this branch always schedules OnFadeIn. showFirstTime
	// sets the flag only after show returns.
	if(!m_IsFirstTime)
	{
		Invoke("OnFadeIn", 0.5f);
	}
}

private void OnFadeIn() { m_Input.Active = true; }

public void showFirstTime()
{
	show();
	m_IsFirstTime = true;
}

/****************
 * Hide         *
 ***************/

public void hide()
{
	if(IsInvoking("OnFadeIn")) CancelInvoke("OnFadeIn");
	m_IsHidden = true;
	showComponents(false);
	Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
	
	m_Input.Active = false;
}

/****************
 * ShowComponents
 *    isTrue
 ***************/

private void showComponents(bool isTrue)
{
	// Showing fades the whole object to opaque over m_FadeInTime, while hiding sets alpha 0 at
	// once. The colliders switch immediately in both cases.
	if(isTrue)	iTween.FadeTo(gameObject, 1, m_FadeInTime);
	else iTween.FadeTo(gameObject, 0, 0);
	
	enableComponents(isTrue);
}

/****************
 * EnableComponents
 *    isTrue
 ***************/

private void enableComponents(bool isTrue)
{
	Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
	foreach(Collider2D collider in colliders) collider.enabled = isTrue;
}

/****************
 * OnEnterClicked
 * 
 ****************/

private void OnEnterClicked()
{
	// Enter follows Create's rules: it is ignored while hidden, on empty text, or when the name
	// matches an existing one (checked only if PlayerList is set). The object must also be active.
	if(!m_IsHidden && m_InputText.Length > 0)
	{
		if(m_PlayerList != null)
		{
			foreach(string name in m_PlayerNames)
			{
				if(name.ToLower() == m_InputText.ToLower()) return;
			}
		}
		
		if(gameObject.activeSelf) OnCreateButtonClicked();
	}
}	

/****************
 * OnCreateButtonClicked
 * 
 ****************/

private void OnCreateButtonClicked()
{
	// The dialog hides first, then the validated name is added and made current before the welcome
	// message updates. m_IsFirstTime then picks MainMenu or PlayerList as the next screen.
	hide();
	Singleton<SaveManager>.Instance.AddPlayer(m_InputText);
	Singleton<SaveManager>.Instance.CurrentPlayer = m_InputText;
	
	m_MainMenu.SetWelcomeMessage();
	if(!m_IsFirstTime) m_PlayerList.OnPlayerProfileCreationFinished();
	else m_MainMenu.OnPlayerProfileSelected();
}

/****************
 * OnCancelButtonClicked
 * 
 ****************/

private void OnCancelButtonClicked()
{
	hide();
	// PlayerList rebuilds its slots and shows itself again.
	m_PlayerList.OnPlayerProfileCreationFinished();
}

}
