using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class VillaFixWindow : MonoBehaviour 
{
	public float m_FadeTime;
	private TextMesh m_VillaUpgradeNameTextObj = null;
	private TextMesh m_VillaUpgradeCostTextObj = null;
	private string m_VillaCostTemplate = null;
	private Transform m_VillaUpgradeFrame = null;
	private GameObject m_VillaWindow = null;
	
	private VillaUpgradeElement m_CurrentUpgrade = null;
	private VillaUpgradeElement m_LastUpgrade = null;
	private GameObject m_acceptButton;
	private GameObject m_cancelButton;
	private int m_CurrentLevel = 0;
	private int m_CurrentUpgradePrice = 0;
	private float m_FrameXLength = 0;
	private float m_FrameYLength = 0;
	public VillaGui VillaGUI{get;set;}
	void Awake()
	{
		m_VillaCostTemplate = Singleton<LangManager>.Instance.GetText("villaUpgradeCost");
		foreach(Transform t in gameObject.transform)
		{
			
			switch(t.name)
			{
				case "villaIconBuy":
					m_acceptButton = t.gameObject;
					t.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o){OnBuyButtonClicked();};
					break;
				case "villaIconProblem":
					m_cancelButton = t.gameObject;	
					t.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o){OnCancelButtonClicked();};
					break;
				case "villaUpgradeCost":
					m_VillaUpgradeCostTextObj = t.GetComponent<TextMesh>();	
					break;
				case "villaUpgradeName":
					m_VillaUpgradeNameTextObj = t.GetComponent<TextMesh>();
					break;
				case "villaUpgradeFrame":
					m_VillaUpgradeFrame = t;
					m_FrameXLength = t.FindChild("villaFrameN").renderer.bounds.size.x;
					m_FrameYLength = t.FindChild("villaFrameE").renderer.bounds.size.y;
					break;
			}
		}
		
		foreach(Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
		{
			rend.material.color = new Color(1f,1f,1f,0f);
		}
		
		showComponents(false);
	}
	
	private void showComponents(bool isTrue)
	{
		if(isTrue)
		{
			iTween.FadeTo(gameObject,1,m_FadeTime);
		}
		else
		{
			iTween.FadeTo(gameObject,0,m_FadeTime);
		}
		
		foreach(Collider2D col in gameObject.GetComponentsInChildren<Collider2D>())
		{
			col.enabled = isTrue;
		}
	}
	
	public void showInfo(VillaUpgradeElement upgrade,int level)
	{
		if(level == 0)
		{
			m_acceptButton.SetActive(false);
			m_cancelButton.SetActive(true);
		}
		else
		{
			m_acceptButton.SetActive(true);
			m_cancelButton.SetActive(true);	
		}
		
		m_CurrentUpgrade = upgrade;
		
		m_CurrentUpgradePrice = upgrade.Data.UpgradeCost;
		
		if(upgrade.IsBought)
		{
			m_CurrentUpgradePrice = 0;	
		}
		
		m_CurrentUpgrade.fadeInUpgrade(0);
		m_CurrentLevel = level;
		Vector2 fUpgradePosition = m_CurrentUpgrade.transform.position;
		Vector2 fUpgradeExts = 	m_CurrentUpgrade.renderer.bounds.extents;
		Vector2 fWindowExts = renderer.bounds.extents;
		if(!upgrade.name.Contains("Tree"))
		{
			fUpgradePosition = m_CurrentUpgrade.Upgrades[0].transform.position;
			fUpgradeExts = 	m_CurrentUpgrade.Upgrades[0].renderer.bounds.extents;
		}
		
		if(m_CurrentUpgrade!=m_LastUpgrade)
		{
			if((fUpgradePosition.x+fUpgradeExts.x)>150)
			{
				transform.position = new Vector2(fUpgradePosition.x-fUpgradeExts.x-fWindowExts.x,fUpgradePosition.y);
			}
			else
			{
				transform.position = new Vector2(fUpgradePosition.x+fUpgradeExts.x+fWindowExts.x,fUpgradePosition.y);
			}
		}
		bool IsBuyable = m_CurrentUpgradePrice<=Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount;
		SetUpFrame(fUpgradePosition,fUpgradeExts,IsBuyable);
		if(m_CurrentUpgradePrice == 0)
		{
			HideCostText();
		}
		else
		{
			ShowCostText();	
		}
		
		
		
		m_VillaUpgradeNameTextObj.text = upgrade.FixWindowName;
		if(level>0)
		{
			upgrade.fadeInUpgrade(level);
		}
		m_LastUpgrade = m_CurrentUpgrade;
		
		checkForFixOutside(upgrade);
		showComponents(true);	
	}
	
	private void ShowCostText()
	{
		m_VillaUpgradeCostTextObj.text = m_VillaCostTemplate.Replace("[UPGRADEAMOUNT]",m_CurrentUpgradePrice.ToString());
		m_VillaUpgradeNameTextObj.transform.localPosition = new Vector3(-3,6.38f,0);
	}
	
	private void HideCostText()
	{
		m_VillaUpgradeCostTextObj.text = string.Empty;	
		m_VillaUpgradeNameTextObj.transform.localPosition = new Vector3(-3,-5.77f,0);
	}
	
	public void hide()
	{
		if(m_CurrentUpgrade!=null)
		{
			m_CurrentUpgrade.fadeOutUpgrade();
			m_CurrentUpgrade = null;
			m_LastUpgrade = null;
			m_CurrentUpgradePrice = -1;
		}
		showComponents(false);
	}
	
	private void SetUpFrame(Vector2 pos,Vector2 exts,bool canBuy)
	{
		if(exts.x<28)
		{
			exts.x = 28;	
		}
		
		if(exts.y<34)
		{
			exts.y = 34;
		}
		
		float overlap = 0;
		float overhang = 0;
		if(pos.x+exts.x>Camera.main.orthographicSize*Camera.main.aspect)
		{
			overlap = pos.x+exts.x-Camera.main.orthographicSize*Camera.main.aspect;
		}
		
		if(pos.x-exts.x<-Camera.main.orthographicSize*Camera.main.aspect)
		{
			overhang = pos.x-exts.x+Camera.main.orthographicSize*Camera.main.aspect;
		}
		
		m_VillaUpgradeFrame.position = pos;
		
		Transform frameNorth = m_VillaUpgradeFrame.FindChild("villaFrameN");
		Transform frameEast = m_VillaUpgradeFrame.FindChild("villaFrameE");
		Transform frameWest = m_VillaUpgradeFrame.FindChild("villaFrameW");
		Transform frameSouth = m_VillaUpgradeFrame.FindChild("villaFrameS");
		
		Transform frameNorthEast = m_VillaUpgradeFrame.FindChild("villaFrameNE");
		Transform frameNorthWest = m_VillaUpgradeFrame.FindChild("villaFrameNW");
		Transform frameSouthEast = m_VillaUpgradeFrame.FindChild("villaFrameSE");
		Transform frameSouthWest = m_VillaUpgradeFrame.FindChild("villaFrameSW");
		
		if(!canBuy)
		{
			frameNorth.gameObject.GetComponent<VillaFrame>().SetRed();
			frameEast.gameObject.GetComponent<VillaFrame>().SetRed();
			frameWest.gameObject.GetComponent<VillaFrame>().SetRed();
			frameSouth.gameObject.GetComponent<VillaFrame>().SetRed();
			
			frameNorthEast.gameObject.GetComponent<VillaFrame>().SetRed();
			frameNorthWest.gameObject.GetComponent<VillaFrame>().SetRed();
			frameSouthEast.gameObject.GetComponent<VillaFrame>().SetRed();
			frameSouthWest.gameObject.GetComponent<VillaFrame>().SetRed();
			m_acceptButton.SetActive(m_CurrentUpgrade.UpgradeLevel>0);
			m_cancelButton.SetActive(true);;
			
		}
		else
		{
			frameNorth.gameObject.GetComponent<VillaFrame>().SetGreen();
			frameEast.gameObject.GetComponent<VillaFrame>().SetGreen();
			frameWest.gameObject.GetComponent<VillaFrame>().SetGreen();
			frameSouth.gameObject.GetComponent<VillaFrame>().SetGreen();
			
			frameNorthEast.gameObject.GetComponent<VillaFrame>().SetGreen();
			frameNorthWest.gameObject.GetComponent<VillaFrame>().SetGreen();
			frameSouthEast.gameObject.GetComponent<VillaFrame>().SetGreen();
			frameSouthWest.gameObject.GetComponent<VillaFrame>().SetGreen();
			
			m_cancelButton.SetActive(true);;
		}
		
		frameNorth.localPosition = new Vector2((-overlap-overhang)/2f,exts.y-17);
		frameEast.localPosition = new Vector2(exts.x-14-overlap,0);
		frameWest.localPosition = new Vector2(-exts.x+14-overhang,0);
		frameSouth.localPosition = new Vector2(((-overlap-overhang)/2f),-exts.y+17);
		
		frameNorth.localScale = new Vector2((exts.x*2-56-overlap+overhang)/m_FrameXLength,1);
		frameEast.localScale = new Vector2(1,(exts.y*2-68)/m_FrameYLength);
		frameWest.localScale = new Vector2(1,(exts.y*2-68)/m_FrameYLength);
		frameSouth.localScale = new Vector2((exts.x*2-56-overlap+overhang)/m_FrameXLength,1);
		
		frameNorthEast.localPosition = new Vector2(frameEast.localPosition.x,frameNorth.localPosition.y);
		frameNorthWest.localPosition = new Vector2(frameWest.localPosition.x,frameNorth.localPosition.y);
		frameSouthEast.localPosition = new Vector2(frameEast.localPosition.x,frameSouth.localPosition.y);
		frameSouthWest.localPosition = new Vector2(frameWest.localPosition.x,frameSouth.localPosition.y);
	}
	
	public void moveOutOfTheWay(VillaUpgradeElement upgrade)
	{
		Vector2 fUpgradePosition = m_CurrentUpgrade.transform.position;
		Vector2 fUpgradeExts = m_CurrentUpgrade.renderer.bounds.extents;
		
		float overlap = 0;
		float overhang = 0;
		if((fUpgradePosition.x+fUpgradeExts.x)>150)
		{
			overlap = fUpgradePosition.x-transform.position.x;
		}
		else
		{
			overlap = -fUpgradePosition.x+transform.position.x;
		}
		
		if(overlap<250)
		{
			overhang = 250 - overlap;
			GameObject fWindowFrame = m_VillaUpgradeFrame.gameObject;
			if((fUpgradePosition.x+fUpgradeExts.x)>150)
			{
				iTween.MoveTo(gameObject,new Vector3(transform.position.x-overhang,transform.position.y,transform.position.z),0.5f);
				iTween.MoveTo(fWindowFrame,new Vector3(m_VillaUpgradeFrame.position.x,m_VillaUpgradeFrame.position.y,m_VillaUpgradeFrame.position.z),0.5f);
			}
			else
			{
				iTween.MoveTo(gameObject,new Vector3(transform.position.x+overhang,transform.position.y,transform.position.z),0.5f);
				iTween.MoveTo(fWindowFrame,new Vector3(m_VillaUpgradeFrame.position.x,m_VillaUpgradeFrame.position.y,m_VillaUpgradeFrame.position.z),0.5f);
			}
		}
	}
	
	public void checkForFixOutside(VillaUpgradeElement upgrade)
	{
		float ScreenEndX = Camera.main.orthographicSize*Camera.main.aspect;
		
		if(transform.position.x+renderer.bounds.size.x/3f>ScreenEndX||transform.position.x-renderer.bounds.size.x/3f<-ScreenEndX)
		{
			Vector3 temp = new Vector3(transform.position.x - upgrade.transform.position.x,0,0);	
			transform.position -= temp;
			m_VillaUpgradeFrame.gameObject.transform.position += temp;
		}
		
		if(transform.position.y<-275)
		{
			Vector3 temp = new Vector3(0,transform.position.y+275,0);	
			transform.position -= temp;
			m_VillaUpgradeFrame.gameObject.transform.position += temp;
		}
	}

	private void OnBuyButtonClicked()
	{
		if(m_CurrentUpgrade.UpgradeLevel > 0)
			VillaGUI.ChangeUpgrade(m_CurrentUpgrade,m_CurrentLevel);
		else
			VillaGUI.BuyUpgrade(m_CurrentUpgrade,m_CurrentLevel);
		
		hide();
	}
	
	private void OnCancelButtonClicked()
	{
		hide();
		VillaGUI.OnCancelFixWindow();
		VillaGUI.ShowBuyButtons(true);
	}
	
	public void OnBackButtonClicked()
	{
		OnCancelButtonClicked();
	}
}
