using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_WP8 && !UNITY_EDITOR
using P31;
#endif

public class TrophyDesc : MonoBehaviour
{
	public float m_TitleLineLength;
	public float m_WhatForLineLength;
	public float m_UnlockLineLength;
	
	public Sprite m_ProgressBg = null;
	public Transform m_Bar = null;
	
	private TextMesh m_Title = null;
	private TextMesh m_WhatFor = null;
	private TextMesh m_Unlock = null;
	private Sprite m_NormalBg = null;
	private SpriteRenderer m_BgRenderer = null;
	
	private float m_GoldBarExtentX;
	
	private float m_ScaleY;
	
	public string Title{set{TitleLineCount = Utils.SetText(m_Title,value,m_TitleLineLength);}}
	public string WhatFor{set{WhatForLineCount = Utils.SetText(m_WhatFor,value,m_WhatForLineLength);}}
	public string Unlock{set{UnlockLineCount = Utils.SetText(m_Unlock,value,m_UnlockLineLength);}}
	public int TitleLineCount{get;set;}
	public int WhatForLineCount{get;set;}
	public int UnlockLineCount{get;set;}
	void Awake()
	{
		foreach(Transform t in gameObject.transform)
		{
			switch(t.name)
			{
			case "trophyDescTitle":
				m_Title = t.GetComponentInChildren<TextMesh>();
				break;
			case "trophyDescWhatFor":
				m_WhatFor = t.GetComponentInChildren<TextMesh>();
				break;
			case "trophyDescNextUnlock":
				m_Unlock = t.GetComponentInChildren<TextMesh>();
				break;
			}
		}
		
		if(!MobileUtils.IsTablet)
		{
			m_Title.fontSize += 2;
			m_WhatFor.fontSize += 2;
			m_Unlock.fontSize += 2;
		}
		
		m_ScaleY = transform.lossyScale.y;
		
		m_BgRenderer = gameObject.GetComponent<SpriteRenderer>();
		m_NormalBg = m_BgRenderer.sprite;
		Transform goldBar = m_Bar.transform.FindChild("trophyGold");
		m_GoldBarExtentX = goldBar.transform.renderer.bounds.extents.x;
		m_Bar.gameObject.SetActive(false);
	
	}
	

		
	
	public void setUpWindow(TrophyAward trophyAward)
	{
		m_Title.transform.localPosition = Vector3.zero;
		m_WhatFor.transform.localPosition = Vector3.zero;
		m_Unlock.transform.localPosition = Vector3.zero;
		
		Vector3 fOff;
		if(trophyAward.HasProgress)
		{
			fOff = new Vector3(0,63,0);
			m_BgRenderer.sprite = m_ProgressBg;
			m_Bar.gameObject.SetActive(true);
		}
		else
		{
			fOff = new Vector3(0,6,0);
			m_BgRenderer.sprite = m_NormalBg;
			m_Bar.gameObject.SetActive(false);
		}
		
		
		m_Title.transform.position += fOff;
		m_WhatFor.transform.position += fOff;
		m_Unlock.transform.position += fOff;
		
	}
	
	public void positionText(bool IsUnlockTextVisible)
	{
		float fFontWidthSpace = 0f;
		Vector3 fTitlePosition = new Vector3(fFontWidthSpace,m_Title.renderer.bounds.size.y,0);
		if(!IsUnlockTextVisible&&(TitleLineCount+WhatForLineCount)<4)
		{
			fTitlePosition.y += 5f*m_ScaleY;
		}
		
		m_WhatFor.transform.localPosition-=fTitlePosition;
		if(IsUnlockTextVisible)
		{
			fTitlePosition.y = fTitlePosition.y+m_WhatFor.renderer.bounds.size.y;
			m_Unlock.transform.localPosition-=fTitlePosition;
			fTitlePosition.y = fTitlePosition.y + m_Unlock.renderer.bounds.size.y;
		}
		else
		{

			fTitlePosition.y = fTitlePosition.y+m_WhatFor.renderer.bounds.size.y;
		}
		
		Vector3 fOffset = new Vector3();
		if(IsUnlockTextVisible)
		{
			fOffset = m_Title.renderer.bounds.max-m_Unlock.renderer.bounds.min;
		}
		else
		{
			fOffset = m_Title.renderer.bounds.max-m_WhatFor.renderer.bounds.min;
		}
			
		fOffset.x = fOffset.z = 0;	
			
		fOffset *= 0.5f;	
		if(!IsUnlockTextVisible)
		{
			fOffset.y-=2;
		}
		m_Title.transform.position += fOffset;
		
		m_WhatFor.transform.position += fOffset;
		if(IsUnlockTextVisible)
		m_Unlock.transform.position += fOffset;
	}
	public void setUpProgressBar(TrophyAward trophyAward)
	{
		Transform goldBar = m_Bar.FindChild("trophyGold");
		goldBar.transform.localScale = new Vector3(trophyAward.TrophyProgressPercent,1,1);
		float fOffsetX = m_GoldBarExtentX*trophyAward.TrophyProgressPercent;
		Vector3 fPosition = goldBar.transform.position;
		goldBar.transform.position = new Vector3(-m_GoldBarExtentX+fOffsetX+m_Bar.transform.position.x,fPosition.y,0);
		
		if(trophyAward.TrophyID == "trophyRealTime")
		{
			m_Bar.transform.GetComponentInChildren<TextMesh>().text = Utils.TimeToString(trophyAward.currentValue)+" / "+Utils.TimeToString(trophyAward.finalValue);
		}
		else
		{
			m_Bar.transform.GetComponentInChildren<TextMesh>().text = trophyAward.currentValue+" / "+trophyAward.finalValue;	
		}
		
				
	}
	public void showComponents(bool isTrue)
	{
		Renderer[] fChildren = transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer tRend in fChildren)
		{
			tRend.renderer.enabled = isTrue;
		}
	}
}
