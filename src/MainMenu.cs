/*
 * Drives the main menu scene: Awake builds the popup menus from prefabs, labels and wires the
 * buttons found among this object's children, and finds the villa upgrade screen. Start then links
 * the popups to each other and to this menu, starts the audio and brings the villa scenery in line
 * with the saved upgrade levels and trophies. Opening any popup switches off this menu's colliders
 * through enableComponents. The popups report back through the public On… methods, which switch
 * the colliders on again. Update maps Escape to closing the confirm popup or opening the quit
 * prompt.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Contains logic for the actions on the main menu, from clicking the menu buttons to determining the villa state.
/// </summary>
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Names of direct child objects that Awake matches to wire each button; the same literals are
    /// passed as text keys for the button labels.
    /// </summary>
    private const string QuitButton = "mmQuitButton";
    private const string OptionsButton = "mmOptionsButton";
    private const string CreditsButton = "mmCreditsButton";
    private const string StartButton = "mmStartButton";
    private const string ExtrasButton = "mmExtrasButton"; 
    /// <summary>
    /// Static, so it outlives this component and scene reloads: the one-time calls in
    /// SetWelcomeMessage run once per process, not once per menu load.
    /// </summary>
    private static bool s_SignShown = false;

    /// <summary>
    /// All prefabs but the message menu are needed: Start, Update and the click handlers use the
    /// created menus without null checks.
    /// </summary>
    public Object m_ConfirmMenuPrefab;
    public Object m_PlayerListPrefab;
    public Object m_PlayerCreateMenuPrefab;
    public Object m_SettingsMenuPrefab;
    public Object m_CreditsMenuPrefab;
    public Object m_MessageMenuPrefab;
    public Transform m_LogoSE;
    public Transform m_LogoCE;

    private ConfirmMenu m_ConfirmMenu;
    private string m_QuitMessage;
    private string m_WelcomeMessageTemplate;
    private TextMesh m_WelcomeMessageObj;
    private PlayerList m_PlayerList;
    private PlayerCreateMenu m_PlayerCreateMenu;
    private SettingsMenu m_SettingsMenu;
    private VillaMenu m_VillaMenu;
    /// <summary>
    /// Mirrors the collider state set by enableComponents; Update reads it so Escape cannot open
    /// the quit prompt while a popup owns the screen.
    /// </summary>
    private bool m_ComponentsEnabled = true;
    private CreditsMenu m_CreditsMenu;

    /// <summary>
    /// Main launch point.
    /// </summary>
    private void Awake()
    {
        // Reads both Instance properties first, before any menu or scenery setup in this method.
        var saveMgr = SaveManager.Instance;
        var audioMgr = AudioManager.Instance;

        // The CE flag picks which logo stays active. It also decides below whether the extras
        // button exists and where the quit button sits.
        if (SaveManager.CE) {
            m_LogoSE.gameObject.SetActive(false);
        } else {
            m_LogoCE.gameObject.SetActive(false);
        }

        // Restores normal time flow; at a scale of 0, time-based updates in this scene would stand
        // still.
        Time.timeScale = 1f;

        MobileUtils.CheckMobileDevice();

        // Grab the popped-up instances of resources before firing anything off.
        var langMgr = LangManager.Instance;

        if (m_ConfirmMenuPrefab != null) {
            // The cast requires the prefab to be a GameObject. The confirm and create menus are
            // looked up among the children, while the other menus must sit on the prefab root.
            m_ConfirmMenu = ((GameObject)Instantiate(m_ConfirmMenuPrefab)).GetComponentInChildren<ConfirmMenu>();
        }

        if (m_PlayerCreateMenuPrefab != null) {
            m_PlayerCreateMenu = ((GameObject)Instantiate(m_PlayerCreateMenuPrefab)).GetComponentInChildren<PlayerCreateMenu>();
        }

        if (m_PlayerListPrefab != null) {
            m_PlayerList = ((GameObject)Instantiate(m_PlayerListPrefab)).GetComponent<PlayerList>();
        }

        if (m_SettingsMenuPrefab != null) {
            m_SettingsMenu = ((GameObject)Instantiate(m_SettingsMenuPrefab)).GetComponent<SettingsMenu>();
        }

        if (m_CreditsMenuPrefab != null) {
            m_CreditsMenu = ((GameObject)Instantiate(m_CreditsMenuPrefab)).GetComponent<CreditsMenu>();
            // Hands this instance to the credits menu; OnCreditsClosed is the public hook that
            // switches the colliders back on.
            m_CreditsMenu.MainMenu = this;
        }
        // Only direct children are visited, each matched by exact name; children with any other
        // name are left untouched.
        foreach (Transform each in this.gameObject.transform) {
            switch (each.name) {
            case ExtrasButton:

                if (SaveManager.CE) {
                    each.GetComponentInChildren<TextMesh>().text = langMgr.GetText("mmExtrasButton");
                    // Water sounds are stopped before loading the extras scene, as the start
                    // button does before leaving.
                    each.GetComponent<GuiBehavior>().OnMouseClick = (o) => {
                        VillaGui.StopAllWaterSFX();
                        Application.LoadLevel("CElevelMenu");
                    };
                } else {
                    // Without CE the extras button is hidden and deactivated. enableComponents,
                    // which skips inactive objects, then never touches its collider.
                    each.renderer.enabled = false;
                    each.gameObject.SetActive(false);
                }
                break;
            case QuitButton:
                each.GetComponentInChildren<TextMesh>().text = langMgr.GetText("mmQuitButton");
                each.GetComponent<GuiBehavior>().OnMouseClick = (o) => OnQuitButtonClicked();
            
                // Without CE the quit button's responsive offset moves 80 units down the y axis;
                // its x offset is kept.
                if (!SaveManager.CE) {
                    GuiResponsive res = each.GetComponent<GuiResponsive>();
                    res.Offset = new Vector2(res.Offset.x, res.Offset.y + 80f);
                };
                break;

            case OptionsButton:
                each.GetComponentInChildren<TextMesh>().text = langMgr.GetText("mmOptionsButton");
                each.GetComponent<GuiBehavior>().OnMouseClick = (o) => OnOptionsButtonClicked();
                break;

            case CreditsButton:
                each.GetComponentInChildren<TextMesh>().text = langMgr.GetText("mmCreditsButton");
                each.GetComponent<GuiBehavior>().OnMouseClick = (o) => OnCreditsButtonClicked();
                break;

            case StartButton:
                each.GetComponentInChildren<TextMesh>().text = langMgr.GetText("mmStartButton");
                each.GetComponent<GuiBehavior>().OnMouseClick = (o) => OnStartButtonClicked();
                break;

            case "mmpick":
                // Welcome text and change player button are child of this
                foreach (Transform child in each.transform) {
                    switch (child.name) {
                    case "mmWelcome":
                        m_WelcomeMessageObj = child.GetComponentInChildren<TextMesh>();
                        // Only the template is stored here; SetWelcomeMessage fills in the
                        // [PLAYERNAME] placeholder each time the player changes.
                        m_WelcomeMessageTemplate = langMgr.GetTextWithNewLines("mainWelcome");
                        break;

                    case "mmChangePlayerButton":
                        child.GetComponentInChildren<TextMesh>().text = langMgr.GetText("mmChangePlayerButton");
                        child.GetComponent<GuiBehavior>().OnMouseClick = (o) => OnChangePlayerButtonClicked();
                        break;
                    }
                }
                break;
            }
        }

        // GameObject.Find returns null when no active object has this name, and the GetComponent
        // call would then throw.
        m_VillaMenu = GameObject.Find("villaUpgrades").GetComponent<VillaMenu>();

        m_QuitMessage = langMgr.GetTextWithNewLines("areYouSureYouWantToExitGame");

        // Product data is requested only when the full game is not owned, no data is held and no
        // request is running, so repeat loads of the menu send no duplicate request.
        if (!Singleton<IAPManager>.Instance.IsFullgamePurchased) {
            if (!Singleton<IAPManager>.Instance.HasProductsData && !Singleton<IAPManager>.Instance.IsRequestingProductsData) {
                Singleton<IAPManager>.Instance.RequestProductsData();
            }
        }
    }

    /// <summary>
    /// Subsequent setup calls after objects have been initialized.
    /// </summary>
    private void Start()
    {
        // Wire up the players list
        m_PlayerList.MainMenu = this;
        // Done in Start because every menu is created in Awake, and Unity runs all Awake calls in
        // the scene before any Start.
        m_PlayerList.PlayerCreateMenu = m_PlayerCreateMenu;
        m_PlayerList.ConfirmMenu = m_ConfirmMenu;

        // Wire up the profile/create controls
        m_PlayerCreateMenu.MainMenu = this;
        m_PlayerCreateMenu.PlayerList = m_PlayerList;

        // Wire up the settings
        m_SettingsMenu.MainMenu = this;

        // Effect, music and ambient sound are started here; the numbers are passed straight to
        // AudioManager.
        Singleton<AudioManager>.Instance.PlayFX("mm_menu_show", 1f);
        Singleton<AudioManager>.Instance.SetMusic("mm_music", 1f, 1f);
        Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2f);

        // Done, but there's more
        SetWelcomeMessage();
        // Order matters: UpdateVillaElements first fades every element to its stored level. The
        // roof and house steps then override chosen elements with levels taken from the base
        // house.
        UpdateVillaElements();
        SetExtensionRoof();
        SetExtensionHouse();
        SetFountainWater();
        SetWeddingStuff();
    }

    /// <summary>
    /// Listens for close view button
    /// </summary>
    private void Update()
    {
        // Escape is ignored while credits or settings are open. Otherwise it closes an open
        // confirm popup, or opens the quit prompt if no other popup has disabled the menu.
        if (Input.GetKeyUp(KeyCode.Escape) && !m_CreditsMenu.Visible && !m_SettingsMenu.Visible) {
            if (m_ConfirmMenu.Visible) {
                m_ConfirmMenu.hideWithAction();
            } else if (m_ComponentsEnabled) {
                OnQuitButtonClicked();
            }
        }
    }

    /// <summary>
    /// ***EXTREMELY UGLY*** hack to circumvent the mass mouse down/up events triggered by popups.
    /// </summary>
    /// <param name="isTrue"></param>
    private void enableComponents(bool isTrue)
    {
        // Without the includeInactive flag, Unity returns colliders from active objects only.
        PolygonCollider2D[] colliders = this.gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach (PolygonCollider2D collider in colliders) {
            collider.enabled = isTrue;
        }

        // Must stay in step with the colliders, as Update relies on it.
        m_ComponentsEnabled = isTrue;
    }

    /// <summary>
    /// Sets the "Welcome, (player)!" message
    /// </summary>
    public void SetWelcomeMessage()
    {
        // An empty name means no player profile is current yet.
        var playerName = SaveManager.Instance.LocalPlayerPrefs.CurrentPlayer;

        if (playerName == string.Empty) {
            m_WelcomeMessageObj.text = string.Empty;
            // The first-time create menu opens and the menu is locked until
            // OnPlayerProfileSelected unlocks it.
            m_PlayerCreateMenu.showFirstTime();
            enableComponents(false);
        } else {
            // Plugging in CurrentPlayer inline here, since there may be changing preferences
            m_WelcomeMessageObj.text = m_WelcomeMessageTemplate.Replace("[PLAYERNAME]", playerName);
            
            // Runs on the first call that finds a player. With no profile at launch, that is the
            // call after a player is created, not the one in Start.
            if(s_SignShown == false) {
                Singleton<Flurry>.Instance.StartSession();
                Singleton<SocialManager>.Instance.SignIn();
                PlayHavenService.Instance.OpenNotification();
                s_SignShown = true;
            }
        }
    }

    /// <summary>
    /// Event responders
    /// </summary>
    private void OnStartButtonClicked()
    {
        // Passes straight through to OnStartButtonClickedInternal.
        OnStartButtonClickedInternal();
    }

    /// <summary>
    /// Handler for OnStartButtonClicked (after the reauth pass if necessary)
    /// </summary>
    private void OnStartButtonClickedInternal()
    {
        VillaGui.StopAllWaterSFX();
        // The flag is saved before the cutscene plays. A first press plays "CutIntro"; every later
        // press loads "levelMenu".
        if (Singleton<SaveManager>.Instance.ProfileData.IntroViewed) {
            Application.LoadLevel("levelMenu");
        } else {
            Singleton<SaveManager>.Instance.ProfileData.IntroViewed = true;
            Singleton<SaveManager>.Instance.SaveProfile();
            CutsceneMenu.PlayCutscene("CutIntro");
        }
    }

    /// <summary>
    /// Credits returns control through OnCreditsClosed.
    /// </summary>
    private void OnCreditsButtonClicked()
    {
        m_CreditsMenu.Show();
        enableComponents(false);
    }

    public void OnCreditsClosed()
    {
        enableComponents(true);
    }

    /// <summary>
    /// Settings returns control through OnSettingsChanged.
    /// </summary>
    private void OnOptionsButtonClicked()
    {
        m_SettingsMenu.show();
        enableComponents(false);
    }

    private void OnQuitButtonClicked()
    {
        
        // Confirm quits the application; cancel only unlocks the menu, since the popup closes
        // itself.
        GuiBehavior.MouseDelegate mqConfirmed = (o) => Application.Quit();
        GuiBehavior.MouseDelegate mqCanceled = (o) => enableComponents(true);

        m_ConfirmMenu.setConfirmMenu(m_QuitMessage, mqConfirmed, mqCanceled);
        m_ConfirmMenu.show();
        // Locks the menu only after the popup is shown, so its clicks reach the popup and not the
        // buttons beneath.
        enableComponents(false);
    }

    private void OnQuitConfirmed()
    {
        // With the SURVEY flag, quitting goes through the paywall scene, which is told to quit
        // after its click.
        if (SaveManager.SURVEY) {
            Paywall.QuitAfterClick = true;
            Application.LoadLevel("paywall");
        } else {
            Application.Quit();
        }
    }

    /// <summary>
    /// The player list returns control through OnPlayerProfileSelected.
    /// </summary>
    private void OnChangePlayerButtonClicked()
    {
        m_PlayerList.show();
        enableComponents(false);
    }

    /// <summary>
    /// Event fired when a player profile has been selected.
    /// </summary>
    public void OnPlayerProfileSelected()
    {
        // Unlocks the menu, then redraws the parts that depend on the profile: the welcome text,
        // the upgrade screen and the extension roof and house. Fountain and wedding scenery are
        // not redrawn here.
        enableComponents(true);

        SetWelcomeMessage();
        m_VillaMenu.RefreshUpgradeScreen();
        SetExtensionRoof();
        SetExtensionHouse();
    }

    /// <summary>
    /// Re-enables the menu once the settings have been closed.
    /// </summary>
    public void OnSettingsChanged()
    {
        enableComponents(true);
    }

    /// <summary>
    /// If the upgrade is not purchased, it's loaded. If a higher version is purchased, it's upgraded. Else, it's unloaded.
    /// Keep in mind that there are items that are to be unloaded by default in the scene, for example the parent top roof element.
    /// </summary>
    private void SetExtensionRoof()
    {
        // FirstOrDefault returns null if no element has the name, and the UpgradeLevel reads below
        // would then throw.
        VillaUpgradeElement villaUpHouseExtension = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseExtension");
        VillaUpgradeElement villaUpRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionRoof");
        VillaUpgradeElement villaUpGarage = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarage");
        VillaUpgradeElement villaUpGarageRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarageRoof");

        // The inner is optional; the outer (house) is not.
        if (villaUpHouseExtension.UpgradeLevel > 0) {
            // An owned extension roof copies the base roof's level. Example: extension at 1 and
            // base roof at 2 fades the extension roof to 2; extension at 0 fades it to 0.
            int level = GetUpgradeLevel("villaUpHouseBaseRoof");
            villaUpRoof.fadeInUpgrade(level);
        } else {
            villaUpRoof.fadeInUpgrade(0);
        }


        // The garage roof follows the same rule, keyed on the garage.
        if (villaUpGarage.UpgradeLevel > 0) {
            int level = GetUpgradeLevel("villaUpHouseBaseRoof");
            villaUpGarageRoof.fadeInUpgrade(level);
        } else {
            villaUpGarageRoof.fadeInUpgrade(0);
        } 
 }
    /// <summary>
    /// Ditto yet again. Note that they have different dependencies, we're not actually reusing the same logic. I swear!
    /// </summary>
    private void SetExtensionHouse()
    {
        // Each owned part is shown at the base house's level so it matches the main building.
        // Example: base house at 3 and garage at 1 fades the garage to 3; a part at 0 stays at 0.
        VillaUpgradeElement villaUpHouseExtension = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseExtension");
        VillaUpgradeElement villaUpGarage = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarage");
        VillaUpgradeElement villaUpHouseBaseB = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseBaseB");
        VillaUpgradeElement villaUpBalcony = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBalcony");

        // The inner is optional; the outer (house) is not.
        if (villaUpHouseExtension.UpgradeLevel > 0) {
            int level = GetUpgradeLevel("villaUpHouseBase");
            villaUpHouseExtension.fadeInUpgrade(level);
        } else {
            villaUpHouseExtension.fadeInUpgrade(0);
        }

        if (villaUpGarage.UpgradeLevel > 0) {
            int level = GetUpgradeLevel("villaUpHouseBase");
            villaUpGarage.fadeInUpgrade(level);
        } else {
            villaUpGarage.fadeInUpgrade(0);
        }

        if (villaUpHouseBaseB.UpgradeLevel > 0) {
            int level = GetUpgradeLevel("villaUpHouseBase");
            villaUpHouseBaseB.fadeInUpgrade(level);
        } else {
            villaUpHouseBaseB.fadeInUpgrade(0);
        }

        if (villaUpBalcony.UpgradeLevel > 0) {
            int level = GetUpgradeLevel("villaUpHouseBase");
            villaUpBalcony.fadeInUpgrade(level);
        } else {
            villaUpBalcony.fadeInUpgrade(0);
        }

    }

    /// <summary>
    /// Fades the billboard, flags and small sign that are already shown to the given level, optionally storing it.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="save"></param>
    private void SetAllSigns(int level, bool save = false)
    {
        // only if its already showing the old one we do the fading
        if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").UpgradeLevel > 0) {
            VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").fadeInUpgrade(level);
        }

        if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").UpgradeLevel > 0) {
            VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").fadeInUpgrade(level);
        }

        if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").UpgradeLevel > 0) {
            VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").fadeInUpgrade(level);
        }

        // With save, the new level is also written to each sign's UpgradeLevel, checked again
        // after the fades. Example: level 2 with save moves owned signs to 2 and leaves unowned
        // ones at 0.
        if (save) {
            if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").UpgradeLevel > 0) {
                VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").UpgradeLevel = level;
            }

            if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").UpgradeLevel > 0) {
                VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").UpgradeLevel = level;
            }

            if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").UpgradeLevel > 0) {
                VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").UpgradeLevel = level;
            }
        }
    }

    /// <summary>
    /// Shows the wedding decorations once the marriage trophy is gold, the workers otherwise.
    /// </summary>
    private void SetWeddingStuff()
    {
        var weddingStuff = GameObject.Find("villaWeddingStuff");
        var realWorkersStuff = GameObject.Find("villaWorkers");
        bool marriageComplete;
        // With no profile loaded, the workers are shown, not the wedding decorations.
        if (SaveManager.Instance.ProfileData != null) {
            // Only GOLD counts; any lower trophy level leaves the workers in place.
            marriageComplete = SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealMarried") == (int)TrophyLevels.GOLD;
        } else {
            marriageComplete = false;
        }

        // Only renderers on direct children are toggled; children without a renderer, and deeper
        // objects, are left as they are. The two groups are always set to opposite states.
        foreach (Transform weddingStuffObj in weddingStuff.transform) {
            if (weddingStuffObj.renderer != null) {
                weddingStuffObj.renderer.enabled = marriageComplete;
            }
        }

        foreach (Transform realWorkersObj in realWorkersStuff.transform) {
            if (realWorkersObj.renderer != null) {
                realWorkersObj.renderer.enabled = !marriageComplete;
            }
        }
    }

    /// <summary>
    /// Sets up the W-A-T-E-R
    /// </summary>
    private void SetFountainWater()
    {
        // The fumarole only runs once the chimney has been upgraded
        if (GetUpgradeLevel("villaUpChimney") > 0) {
            // Clear removes particles already emitted, and Pause stops new ones, so the fumarole
            // shows nothing below chimney level 1.
            GameObject.Find("villaFumarole").particleSystem.Play();
        } else {
            GameObject stopped = GameObject.Find("villaFumarole");
            stopped.particleSystem.Clear();
            stopped.particleSystem.Pause();
        }

        // Once fully upgraded, each rockery fountain shows its water
        if (GetUpgradeLevel("villaUpRockeryA") == 2) {
            VillaGui.PlayWaterSFX("villaFountainWaterA");
            GameObject.Find("villaFountainWaterA").renderer.enabled = true;
        } else {
            GameObject.Find("villaFountainWaterA").renderer.enabled = false;
            VillaGui.StopWaterSFx("villaFountainWaterA");
        }

        if (GetUpgradeLevel("villaUpRockeryB") == 2) {
            VillaGui.PlayWaterSFX("villaFountainWaterB");
            GameObject.Find("villaFountainWaterB").renderer.enabled = true;
        } else {
            VillaGui.StopWaterSFx("villaFountainWaterB");
            GameObject.Find("villaFountainWaterB").renderer.enabled = false;
        }

        // Likewise, the pond needs to be one level maxed for the same result
        if (GetUpgradeLevel("villaUpPond") == 1) {
            VillaGui.PlayWaterSFX("villaWaterfall");
            GameObject.Find("villaWaterfall").renderer.enabled = true;
        } else {
            VillaGui.StopWaterSFx("villaWaterfall");
            GameObject.Find("villaWaterfall").renderer.enabled = false;
        }
        
    }

    /// <summary>
    /// Returns the level of the first element with this name; a missing name throws on the null
    /// result.
    /// </summary>
    private int GetUpgradeLevel(string name)
    {
        return VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == name).UpgradeLevel;
    }

    /// <summary>
    /// Fades every element in AllUpgrades to the level it already holds; Start calls it before the
    /// roof and house overrides.
    /// </summary>
    private void UpdateVillaElements()
    {
        foreach (var upgradeElement in VillaUpgradeElement.AllUpgrades) {
            upgradeElement.fadeInUpgrade(upgradeElement.UpgradeLevel);
        }
    }
}
