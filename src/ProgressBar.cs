using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

public class ProgressBar : MonoBehaviour 
{
	#region public

	//This is used to make sure the golden bar is not "too" tiny.
	//If GoldenBarWidth is 0, the width would be the one from the element mesh with a scale of 1. 
	//With this variable you can choose the desired width for the golden bar.
	public int m_GoldenBarWidth;

	#endregion
	
	#region non-public

	//If creature
	private Vector3 m_CreatureOffset = new Vector3 (0, 30, 0);
	//If stand
	private Vector3 m_StandOffset = new Vector3 (0, 40, 0);
	
	private GameObject m_GoldenBar;
    private float m_Width;
	private bool m_LastAreProgressBarsOn = false;
	private bool m_isStand = false;
	
	/// <summary>
	/// Declared static, so one value is shared by all bars.
	/// </summary>
	private static Dictionary<string, int> gd;

	private void Awake()
	{
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
			case "GoldenBar":
				m_GoldenBar = child.gameObject;
				break;
			}
		}
		// Starts invisible; ActivateProgressBar fades it in.
		MaterialAlpha(0);

		if (m_GoldenBarWidth == 0)
		{	
			m_Width = m_GoldenBar.renderer.bounds.size.x;
		}

		else
		{
			m_Width = m_GoldenBarWidth;
		}
		// The golden bar starts at zero width at the left edge, then grows to full scale while
		// moving to the centre, so it fills left to right over the given time.
		m_GoldenBar.transform.localScale = new Vector3(0,1,1);
		m_GoldenBar.transform.position = new Vector3(-m_Width / 2, 0, 0) + transform.position;
		
		m_isStand = false;
	}
	
	public void ActivateProgressBar(Vector3 position, float time, bool isStand = false, bool isMouseOnObject = true)
	{
		if (!isStand) {
			SetPosition(position + m_CreatureOffset);
		} else {
			SetPosition(position + m_StandOffset);
		}

		SetTime(time);
		m_isStand = isStand;
		m_LastAreProgressBarsOn = Singleton<SaveManager>.Instance.AreProgressBarsOn;
		
		// Hidden at once only when the cursor is off the object and the always-show option is off.
		if (!isMouseOnObject && !m_LastAreProgressBarsOn) {
			iTween.FadeTo(gameObject, 0, 0);
		} else {
			iTween.FadeTo(gameObject, 1, 0);
		}
	}

	public void Update()
	{
		/*
		 * Workaround for repairing buildings that have a bar above them.
		 * Shows/hides the bar above the standee if the options bool changes.
		 */
		if (m_isStand && m_LastAreProgressBarsOn != Singleton<SaveManager>.Instance.AreProgressBarsOn)
		{
			m_LastAreProgressBarsOn = !m_LastAreProgressBarsOn;
			if (m_LastAreProgressBarsOn)
				iTween.FadeTo(gameObject, 1, 0.1f);
			else
				iTween.FadeTo(gameObject, 0, 0.1f);
		}
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public void SetTime(float time)
	{	
		// move and scale - removed otherwise - see function OnFinishMove
		Hashtable goldenBarMove = iTween.Hash("time", time, "position", transform.position, "easetype", iTween.EaseType.linear , "oncomplete", "OnFinishMove", "oncompletetarget", gameObject);
		Hashtable goldenBarResize = iTween.Hash("time", time, "scale", Vector3.one, "easetype", iTween.EaseType.linear );

		iTween.MoveTo(m_GoldenBar, goldenBarMove);
		iTween.ScaleTo(m_GoldenBar, goldenBarResize);
		
	}
	
	public void Show() 
	{
		// Show and Hide act only when bars are not always on, so hovering cannot hide them.
		if (!Singleton<SaveManager>.Instance.AreProgressBarsOn) {
			iTween.FadeTo(gameObject, 1, 0.1f);
		}		
	}

	public void Hide() 
	{
		if (!Singleton<SaveManager>.Instance.AreProgressBarsOn) {
			iTween.FadeTo(gameObject, 0, 0.1f);
		}		
	}

	public void MaterialAlpha(float alpha)
	{
		Color c = new Color(1, 1, 1, alpha);
		renderer.material.color = c;
        m_GoldenBar.renderer.material.color = c;
	}

	public void OnFinishMove()
	{
		iTween.Stop(m_GoldenBar);
		Destroy(gameObject);
	}

	public void OnDestroy()
	{
		// Stops the tweens in case the bar is destroyed before the move completes.
		iTween.Stop(m_GoldenBar);
	}

	#endregion
}
