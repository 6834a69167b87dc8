/*
 * Drives a horizontal slider whose knob child is placed from a 0–1 value. Ordinary sliders take
 * their start value from LocalPlayerPrefs and report every change through OnSliderChange as the
 * value moves. A slider with m_ResolutionSlider set instead derives its start value from
 * Screen.width and SettingsMenu.ResolutionList, snaps drags to a few positions and reports only on
 * mouse release.
 */
using UnityEngine;

public class SettingsSlider : MonoBehaviour {
	public delegate void SliderDelegate(float val);

	public float m_SliderSizeX;
	public float m_SliderCenterX;

	public bool m_ResolutionSlider;

	public SliderDelegate OnSliderChange = null;

	private string m_SettingName;

	public string SettingName{
		get{
			return m_SettingName;
		}
		set{
			m_SettingName = value;
			//update slider setting position
			if(!m_ResolutionSlider)
				m_SliderValue = (float)Utils.GetPropValue(Singleton<SaveManager>.Instance.LocalPlayerPrefs, m_SettingName);
			else{
				// Example: Screen.width 1280 with three entries gives 0.5. Widths up to 1024 give
				// 0, or 0.5 when fewer than two entries exist. Widths above 1920 leave the value
				// unchanged and switch to fullscreen.
				if(Screen.width <= SettingsMenu.LowWidth){
					if(SettingsMenu.ResolutionList.Count < 2){
						m_SliderValue = 0.5f;
					}
					else{
						m_SliderValue = 0f;
					}
				}
				else if(Screen.width <= SettingsMenu.LowWidescreen){
					if(SettingsMenu.ResolutionList.Count == 3){
						m_SliderValue = 0.5f;
					}
					else if(SettingsMenu.ResolutionList.Count == 2){
						m_SliderValue = 1f;
					}
				}
				else if(Screen.width <= SettingsMenu.HighWidth){
					m_SliderValue = 1f;
				}
				else{
					Screen.fullScreen = true;
				}
			}
			UpdateButtonPosition();
		}
	}

	private float m_InvertLossyScaleX;
	private float m_SliderValue;

	public float SliderValue{
		get{return m_SliderValue;}
		set{m_SliderValue = value;UpdateButtonPosition();}
	}

	private Transform m_ButtonTransform;

	void Awake () {
		m_ButtonTransform = this.transform.FindChild("profileMenuSettingsSliderBtn");
		// Inverse of the world scale on x, used by OnMouseDrag to turn a world offset into the
		// slider's local units.
		m_InvertLossyScaleX = 1f/ this.transform.lossyScale.x;	
	}

	void Start(){
		if(m_ResolutionSlider && SettingsMenu.ResolutionList.Count < 2){
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			FrameAssist frameAssist = m_ButtonTransform.GetComponent<FrameAssist>();
			Vector3 pos = m_ButtonTransform.localPosition;
			// With fewer than two entries, the slider moves to the Ignore Raycast layer and its
			// knob is parked at the centre, because the x expression reduces to m_SliderCenterX.
			m_ButtonTransform.localPosition = new Vector3(m_SliderSizeX * 0.5f + m_SliderCenterX - m_SliderSizeX * 0.5f, pos.y, 0);
			frameAssist.Frame = 3;
		}
	}

	public void OnMouseDrag(){
		float posX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		posX -= transform.position.x;
		posX *= m_InvertLossyScaleX;
		posX -= m_SliderCenterX;
		
		// Maps local x to 0 at the left end and 1 at the right end. With size 4 and centre 0, posX
		// -1 gives (-1 + 2) / 4 = 0.25. Values beyond the ends are clamped later in
		// UpdateButtonPosition.
		float val = (posX + m_SliderSizeX*0.5f)/m_SliderSizeX;

		if(val != m_SliderValue && !Singleton<AudioManager>.Instance.IsPlayingFX("gui_slider_move")){
			Singleton<AudioManager>.Instance.PlayFX("gui_slider_move", transform, 1f);
		}
		if(m_ResolutionSlider){
			// With three entries, values snap to 0, 0.5 and 1, with cut-offs at 0.25 and 0.75.
			// With two entries, values snap to 0 and 1, split at 0.5.
			if(val >= 0.75f || (SettingsMenu.ResolutionList.Count == 2 && val >= 0.5f))
				val = 1f;
			else if(val >= 0.25f && SettingsMenu.ResolutionList.Count == 3)
				val = 0.5f;
			else
				val = 0;
		}
		

		m_SliderValue = val;
		UpdateButtonPosition();
	}

	public void OnMouseUp(){
		// Resolution sliders report once on release, so the screen is resized at most once per
		// drag.
		if(m_ResolutionSlider && OnSliderChange != null){
			OnSliderChange(m_SliderValue);
		}
	}

	private void UpdateButtonPosition(){
		m_SliderValue = Mathf.Max(0f,Mathf.Min(1f,m_SliderValue));
		Vector3 pos = m_ButtonTransform.localPosition;
		// A value of 0 puts the knob at the centre minus half the size, and 1 puts it at the
		// centre plus half.
		m_ButtonTransform.localPosition = new Vector3(m_SliderValue * m_SliderSizeX + m_SliderCenterX - m_SliderSizeX * 0.5f, pos.y, 0);

		if(OnSliderChange != null && !m_ResolutionSlider){
			OnSliderChange(m_SliderValue);
		}
	}
}
