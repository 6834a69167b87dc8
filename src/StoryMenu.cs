/*
 * Shows the story panel that announces an unlocked discovery. Start caches its text meshes and
 * photo renderer and hides everything. show fills them from a space-separated trigger string, and
 * the continue button hides the panel and notifies IngameMenu.
 */
using UnityEngine;

using System.Collections.Generic;

public class StoryMenu : MonoBehaviour {
	public List<Sprite> m_Heads;

	private LangManager lang;
	private TextMesh m_DiscoveryText;
	private TextMesh m_MysteryText;
	private SpriteRenderer m_Photo;

	void Start () {
		lang = Singleton<LangManager>.Instance;

		foreach(Transform component in gameObject.transform){
			switch(component.name){
				case "storyButton":
					component.GetComponentInChildren<TextMesh>().text = lang.GetText("storyButtonContinue");
					// += keeps any other click handlers already on the button.
					component.GetComponent<GuiBehavior>().OnMouseClick += (o)=>{OnContinueButtonClicked();};
				break;
				case "storyDiscoveryText":
					m_DiscoveryText = component.GetComponentInChildren<TextMesh>();
				break;
				case "storyMysteryText":
					m_MysteryText = component.GetComponentInChildren<TextMesh>();
				break;
				case "storyPhoto":
					m_Photo = component.GetComponent<SpriteRenderer>();
				break;
			}
		}
		setComponents(false);
	}
	
	void Update () {
	
	}

	public void show(string triggerStory){
		setComponents(true);

		// The trigger is split on single spaces into who, thing and an optional text key, and it
		// needs at least two parts. A third part replaces the default key only when there are
		// exactly three parts. Example: "Jill letter" shows the default unlocked text and the
		// localized text for "letter".
		string[] splitters = triggerStory.Split(' ');
		string who = splitters[0];
		string thing = splitters[1];
		//default string
		string storyMysteryUnlocked = "storyMysteryUnlocked";
		//if has 3rd elemnt, use it instead
		if(splitters.Length == 3){
			storyMysteryUnlocked = splitters[2];
		}

		// Any name other than "Jill" gets m_Heads[1].
		if(who == "Jill"){
			m_Photo.sprite = m_Heads[0];
		}
		else{
			m_Photo.sprite = m_Heads[1];
		}
		m_DiscoveryText.text = lang.GetText(storyMysteryUnlocked);
		Utils.SetText(m_MysteryText, lang.GetText(thing), 500f);
	}

	public void hide(){
		setComponents(false);
	}

	/// <summary>
	/// Only renderers and PolygonCollider2D components are toggled, so other collider types on
	/// children stay as they are.
	/// </summary>
	private void setComponents(bool activate){
		Renderer[] rends = gameObject.transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in rends){
			rend.enabled = activate;
		}
		PolygonCollider2D[] cols = gameObject.transform.GetComponentsInChildren<PolygonCollider2D>();
		foreach(PolygonCollider2D col in cols){
			col.enabled = activate;
		}
	}

	private void OnContinueButtonClicked(){
		hide();
		IngameMenu.Instance.OnHiddenStoryMenu();
	}
}
