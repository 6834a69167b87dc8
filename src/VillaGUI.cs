/*
 * Runs the villa screen. Awake binds child buttons and windows by name, and Start builds buy
 * buttons for the upgrades in VillaUpgradeElement.AllUpgrades that can still be bought or changed.
 * A buy-button click previews the upgrade at a level through OnHandleMouseEnter, or opens the
 * choice menu. BuyUpgrade and ChangeUpgrade then record the level in the save profile as the
 * lowercased upgrade name followed by the level, charge villa money if buying, and rebuild the
 * buttons. Upgrades named in another upgrade's UpgradeControlling follow that upgrade's level. A
 * static list of water sources shares one fountain sound, and coroutines fade a curtain and splash
 * for the wedding.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;


public class VillaGui : MonoBehaviour
{
	/// <summary>
	/// Durations in seconds, passed both to FadeTo and to WaitForSeconds so each wait lasts exactly
	/// as long as its fade.
	/// </summary>
	private const float VILLA_FADE_TIME = 1.9f;
	private const float VILLA_OUTRO_FADE_TIME = 1.0f;
	private const float VILLA_SPLASH_TIME = 7.0f;

	/// <summary>
	/// Instantiated once per button in AddBuyButton and cast with as GameObject, so it must be a
	/// GameObject prefab carrying a VillaUpgradeBuyButton.
	/// </summary>
	public UnityEngine.Object m_VillaUpgradeBuyButtonPrefab = null;
	public UnityEngine.Object m_VillaUpgradeChoiceMenuPefab = null;
	public UnityEngine.Object m_TutorialPrefab = null;
    public UnityEngine.Object m_ConfirmMenuPrefab = null;

	private VillaSummary m_VillaSummary;
    private VillaFixWindow m_VillaFixWindow;
    private Tutorial m_Tutorial;
    private ChoiceMenu m_ChoiceMenu;
    private ConfirmMenu m_ConfirmMenu;

    private Transform m_BackButton;
    private Transform m_StoreButton;
	private Transform m_MapButton;
	private Transform m_TrophyPanel;
	private Transform m_Curtain;
	private Transform m_WeddingStuff;
	private Transform m_Workers;



	private bool m_TutorialIsOn = false;
	/// <summary>
	/// Set when a preview has faded in levels of other upgrades; OnCancelFixWindow then calls
	/// SetExtension(true) to put those visuals back to their saved levels and clears it.
	/// </summary>
	private bool m_externVillaHack = false;
    /// <summary>
    /// False while a buy button has opened the choice menu; buy-button clicks are ignored until
    /// Update sees a mouse release that lands on no buy button.
    /// </summary>
    private bool m_choiceMenuClosed = true;

	/// <summary>
	/// Buttons created by AddBuyButton. Update, ShowBuyButtons and SetBuyButtonsActive walk this
	/// list, and RefreshBuyButton removes entries whose controlled upgrade has been bought.
	/// </summary>
	private List<VillaUpgradeBuyButton> m_BuyButtons;

	/// <summary>
	/// The upgrade last clicked or previewed; the choice-menu click handler acts on it, and it is
	/// reset to null after a buy or change.
	/// </summary>
	private VillaUpgradeElement m_ActiveUpgrade = null;
	private int m_HouseBaseLevel = 0;
	private int m_HouseRoofLevel = 0;

	private WeddingReadinessBar m_ReadinessBar;
	private DialogueMenu m_DialogueMenu;
	/// <summary>
	/// Static so it can be set before this scene loads; CheckDialogue reads it once in Start and
	/// resets it, so each setting plays at most one dialogue.
	/// </summary>
	public static bool m_StartDialog = false;
	/// <summary>
	/// Static, so it outlives scene loads. Holds the names of water features that are currently
	/// active; the shared fountain sound starts when the first name is added and stops when the
	/// last is removed.
	/// </summary>
	private static List<string> m_WaterSources = new List<string>();

	private Transform m_OutroSplash;

	/// <summary>
	/// True while the choice menu has a target upgrade.
	/// </summary>
	public bool IsChoiceVisible  {
		get {
			return m_ChoiceMenu.Target != null;
		}
	}

	/// <summary>
	/// Every lookup here depends on exact child and scene object names; a missing child leaves its
	/// field null, and the later calls that use it throw.
	/// </summary>
	void Awake()
	{
		LangManager lang = LangManager.Instance;
		// Resets the time scale to normal on entering the villa, so waits and fades here run at
		// normal speed.
		Time.timeScale = 1.0f;
		m_BuyButtons = new List<VillaUpgradeBuyButton>();

		foreach (Transform child in gameObject.transform)
		{
			switch(child.name)
			{
			case "villaSummaryWindow":
				m_VillaSummary = child.GetComponent<VillaSummary>();
				break;
			case "villaFixWindow":
				m_VillaFixWindow=child.GetComponent<VillaFixWindow>();
				m_VillaFixWindow.VillaGUI = this;
				break;
			case "villaMapButton":
				m_MapButton = child;
				child.GetComponent<GuiBehavior>().OnMouseClick = o => OnMapButtonClicked();
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("villaMapButton");
				break;
			case "villaStoreButton":
				m_StoreButton = child;
				child.GetComponent<GuiBehavior>().OnMouseClick = o => OnStoreButtonClicked();
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("villaStoreButton");
				break;
			case "villaBackButton":
				m_BackButton = child;
				child.GetComponent<GuiBehavior>().OnMouseClick = o => OnBackButtonClicked();
				child.GetComponentInChildren<TextMesh>().text = lang.GetText("villaBackButton");
				break;
			case "villaCurtain":
				m_Curtain = child;
                // Doubles the curtain's width and keeps its height and depth.
                m_Curtain.transform.localScale = new Vector3(m_Curtain.transform.localScale.x * 2, m_Curtain.transform.localScale.y, m_Curtain.transform.localScale.z);
				break;
			case "villaOutroSplash":
				m_OutroSplash = child;
				break;
			}
		}

		if (m_TutorialPrefab != null) {
			m_Tutorial = (Instantiate (m_TutorialPrefab) as GameObject).GetComponent<Tutorial> ();
		}

        if (m_ConfirmMenuPrefab != null)
        {
            m_ConfirmMenu = (Instantiate(m_ConfirmMenuPrefab) as GameObject).GetComponentInChildren<ConfirmMenu>();
        }

		if (m_VillaUpgradeChoiceMenuPefab != null) {
			// The choice menu is created once and reused for every upgrade that has choices.
			m_ChoiceMenu = (Instantiate(m_VillaUpgradeChoiceMenuPefab) as GameObject).GetComponent<ChoiceMenu>();
			m_ChoiceMenu.VillaBlockChoiceMenu = true;
			// On hide, the fix window closes, buy buttons return, and SetExtension(true) writes
			// the controlling upgrades' levels back onto the upgrades they control, undoing any
			// preview.
			m_ChoiceMenu.OnHide+= (choice) => 
			      {
				m_VillaFixWindow.hide();
				ShowBuyButtons(true);
				SetExtension(true);
			};

			// A click on a choice only previews that level for m_ActiveUpgrade; the choice
			// argument itself is ignored.
			m_ChoiceMenu.OnMouseClick+= (choice, level) => OnHandleChoiceClick(m_ActiveUpgrade,level,true);
		}
        
        // Needs m_StoreButton and m_BackButton already bound by the loop above. m_BuyButtons is
        // still empty at this point, so only the two mode buttons change.
        ToggleStoreMode(false);

		// Workers show and wedding props hide until Start decides, through SetWedding(true), which
		// set to keep.
		m_Workers = GameObject.Find ("villaWorkers").transform;
		m_Workers.gameObject.SetActive (true);


		m_WeddingStuff = GameObject.Find ("villaWeddingStuff").transform;
		m_WeddingStuff.gameObject.SetActive (false);


		m_ReadinessBar = GetComponentInChildren<WeddingReadinessBar> ();

		m_DialogueMenu = GameObject.Find ("dialogueMenu").GetComponent<DialogueMenu> ();

		m_TrophyPanel = GameObject.Find ("ingameTrophy").transform;

		AudioManager.Instance.SetMusic ("mm_music", 1.0f, 1.0f);
	}

    private void Start()
    {
		// The curtain and splash renderers are switched on but set to alpha 0 at once (FadeTo with
		// time 0), so later fades only need to change alpha.
		m_Curtain.renderer.enabled =true;
		FadeTo(m_Curtain.gameObject,0.0f, 0.0f);

		m_OutroSplash.renderer.enabled =true;
		FadeTo(m_OutroSplash.gameObject,0.0f, 0.0f);

		// Fills ControlledBy on each upgrade before buttons are built, because the buy-button
		// click handler reads ControlledBy to choose the preview level.
		SetUpUpgrades ();
		SetBuyButtons();
        ShowStoreButtons();

        SaveData data = SaveManager.Instance.ProfileData;
        // On a first visit with enough money, the tutorial starts and is marked seen right away.
        // Without enough money, the store button is hidden and a tip is shown, but the flag stays
        // unset, so the tip shows again next visit.
        if (!data.VillaTutorialSeen)
        {
            if (VillaMenu.HasEnoughMoneyForUpgrades())
            {
				if(SaveManager.Instance.AreTutorialsOn)
				{
	                m_Tutorial.VillaMenuTutorialStarted();
                	m_TutorialIsOn = true;
               		data.VillaTutorialSeen = true;
                	SaveManager.Instance.SaveProfile();
				}
            }
            else
            {
                GameObject.Find("villaStoreButton").SetActive(false);
				if(SaveManager.Instance.AreTutorialsOn)
				{
					m_Tutorial.ShowInfo("tut_villa_3", new Vector2(0, 0), null, true, true, null, "SW", null, false);
				}
            }
        }


		// Brings every controlled upgrade in line with the upgrade that controls it and saves
		// those levels before the scene is shown.
		SetExtension(true);

		SetWaterAnimations ();

		AudioManager.Instance.SetMusic ("mm_music", 1.0f, 1.0f);
		AudioManager.Instance.SetAmbient ("mm_ambient", 2.0f);

		// The start path of SetWedding swaps workers for wedding props instantly, with no fade.
		if (m_ReadinessBar.isWedding) {
			StartCoroutine ( SetWedding (true));
		}
		CheckDialogue ();
	}


	void Update()
	{
		SortedRaycastManager srm = SortedRaycastManager.Instance;
		// Escape behaves like the map button and leaves the scene.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnMapButtonClicked();
		}

		if (Input.GetMouseButtonUp(0))
		{
			// If the release lands on a buy button, the method returns and m_choiceMenuClosed
			// stays as it is. Any release elsewhere re-enables buy-button clicks.
			foreach(VillaUpgradeBuyButton buyButton in m_BuyButtons)
			{
                if (srm.InteractWith(buyButton.gameObject))
                {
                    return;
                }
			}

            m_choiceMenuClosed = true;

		}

	}

	private void CheckDialogue()
	{
		// The flag is consumed before branching, so the dialogue cannot repeat on a later call.
		// Both branches hide the GUI; only the wedding branch switches the music.
		if (m_StartDialog)
		{
			m_StartDialog = false;
			if (m_ReadinessBar.isWedding) {
				AudioManager.Instance.ClearMusic (0.5f);
				AudioManager.Instance.SetMusic ("cut_music_normal", 1.0f, 1.0f);
				showGui(false);
				m_DialogueMenu.PlayDialogue ("weddingBegins");
			} else {
				showGui(false);

				m_DialogueMenu.PlayDialogue ("weddingNotReady");
			}
		} 
	}

	private IEnumerator SetWedding( bool onStart = true)
	{
		// Scripted path: the curtain fades to opaque over 1.9 s, the GUI hides, and after 0.2 s
		// the workers swap for wedding props. The curtain then fades back over 1.9 s while the
		// dialogue starts.
		if (!onStart) {
			FadeTo (m_Curtain.gameObject,1.0f, VILLA_FADE_TIME);
			yield return new WaitForSeconds (VILLA_FADE_TIME);
			showGui(false);
			yield return new WaitForSeconds (0.2f);
			m_WeddingStuff.gameObject.SetActive (true);
			m_Workers.gameObject.SetActive (false);
			FadeTo (m_Curtain.gameObject, 0.0f, VILLA_FADE_TIME);

			m_DialogueMenu.PlayDialogue("weddingBegins");

		} else {
			// The start path shows the wedding only when trophyRealE10 is at level exactly 3; with
			// no profile loaded, the wedding stays hidden.
			bool activateWedding = true;
			if(SaveManager.Instance.ProfileData!=null)
			{
				activateWedding = (SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealE10")==3);
			}
			else
			{
				activateWedding = false;
			}

			m_WeddingStuff.gameObject.SetActive (activateWedding);
			m_Workers.gameObject.SetActive (!activateWedding);
		}
	}

	/// <summary>
	/// Switches renderers only, not GameObjects, so the colliders stay enabled while the GUI is
	/// hidden.
	/// </summary>
	public void showGui(bool show)
	{
		m_MapButton.renderer.enabled = show;
		foreach(Renderer renderer in m_MapButton.GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = show;
		}
		m_BackButton.renderer.enabled = show;
		foreach(Renderer renderer in m_BackButton.GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = show;
		}

		// Leaves store mode whatever the value of show. That call turns the store button's
		// renderers back on, so they are set again below; this keeps a hide from being undone.
		OnBackButtonClicked ();

		m_VillaSummary.show (show);
		m_StoreButton.renderer.enabled = show;
		foreach(Renderer renderer in m_StoreButton.GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = show;
		}

		m_VillaFixWindow.renderer.enabled = show;

		m_TrophyPanel.renderer.enabled = show;

		foreach(Renderer renderer in m_TrophyPanel.GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = show;
		}


	}

	/// <summary>
	/// Curtain fades in over 1 s, then the splash 0.1 s later. The scene holds for 7 s, counted
	/// from the start of the splash fade. The props swap and the married trophy unlocks at level 3
	/// while the scene is covered; then the splash and curtain fade out and the GUI returns.
	/// </summary>
	public IEnumerator ShowOutroSpash()
	{
		FadeTo (m_Curtain.gameObject,1.0f, VILLA_OUTRO_FADE_TIME);
		AudioManager.Instance.PlayFX ("g_level_complete",1);
		yield return new WaitForSeconds (0.1f);
		FadeTo(m_OutroSplash.gameObject, 1.0f, VILLA_OUTRO_FADE_TIME);
		yield return new WaitForSeconds (VILLA_SPLASH_TIME);

		m_WeddingStuff.gameObject.SetActive (true);
		m_Workers.gameObject.SetActive (false);

		SaveManager.Instance.ProfileData.UnlockTrophy ("trophyRealMarried", 3);
		SocialManager.Instance.UnlockAchievement ("trophyRealMarried", 3);


		FadeTo (m_OutroSplash.gameObject, 0.0f, VILLA_OUTRO_FADE_TIME);

		yield return new WaitForSeconds (0.1f);
		FadeTo (m_Curtain.gameObject, 0.0f, VILLA_OUTRO_FADE_TIME);
		showGui (true	);
	}

    #region fader

    /// <summary>
    /// With a positive time, a linear iTween fade runs on the object. With zero or negative time,
    /// any running color tween is stopped first, so it cannot overwrite the alpha that is written
    /// straight into the renderer's material color.
    /// </summary>
    private void FadeTo(GameObject gameObject, float alpha, float time)
    {
		if (time > 0.0f) {
			iTween.FadeTo (gameObject, iTween.Hash ("alpha", alpha, "time", time, "easetype", iTween.EaseType.linear));
		} else {
			iTween.Stop(gameObject, "color");
			Color color = gameObject.renderer.material.color;
			color.a = alpha;
			gameObject.renderer.material.color = color;
		}
    }
    #endregion
	
	/// <summary>
	/// Each upgrade stamps its own name into ControlledBy on every upgrade named in its
	/// UpgradeControlling. Names that match no upgrade are skipped. If two upgrades list the same
	/// one, the later one in AllUpgrades wins.
	/// </summary>
	private void SetUpUpgrades()
	{
		for (int i = 0; i < VillaUpgradeElement.AllUpgrades.Length; ++i) 
		{
			VillaUpgradeElement upgrade = VillaUpgradeElement.AllUpgrades[i];

			foreach(string upgradeName in upgrade.Data.UpgradeControlling)
			{


				var control = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);

				if (control != null)
				{
					control.ControlledBy = upgrade.name;
				}
			}


        }

	}

    private void SetBuyButtons()
    {
        // Every upgrade's visual is faded to its saved level first. Controlled upgrades with zero
        // cost get no button. Otherwise an existing child button is refreshed, or AddBuyButton
        // tries to create one.
        for (int i = 0; i < VillaUpgradeElement.AllUpgrades.Length; ++i)
        {
            VillaUpgradeElement villaUpgrade = VillaUpgradeElement.AllUpgrades[i];

            villaUpgrade.fadeInUpgrade(villaUpgrade.UpgradeLevel);
            if (villaUpgrade.IsControlled && villaUpgrade.Data.UpgradeCost == 0)
            {
                continue;
            }

            VillaUpgradeBuyButton grandChildBuyButton = villaUpgrade.GetComponentInChildren<VillaUpgradeBuyButton>();

            if (grandChildBuyButton != null)
            {
                RefreshBuyButton(grandChildBuyButton);
            }
            else
            {
                AddBuyButton(villaUpgrade);
            }
        }
    }

    private void OnCloseChoiceMenu()
    {
        m_choiceMenuClosed = true;
    }

	private void AddBuyButton(VillaUpgradeElement villaUpgrade)
	{
        LangManager lang = LangManager.Instance;
		BalanceManager.VillaData upgradeData = BalanceManager.Instance.GetVillaData(villaUpgrade.gameObject);
		// Reads the first child upgrade's data, so the upgrade needs at least one entry in
		// Upgrades.
		BalanceManager.VillaData upgradeChildData = BalanceManager.Instance.GetVillaData(villaUpgrade.Upgrades[0].gameObject);
		SaveData data = SaveManager.Instance.ProfileData;

		if (upgradeData == null)
		{
			return;
		}

		// A zero cost takes the first child's cost, written onto the VillaData object returned by
		// GetVillaData.
		if (upgradeData.UpgradeCost == 0)
		{
			upgradeData.UpgradeCost = upgradeChildData.UpgradeCost;
		}

		// Only unbought or changeable upgrades get a button. A controlled one that already has a
		// level above 0 gets none.
		if(!villaUpgrade.IsBought  || villaUpgrade.IsChangeable)
		{
			if (villaUpgrade.IsControlled )
            {
				if(villaUpgrade.UpgradeLevel > 0)
				{
            		return;
				}
            }
			// The requirement comes from this upgrade's data, or from its first child's when its
			// own is empty. If that requirement names an unbought upgrade, no button is created.
			VillaUpgradeElement requierment = null;
			if(!string.IsNullOrEmpty(upgradeData.UpgradeRequirement))
			{
				requierment = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name==upgradeData.UpgradeRequirement);
			}
			else
			{
				requierment = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name==upgradeChildData.UpgradeRequirement);
			}

			if(requierment!=null)
			{
				if(!requierment.IsBought)
				{
					return;
				}
			}

			// A second gate: this upgrade's own requirement, when set, must also be reported by
			// the profile's HasUpgrade under its lowercased name.
			if (string.IsNullOrEmpty(upgradeData.UpgradeRequirement) || data.HasUpgrade(upgradeData.UpgradeRequirement.ToLower()))
			{
				string upgradetext=lang.GetText(villaUpgrade.gameObject.name);

				villaUpgrade.FixWindowName = upgradetext;


				VillaUpgradeBuyButton newBuyButton = (Instantiate(m_VillaUpgradeBuyButtonPrefab) as GameObject).GetComponent<VillaUpgradeBuyButton>();
				newBuyButton.Upgrade = villaUpgrade;
				newBuyButton.OnMouseClick = o =>
				{
					// Clicks are dropped while a confirm dialog is up or the choice menu is open,
					// so only one upgrade is handled at a time.
					if (m_ConfirmMenu.Visible)
					{
						return;
					}
					if(!m_choiceMenuClosed)
					{
			      		return;
					}


					m_ActiveUpgrade = villaUpgrade;
					// Garage and extension preview at the house base level, and their roofs fade
					// to the house roof level. For example, with house base 2 and roof 1, the
					// garage shows level 2 with roof 1.
					if (villaUpgrade.name == "villaUpGarage")
					{
		
						int level = GetUpgradeLevel("villaUpHouseBase");
						int roofLevel = GetUpgradeLevel("villaUpHouseBaseRoof");

						VillaUpgradeElement garageRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name=="villaUpGarageRoof");
	

						OnHandleMouseEnter(villaUpgrade, level, false);
						garageRoof.fadeInUpgrade( roofLevel);
					}
					else if (villaUpgrade.name == "villaUpHouseExtension")
					{
			
						int level = GetUpgradeLevel("villaUpHouseBase");
						int roofLevel = GetUpgradeLevel("villaUpHouseBaseRoof");
					
						VillaUpgradeElement extensionRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name=="villaUpExtensionRoof");
			
						OnHandleMouseEnter(villaUpgrade, level, false);
						extensionRoof.fadeInUpgrade(roofLevel);
					}
					else if (villaUpgrade.IsControlled)
					{
						int level = GetUpgradeLevel(villaUpgrade.ControlledBy);
						OnHandleMouseEnter(villaUpgrade, level, false);
					}
                    else if(villaUpgrade.HasChoice)              
					{
						// Upgrades with choices open the choice menu at their current level with
						// one choice per child upgrade. The fix window shows level 0 and moves
						// aside, and further buy-button clicks are blocked.
						m_ChoiceMenu.ShowWithPositionCheck(villaUpgrade, true ,villaUpgrade.Upgrades.Length,villaUpgrade.UpgradeLevel, villaUpgrade.name, villaUpgrade.Data.UpgradeCostumChoiceRadius);
						
						m_VillaFixWindow.showInfo(villaUpgrade,0);

                        m_choiceMenuClosed = false;
						m_VillaFixWindow.moveOutOfTheWay(villaUpgrade);
					}
					else
					{
						// An upgrade with no choice is previewed at level 1.
						OnHandleMouseEnter(villaUpgrade,1,false);
					}

					// All buy buttons hide while the preview or the choice menu is up; the choice
					// menu's OnHide handler brings them back.
					ShowBuyButtons(false);
				};

                newBuyButton.OnMouseEnter = o =>
                {
                };

                newBuyButton.OnMouseExit = o =>
                {
                };

				m_BuyButtons.Add(newBuyButton);

			}
		}
	}

    /// <summary>
    /// For each controlling upgrade, every controlled upgrade above level 0 takes the controller's
    /// level, and one at 0 stays at 0. For example, a controller at 2 lifts a controlled upgrade
    /// from 1 to 2. With save false only the visuals change; with true the levels are stored too.
    /// </summary>
    private void SetExtension(bool save = false)
    {

        for (int i = 0; i < VillaUpgradeElement.AllUpgrades.Length; ++i)
        {
            VillaUpgradeElement villaUpgrade = VillaUpgradeElement.AllUpgrades[i];
			int level = villaUpgrade.UpgradeLevel;


			foreach (string upgradeName in villaUpgrade.Data.UpgradeControlling)
            {
                
                
                
                var control = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
				
				if (control != null)
                {
					if(control.UpgradeLevel>0)
					{
						if (save)
						{
							control.UpgradeLevel=level;
						}
						control.fadeInUpgrade (level);
					}
					else
					{
						if (save)
						{
							control.UpgradeLevel=0;
						}
						control.fadeInUpgrade (0);
					}

                }

            }

			
			
        }
    }

	/// <summary>
	/// Preview version of SetWaterAnimations for a single upgrade. The pond's waterfall runs at
	/// level 1, each rockery's fountain at level 2, and the chimney's smoke at any level above 0.
	/// The smoke has no sound.
	/// </summary>
	private void UpdateWaterAnimations(int level,VillaUpgradeElement upgradeElement)
	{
		switch(upgradeElement.name)
		{
		case "villaUpPond":
			GameObject.Find ("villaWaterfall").renderer.enabled = (level == 1);
			if (level == 1) 
			{
				PlayWaterSFX("villaWaterfall");
			}
			else
			{
				StopWaterSFx("villaWaterfall");
			}
            break;
		case "villaUpRockeryA":
			GameObject.Find("villaFountainWaterA").renderer.enabled = (level == 2);
            if (level == 2)
            {
                PlayWaterSFX("villaFountainWaterA");
            }
            else
            {
                StopWaterSFx("villaFountainWaterA");
            }
            break;
		case "villaUpRockeryB":
            GameObject.Find("villaFountainWaterB").renderer.enabled = (level == 2);
            if (level == 2)
            {
                PlayWaterSFX("villaFountainWaterB");
            }
            else
            {
                StopWaterSFx("villaFountainWaterB");
            }
            break;
		case "villaUpChimney":
			GameObject.Find ("villaFumarole").renderer.enabled = (level > 0);
			break;

		}

	}
	/// <summary>
	/// Applies the same level rules as UpdateWaterAnimations, but from the saved levels of all four
	/// upgrades. Used to restore the scene after a preview or a change.
	/// </summary>
	private void SetWaterAnimations()
	{
		if (GetUpgradeLevel ("villaUpChimney") > 0)
		{
			GameObject.Find ("villaFumarole").renderer.enabled = true;
		}
		else
		{
			GameObject.Find ("villaFumarole").renderer.enabled = false;
		}
		if (GetUpgradeLevel ("villaUpRockeryA") == 2) 
		{
			GameObject.Find("villaFountainWaterA").renderer.enabled = true;
			PlayWaterSFX("villaFountainWaterA");
		}
		else
		{
			GameObject.Find("villaFountainWaterA").renderer.enabled = false;
			StopWaterSFx("villaFountainWaterA");
		}
		if (GetUpgradeLevel ("villaUpRockeryB") == 2) 
		{
			GameObject.Find("villaFountainWaterB").renderer.enabled = true;
			PlayWaterSFX("villaFountainWaterB");
		}
		else
		{
			GameObject.Find("villaFountainWaterB").renderer.enabled = false;
			StopWaterSFx("villaFountainWaterB");
		}
		if (GetUpgradeLevel ("villaUpPond") == 1) {
			GameObject.Find ("villaWaterfall").renderer.enabled = true;
			PlayWaterSFX("villaWaterfall");
		} 
		else
		{
			GameObject.Find ("villaWaterfall").renderer.enabled = false;
			StopWaterSFx("villaWaterfall");
		}

		

	}

	public static void PlayWaterSFX(string upgradeName)
	{
		// The sound starts only when no source was active before this call, so a second source
		// does not restart it. A name already in the list is not added twice.
		if (m_WaterSources.Count == 0) {
			AudioManager.Instance.PlayFX ("g_special_fountain", 1);
		}

		if (!m_WaterSources.Contains(upgradeName))
		{
			m_WaterSources.Add(upgradeName);
		}

	}

	public static void StopWaterSFx(string upgradeName)
	{
		// Names not in the list are ignored. The sound stops only when the last source is removed.
		if (m_WaterSources.Contains(upgradeName))
		{
			m_WaterSources.Remove(upgradeName);
			if (m_WaterSources.Count == 0) {
				AudioManager.Instance.StopFX ("g_special_fountain");
			}
		}
	}

	public static void StopAllWaterSFX()
	{
		// Copies the list first, because StopWaterSFx removes entries from m_WaterSources while
		// this loop runs.
		string[] sources = m_WaterSources.ToArray ();
		foreach (string source in sources) {
						StopWaterSFx (source);
				}
	}




	private int GetUpgradeLevel(string name)
	{
		// Returns the level of the first upgrade whose name matches exactly.
		return VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name== name).UpgradeLevel;
	}

    private void RefreshBuyButton(VillaUpgradeBuyButton buyButton)
    {
        VillaUpgradeElement villaUpgrade = buyButton.Upgrade;
        SaveData data = SaveManager.Instance.ProfileData;

        // A controlled upgrade that has been bought loses its button: it is removed from
        // m_BuyButtons and hidden. The changeable, bought and unaffordable branches reassign the
        // same upgrade to the button. An affordable, unbought, non-changeable upgrade is left as
        // it is.
        if (villaUpgrade.IsControlled && villaUpgrade.IsBought)
        {
            m_BuyButtons.Remove(buyButton);
            buyButton.show(false);
        }
		else if (villaUpgrade.IsChangeable)
		{

			buyButton.Upgrade=villaUpgrade;
			
		}
        else if (villaUpgrade.IsBought || villaUpgrade.Data.UpgradeCost > data.VillaMoneyAmount)
        {
            buyButton.Upgrade = villaUpgrade;
        }
    }

    /// <summary>
    /// True enters store mode: the back button and buy buttons show and the store button hides.
    /// False does the opposite. Colliders and child renderers are set along with active state,
    /// because showGui toggles renderers on its own.
    /// </summary>
    private void ToggleStoreMode(bool isTrue)
    {
        m_StoreButton.collider2D.enabled = !isTrue;
        m_StoreButton.gameObject.SetActive(!isTrue);
        m_BackButton.collider2D.enabled = isTrue;
        m_BackButton.gameObject.SetActive(isTrue);

        foreach (Renderer renderer in m_BackButton.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = isTrue;
        }

        foreach (Renderer renderer in m_StoreButton.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = !isTrue;
        }

        ShowBuyButtons(isTrue);
    }

    public void ShowBuyButtons(bool isTrue)
    {
        foreach (VillaUpgradeBuyButton buyButton in m_BuyButtons)
        {
			// Bought upgrades that cannot be changed keep whatever visibility their button already
			// has.
			if(buyButton.Upgrade.IsBought && !buyButton.Upgrade.IsChangeable)
			{}
			else
			{
				buyButton.show(isTrue);
			}
        }
    }

    /// <summary>
    /// Toggles only the colliders, so the buttons stay visible but ignore clicks.
    /// </summary>
    public void SetBuyButtonsActive(bool active)
    {
        foreach (VillaUpgradeBuyButton buyButton in m_BuyButtons)
        {
            buyButton.collider2D.enabled = active;
        }
    }

    public void ShowStoreButtons()
    {
        m_StoreButton.gameObject.SetActive(true);
        m_BackButton.gameObject.SetActive(false);
        m_StoreButton.collider2D.enabled = true;
        m_BackButton.collider2D.enabled = false;
        ShowBuyButtons(false);

        // With nothing to buy, both the store and back buttons are hidden.
        if (m_BuyButtons.Count == 0)
        {
            m_StoreButton.gameObject.SetActive(false);
            m_BackButton.gameObject.SetActive(false);
            ShowBuyButtons(true);
        }
    }

    public void BuyUpgrade(VillaUpgradeElement upgrade, int level)
    {
		// The choice menu is hidden before the money check, so even an unaffordable attempt closes
		// it.
		m_ChoiceMenu.Hide ();

		//return if the player can't afford it
		if (upgrade.Data.UpgradeCost > SaveManager.Instance.ProfileData.VillaMoneyAmount) 
		{
			return;
		}

        SaveData data = SaveManager.Instance.ProfileData;

        // Buying the extension or the garage also sets and records its roof at the current house
        // roof level. For example, a house roof at 2 sets the garage roof to 2 and records
        // "villaupgarageroof2".
        if (upgrade.name == "villaUpHouseExtension")
        {

         
			{
				int roofLevel = GetUpgradeLevel("villaUpHouseBaseRoof");
				VillaUpgradeElement extensionRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name=="villaUpExtensionRoof");
				extensionRoof.UpgradeLevel = roofLevel;
				data.AddUpgrade("villaUpExtensionRoof".ToLower() + GetUpgradeLevel("villaUpHouseBaseRoof").ToString());



			}
            
        }
        else if (upgrade.name == "villaUpGarage")
        {

          
			{
				int roofLevel = GetUpgradeLevel("villaUpHouseBaseRoof");
				VillaUpgradeElement garageRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name=="villaUpGarageRoof");
				garageRoof.UpgradeLevel = roofLevel;
				data.AddUpgrade("villaUpGarageRoof".ToLower() + GetUpgradeLevel("villaUpHouseBaseRoof").ToString());

			}
            
        }
        else if (upgrade.name == "villaUpHouseBaseRoof")
        {
     
				// Buying the house roof sets and records the villaUpHouseBaseB upgrade at the
				// house base level.
				int baseLevel = GetUpgradeLevel("villaUpHouseBase");
				VillaUpgradeElement topHouse = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name=="villaUpHouseBaseB");
				topHouse.UpgradeLevel = baseLevel;
				data.AddUpgrade("villaUpHouseBaseB".ToLower() + GetUpgradeLevel("villaUpHouseBase").ToString());

        }

        upgrade.UpgradeLevel = level;

        // The profile key is the lowercased name plus the level. For example, villaUpPond at level
        // 1 is stored as "villaUppond1" lowercased, giving "villauppond1".
        data.AddUpgrade(upgrade.name.ToLower() + level.ToString());
       data.VillaMoneyAmount -= upgrade.Data.UpgradeCost;
        m_VillaSummary.Cash = data.VillaMoneyAmount;


        if (upgrade.Data.UpgradeWeddingReadiness)
        {
            m_ReadinessBar.AddNewUpgrade();
        }

        // Every purchase counts toward trophyRealVilla: tier 1 unlocks on the 1st purchase, tier 2
        // on the 17th and tier 3 on the 33rd.
        data.TrophyVillaUpgrades++;

        SocialManager.Instance.ReportAchievement("trophyRealVilla", 1);

        switch (data.TrophyVillaUpgrades)
        {
            case 1:
                data.UnlockTrophy("trophyRealVilla", 1);
                break;
            case 17:
                data.UnlockTrophy("trophyRealVilla", 2);
                break;
            case 33:
                data.UnlockTrophy("trophyRealVilla", 3);
                break;
		}

        SaveManager.Instance.SaveProfile();
		AudioManager.Instance.PlayFX ("mm_buy_villa_part",upgrade.transform.position,1);
        // Buttons are rebuilt after saving so the new level and the remaining money decide which
        // buttons stay.
        SetBuyButtons();
        ShowBuyButtons(true);
		// Water visuals are refreshed after buying only for the fountain and the pond.
		if (upgrade.name == "villaUpFountain")
		{
			SetWaterAnimations();
		}
		if (upgrade.name == "villaUpPond")
		{
            SetWaterAnimations();
		}

		m_VillaFixWindow.hide ();
		m_ActiveUpgrade = null;

		if (m_TutorialIsOn)
		{
			m_Tutorial.VillaMenuTutorialOnBuy();
		}

		// Controlled upgrades follow the new level only after the purchase has been saved, and
		// BuyControlledUpgrades itself does not save them.
		if(upgrade.Data.UpgradeControlling.Length>0)
		{
			BuyControlledUpgrades (upgrade);
		}

		if (!data.VillaTutorialSeen)
		{
			m_Tutorial.VillaMenuTutorialOnBuyButton();
		}
    }

	/// <summary>
	/// Moves an owned upgrade to another level with no charge. The profile key for the old level is
	/// swapped for the new one; for example, a move from level 1 to level 2 removes "name1" and
	/// adds "name2".
	/// </summary>
	public void ChangeUpgrade(VillaUpgradeElement upgrade, int level)
	{
		m_ChoiceMenu.Hide();
		int oldLevel = upgrade.UpgradeLevel;
		upgrade.UpgradeLevel = level;

		SaveData data = SaveManager.Instance.ProfileData;

		data.RemoveUpgrade(upgrade.name.ToLower() + oldLevel.ToString());
		data.AddUpgrade(upgrade.name.ToLower() + level.ToString());

        SaveManager.Instance.SaveProfile();

        SetBuyButtons();
        ShowBuyButtons(true);
		SetWaterAnimations ();

		m_VillaFixWindow.hide ();
		m_ActiveUpgrade = null;

		if(upgrade.Data.UpgradeControlling.Length>0)
		{
			BuyControlledUpgrades (upgrade);
		}
	}

	/// <summary>
	/// Each controlled upgrade above level 0 takes the controller's new level, both visually and in
	/// UpgradeLevel. Those at 0 stay at 0.
	/// </summary>
	private void BuyControlledUpgrades(VillaUpgradeElement upgrade)
	{
		foreach(string upgradeName in upgrade.Data.UpgradeControlling)
		{

			var control = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
			
			if (control != null)
			{
				if(control.UpgradeLevel>0)
				{
					control.fadeInUpgrade(upgrade.UpgradeLevel);
					control.UpgradeLevel=upgrade.UpgradeLevel;
				}
			}
		}
	}

	/// <summary>
	/// Shows a preview without saving. Buttons hide, the choice highlight moves to the level, and
	/// controlled upgrades above 0 fade to that level. Afterwards m_externVillaHack is set so a
	/// cancel can restore them.
	/// </summary>
	private void OnHandleMouseEnter(VillaUpgradeElement upgrade, int level,bool isChoiceMenuButton)
	{
		ShowBuyButtons(false);

		m_ChoiceMenu.ChangeChoice(level);
		foreach(string upgradeName in upgrade.Data.UpgradeControlling)
		{
			var control = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);
			
			if (control != null && control.UpgradeLevel>0)
			{
				control.fadeInUpgrade(level);
				m_externVillaHack=true;
			}
		}

		// A house roof preview above level 0 also shows the villaUpHouseBaseB upgrade at the
		// current house base level.
		if (upgrade.name == "villaUpHouseBaseRoof") 
		{
			VillaUpgradeElement upgradeB = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x=>x.name=="villaUpHouseBaseB");
			if(level>0)
			{
				int hLevel=GetUpgradeLevel("villaUpHouseBase");
				upgradeB.fadeInUpgrade(hLevel);
				m_externVillaHack=true;
			}
		} 

		UpdateWaterAnimations (level,upgrade);

		if (m_ConfirmMenu.Visible)
        {
			return;
        }

        // While the choice menu belongs to a different upgrade, the fix window is left alone, so
        // that upgrade's info stays on screen.
        if(m_ChoiceMenu.Target!=null && m_ChoiceMenu.Target!=upgrade)
		{
			return;
		}


		m_ActiveUpgrade = upgrade;
		m_VillaFixWindow.showInfo(m_ActiveUpgrade,level);
	}

	/// <summary>
	/// Undoes previews: when a preview touched other upgrades, they are restored from the saved
	/// levels. Water is refreshed every time, since UpdateWaterAnimations may have changed it.
	/// </summary>
	public void OnCancelFixWindow()
	{
        m_ChoiceMenu.Hide();

		if (m_externVillaHack)
		{
			SetExtension(true);
			m_externVillaHack=false;
		}

		SetWaterAnimations ();
	}

	private void OnHandleChoiceClick(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
	{

		// A controlled upgrade is previewed at the house base level rather than at the chosen
		// level.
		if(upgrade.IsControlled)
		{
			int hLevel=GetUpgradeLevel("villaUpHouseBase");

			OnHandleMouseEnter(upgrade,hLevel, false);
			m_externVillaHack=true;
		}
		else
		{
			OnHandleMouseEnter(upgrade,level, false);
		}


	}

	private void OnHandleMouseClick(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
	{
		if (upgrade.Data.UpgradeCost > SaveManager.Instance.ProfileData.VillaMoneyAmount) 
		{
			return;
		}
		

		m_ActiveUpgrade = upgrade;
		if(upgrade.HasChoice)
		{
			upgrade.fadeInUpgrade(level-1);

		}

		if (!m_ActiveUpgrade.IsBought)
		{
	
			m_ConfirmMenu.setConfirmMenu(LangManager.Instance.GetTextWithNewLines("areYouSureYouWantToBuyThisUpgrade"),
			                                      menu => 
			              {
							BuyUpgrade(m_ActiveUpgrade, level);
							m_ConfirmMenu.hide();
						},
					                    	menu =>
					              {
							m_ConfirmMenu.hide();
							upgrade.fadeOutUpgrade();
						});
			m_ConfirmMenu.show();
		}
		else if(m_ActiveUpgrade.IsChangeable)
		{
			ChangeUpgrade(upgrade, level-1);
		}

		if (m_TutorialIsOn)
		{
			m_Tutorial.VillaMenuTutorialOnBuyButton();
		}
	}

	private void OnStoreButtonClicked()
	{
		// Enters store mode and, during the tutorial, moves it to its store-button step.
		ToggleStoreMode(true);
		if (m_TutorialIsOn)
		{
			m_Tutorial.VillaMenuTutorialOnStoreButton();
		}
	}
	

	private void OnMapButtonClicked()
	{
		// The water sources are cleared before loading levelMenu, because m_WaterSources is static
		// and would otherwise carry names into the next scene.
		StopAllWaterSFX ();
		Application.LoadLevel("levelMenu");
	}

	/// <summary>
	/// Lets the fix window handle its back action, then returns to browse mode.
	/// </summary>
	private void OnBackButtonClicked()
	{
		m_VillaFixWindow.OnBackButtonClicked();
		ToggleStoreMode(false);
	}

	public void TriggerMaxWedding()
	{
		// Any level of trophyRealE10 above 0 starts the faded wedding sequence. The instant path
		// run in Start requires level 3.
		if (SaveManager.Instance.ProfileData.GetTrophyLevel ("trophyRealE10") > 0) {
			AudioManager.Instance.ClearMusic (0.5f);
			AudioManager.Instance.SetMusic ("cut_music_normal", 1.0f, 1.0f);
			StartCoroutine (SetWedding (false));
		} 
	}
}
