/*
 * Shows a modal message with a single OK button. Start localizes the button label, caches the
 * message TextMesh and the button's GuiBehavior, then hides everything, so setMessage can only be
 * called after Start has run. setMessage fills the text and wires the click. show and hide toggle
 * every child Renderer and PolygonCollider2D, plus this object's own collider, and play a dialog
 * sound.
 */
using UnityEngine;

public class MessageMenu : MonoBehaviour 
{
private TextMesh m_Message;
private GuiBehavior m_OkBehavior;


private void Start()
{
	LangManager lang = Singleton<LangManager>.Instance;
	
	foreach(Transform child in gameObject.transform)
	{
		switch(child.name)
		{
			case "messageOk":
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("profileMenuButtonOK");
				m_OkBehavior = child.GetComponentInChildren<GuiBehavior>();
				break;
			case  "messageText":
				m_Message = child.GetComponentInChildren<TextMesh>();
				break;
		}
	}
	
	showComponents(false);
}

public void show()
{
	showComponents(true);
	Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
}

public void hide()
{
	showComponents(false);
	Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
}

public void setMessage(string text, GuiBehavior.MouseDelegate action)
{
	m_Message.text = text;
	// Plain assignment drops any handlers left by an earlier setMessage, so a click runs hide
	// first and then only the newest caller's action.
	m_OkBehavior.OnMouseClick = (gui) => { hide(); };
	m_OkBehavior.OnMouseClick += action;
}

private void showComponents(bool isTrue)
{
	Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
	foreach(Renderer renderer in renderers) renderer.enabled = isTrue;
	
	PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
	foreach(PolygonCollider2D collider in colliders) collider.enabled = isTrue;
	if(collider2D != null) collider2D.enabled = isTrue;
}

}
