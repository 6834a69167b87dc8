/*
 * Shows a tick for one boolean setting and flips it on click. SettingName loads the saved bool
 * from LocalPlayerPrefs, or true when no such property exists, and finds the tick renderer.
 * UpdateTick shows or hides the tick and reports the new state through OnSettingChange.
 */
using UnityEngine;

public class SettingsSwitchButton : MonoBehaviour {


	public delegate void SettingSwitchDelegate(bool isTrue);

	private string m_SettingName;

	private bool m_IsTicked;

	private SpriteRenderer m_TickRenderer;

	public string SettingName{
		get{
			return m_SettingName;
		}
		set{
			m_SettingName = value;

			if(Utils.HasProperty(Singleton<SaveManager>.Instance.LocalPlayerPrefs, m_SettingName)){
				//update tick position
				m_IsTicked = (bool)Utils.GetPropValue(Singleton<SaveManager>.Instance.LocalPlayerPrefs, m_SettingName);
			}
			else{
				m_IsTicked = true;
			}

			// The renderer is found here and not in Awake, so SettingName must be set before
			// UpdateTick is first called.
			if(m_TickRenderer == null)
				m_TickRenderer = transform.FindChild("profileMenuSwitchTick").GetComponentInChildren<SpriteRenderer>();
			m_TickRenderer.enabled = m_IsTicked;
		}
	}

	public SettingSwitchDelegate OnSettingChange = null;

	void Awake(){
		gameObject.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o)=>{OnSwitchButtonClicked();};
	}

	/// <summary>
	/// OnSettingChange is called only once attached, so earlier calls change just the tick.
	/// </summary>
	public void UpdateTick(bool isTrue){
		m_IsTicked = isTrue;
		m_TickRenderer.enabled = isTrue;

		if(OnSettingChange!=null){
			OnSettingChange(isTrue);
		}
	}

	private void OnSwitchButtonClicked(){
		UpdateTick(!m_IsTicked);
	}
}
