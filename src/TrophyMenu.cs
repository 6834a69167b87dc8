using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_WP8 && !UNITY_EDITOR
using P31;
#endif

public class TrophyMenu : MonoBehaviour
{
	public Sprite[] m_GenericSprite = null;
	private TrophyDesc m_TrophyDesc = null;

	private bool CEMenu = false;
	
	void Awake()
	{
		LangManager langManager = Singleton<LangManager>.Instance;
		if(Application.loadedLevelName.Contains("CE"))
		{
			this.CEMenu = true;	
		}
		foreach(Transform t in gameObject.transform)
		{
			switch(t.name)
			{
			case "trophyMapButton":
				t.GetComponentInChildren<TextMesh>().text = langManager.GetText("trophyMapButton");
				if(!CEMenu)
				{
					t.GetComponentInChildren<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {Application.LoadLevel("levelMenu");};	
				}
				else
				{
					t.GetComponentInChildren<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {Application.LoadLevel("CElevelMenu");};
				}
				break;
			case "trophyText":
				t.GetComponentInChildren<TextMesh>().text = langManager.GetText("trophyTrophies");
				break;
			case "trophyDesc":
				m_TrophyDesc = t.GetComponentInChildren<TrophyDesc>();
				break;
			}
		}
		
		m_TrophyDesc.showComponents(false);		
		
		Resources.UnloadUnusedAssets();

	}
	
	void Start()
	{
		if(!CEMenu)
		{
			m_GenericSprite = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/trophyGeneric_3x1");
		}
		else
		{
			m_GenericSprite = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/trophyCEGeneric_3x1");	
		}
		
		setTrophyButtons(gameObject.transform.FindChild("trophies"));

		if(Singleton<SocialManager>.Instance.IsSignedIn)
		{
			Singleton<SocialManager>.Instance.ShowAchievements();
		}
		
		Singleton<AudioManager>.Instance.SetMusic("mm_music",1,1);
		Singleton<AudioManager>.Instance.SetAmbient("mm_ambient",2);
		
	}
	
	void Update()
	{
	    if (Input.GetKeyUp(KeyCode.Escape))
	    {
	        Application.LoadLevel(CEMenu ? "CElevelMenu" : "levelMenu");
	    }
	}
	
	private void setTrophyButtons(Transform parent)
	{
		BalanceManager balanceManager = Singleton<BalanceManager>.Instance;
		SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
		LangManager langManager = Singleton<LangManager>.Instance;
		foreach(Transform t in parent.gameObject.transform)
		{
			BalanceManager.TrophyData trophyData = balanceManager.GetTrophyById(t.name);
			string realId = trophyData.TrophyRealID;
			TrophyAward award = t.GetComponentInChildren<TrophyAward>();
			int trophyLevel = saveData.GetTrophyLevel(realId);
			award.TrophyID = realId;
			award.TrophyRealIDName = langManager.GetText(realId+"Name"+trophyLevel);
			award.TrophyRealIDDesc = langManager.GetText(realId+"Desc"+trophyLevel);
			award.TrophyLevel = trophyLevel;
			
			if(!string.IsNullOrEmpty(trophyData.TrophyVariableName))
			{
				int trophyProgress = saveData.GetTrophyValue(trophyData.TrophyVariableName);
				int progressFinalValue = pickProgressValue(trophyProgress,trophyData);
				
				if(trophyProgress>progressFinalValue)
				{
					trophyProgress = progressFinalValue;
				}
				
				award.currentValue = trophyProgress;
				award.finalValue = progressFinalValue;
				
				
				 
				
				award.HasProgress = true;
				
				if(trophyLevel<2&&realId=="trophyRealPier")
				{
					award.HasProgress = false;
				}
				
				
				award.TrophyProgressPercent = (float)trophyProgress/(float)progressFinalValue;
				
			}
			
			
			if(trophyLevel == 0)
			{
				(t.renderer as SpriteRenderer).sprite = m_GenericSprite[0];
				t.GetComponentInChildren<FrameAssist>().Frames = m_GenericSprite;
				t.renderer.enabled = false;
				award.TrophyRealIDUnlock = string.Empty;
			}
			else
			{
				Sprite[] fSprite = Resources.LoadAll<Sprite>("game/assets/common/images/trophies/"+realId+"_3x1");
				t.GetComponentInChildren<FrameAssist>().Frames = fSprite;
				(t.renderer as SpriteRenderer).sprite = fSprite[trophyLevel-1];
				
				if(trophyLevel<3)
				{
					award.TrophyRealIDUnlock = langManager.GetText(realId+"Unlock"+trophyLevel);
				}
				else
				{
					award.TrophyRealIDUnlock = string.Empty;	
				}
				
				t.GetComponentInChildren<GuiBehavior>().FrameGlobal = trophyLevel-1;
			}
			
			
			t.GetComponentInChildren<GuiBehavior>().OnMouseEnter = delegate(GuiBehavior o) {OnTrophyButtonEnter(t);};
			t.GetComponentInChildren<GuiBehavior>().OnMouseExit = delegate(GuiBehavior o) {OnTrophyButtonExit();};
		}
	}
	
	void OnTrophyButtonEnter(Transform award)
	{
		positionTrophyDesc(award);
		m_TrophyDesc.showComponents(true);
	}
	void OnTrophyButtonExit()
	{
		m_TrophyDesc.showComponents(false);
	}
	
	
	private void positionTrophyDesc(Transform award)
	{
		TrophyAward trophyAward = award.GetComponentInChildren<TrophyAward>();
		m_TrophyDesc.setUpWindow(trophyAward);
		
		Vector3 fPosition = award.transform.position;
		
		Vector3 fAwardExtent = award.renderer.bounds.extents;
		Vector3 fDescExtent = m_TrophyDesc.renderer.bounds.extents;
		
		if(fPosition.y-fAwardExtent.y<-150f)
		{
			m_TrophyDesc.transform.position = new Vector3(fPosition.x,fAwardExtent.y+fDescExtent.y+fPosition.y,0);	
		}
		else
		{
			m_TrophyDesc.transform.position = new Vector3(fPosition.x,-fAwardExtent.y-fDescExtent.y+fPosition.y,0);	
		}
		
		Vector3 fDescPosition = m_TrophyDesc.transform.position;
		if(fDescPosition.x+fDescExtent.x>460)
		{
			fDescPosition.x = 460-fDescExtent.x;
		}
		if(fDescPosition.x-fDescExtent.x<-463)
		{
			fDescPosition.x = -463+fDescExtent.x;
		}
		m_TrophyDesc.transform.position = fDescPosition;

		bool IsUnlockTextVisible = false;
		if(trophyAward.TrophyLevel>0&&trophyAward.TrophyLevel<3)
		{
			IsUnlockTextVisible = true;	
		}
		
		
		
		m_TrophyDesc.Title = trophyAward.TrophyRealIDName;
		m_TrophyDesc.WhatFor = trophyAward.TrophyRealIDDesc;
		m_TrophyDesc.Unlock = trophyAward.TrophyRealIDUnlock;
		
		m_TrophyDesc.positionText(IsUnlockTextVisible);
		
		if(trophyAward.HasProgress)
		{
			m_TrophyDesc.setUpProgressBar(trophyAward);
		}
	}
	
	private int pickProgressValue(int currentValue,
								BalanceManager.TrophyData trophyData)
	{
		
		if(trophyData.TrophyForBronze==0)
		{
			return trophyData.TrophyForGold;
		}
		
		if(currentValue<trophyData.TrophyForBronze)
		{
			return trophyData.TrophyForBronze;
		}
		
		if(currentValue<trophyData.TrophyForSilver)
		{
			return trophyData.TrophyForSilver;
		}
		
		return trophyData.TrophyForGold;
	}
}
