// The menu scenes: only the objects, names, tags and inspector fields their scripts read, with
// blank placeholder art. Positions only keep clickable things apart (1920x1080 view, centre 0,0).
// Root components are added after their children, so the children's Starts run first.
using UnityEngine;

/// <summary>
/// Builds each menu scene in code and registers the builders with Host under the scene names the
/// scripts load, with "splash" as the starting one. Every builder makes its objects through the
/// Build helpers and then attaches the scripts, passing their inspector fields as name/value pairs.
/// Popups are built as prefabs and handed to the menu scripts as fields; ConfirmMenu, SettingsMenu
/// and the tutorial builders are public so level scenes can reuse them. Villa is shared by mainMenu
/// and villaMenu. The villa upgrades, the level buttons and the trophies are generated from rows of
/// the tsv tables read through DataLoader.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The name Host.Start receives first; it must stay equal to the key Splash is registered
	/// under.
	/// </summary>
	public const string First = "splash";

	public static void RegisterAll()
	{
		Host.RegisterScene(First, Splash);
		// This scene holds nothing but the cameras.
		Host.RegisterScene("preLoadingMenu", () => Build.Cameras());
		Host.RegisterScene("loadingMenu", Loading);
		Host.RegisterScene("mainMenu", MainMenu);
		Host.RegisterScene("levelMenu", LevelMenu);
		Host.RegisterScene("trophyMenu", TrophyMenu);
		Host.RegisterScene("villaMenu", VillaMenu);
		Host.RegisterScene("a01", LevelA01.Scene);
	}

	static void Splash()
	{
		Build.Cameras();
		GameObject root = Build.Obj("splash");
		// The collider is sized to Screen.width by Screen.height, so any point in the view falls
		// on the root object.
		Build.Add<BoxCollider2D>(root).size = new Vector2(Screen.width, Screen.height);
		string[] names = { "splashPublisher", "splashDeveloper", "splashLogoSE" };
		Transform[] screens = new Transform[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			GameObject s = Build.Obj(names[i], root);
			Build.Art(s, 800, 400);
			// The screens array keeps the order of names, so SplashScreenMenu receives the three
			// screens in that order.
			screens[i] = Build.Add<SplashScreen>(s).transform;
		}
		Build.Add<SplashScreenMenu>(root, "m_SplashScreens", screens, "m_FadeInTime", 0.5f, "m_WaitTime", 1.5f, "m_FadeOutTime", 0.5f, "m_BlackTime", 0.25f);
	}

	static void Loading()
	{
		GameObject root = Build.Obj("loadingMenu");
		// Unlike the other menus, this builder does not call Build.Cameras.
		Build.Text("loadingText", root, "", 0, -400);
		GameObject bar = Build.Obj("loadingBar", root, 0, -450);
		Build.Art(Build.Obj("bar", bar), 400, 16);
		bar.AddComponent<GuiProgressbar>();
		root.AddComponent<LoadingMenu>();
	}

	static void MainMenu()
	{
		Build.Cameras();
		GameObject root = Build.Obj("mainMenu");
		// Both logos share the spot (0, 400), and MainMenu is given both of them.
		Transform se = Build.Obj("mmLogoSE", root, 0, 400).transform, ce = Build.Obj("mmLogoCE", root, 0, 400).transform;
		Build.Art(se.gameObject, 400, 150);
		Build.Art(ce.gameObject, 400, 150);
		string[] buttons = { "mmStartButton", "mmOptionsButton", "mmCreditsButton", "mmExtrasButton" };
		// The buttons stack down the left side, 70 apart: y is 200, 130, 60 and -10.
		for (int i = 0; i < buttons.Length; i++)
			Build.Button(buttons[i], root, -700, 200 - 70 * i, 200, 50, "", true);
		// Anchored at the centre; MainMenu moves it 80 down into the extras slot.
		Build.Add<GuiResponsive>(Build.Button("mmQuitButton", root, 0, 0, 200, 50, "", true), "m_Offset", new Vector2(-700, 70));
		GameObject pick = Build.Obj("mmpick", root, -700, 340);
		Build.Text("mmWelcome", pick, "", 0, 40);
		Build.Button("mmChangePlayerButton", pick, 0, -20, 200, 40, "", true);
		// With a null parent the villa is built at the scene root, behind the menu, and its
		// VillaMenu component is created here as well.
		Villa(null);
		// Each popup call builds a fresh prefab here, so mainMenu has its own ConfirmMenu and
		// SettingsMenu prefabs, separate from those of the other scenes.
		Build.Add<MainMenu>(root, "m_LogoSE", se, "m_LogoCE", ce, "m_ConfirmMenuPrefab", ConfirmMenu(),
			"m_PlayerListPrefab", PlayerList(), "m_PlayerCreateMenuPrefab", PlayerCreateMenu(),
			"m_SettingsMenuPrefab", SettingsMenu(), "m_CreditsMenuPrefab", CreditsMenu());
	}

	// The villa as seen behind the main menu and in villaMenu: one object per upgrade of the
	// villa table under "villaUpgrades" (apart, for their buy buttons), its variants <name>1..N
	// below it, and the effects.
	static void Villa(GameObject parent)
	{
		GameObject ups = Build.Obj("villaUpgrades", parent);
		GameObject up = null;
		// n counts only the base upgrades and places them on a grid six wide, 180 apart; the
		// seventh (n = 6) lands at (-450, 70).
		int n = 0;
		foreach (DataLoader.Row row in DataLoader.Load("balance_villa.tsv"))
		{
			string id = row["Id"];
			// An id ending in a digit is a variant and goes under the most recent base upgrade in
			// up. The table order therefore decides ownership, and each variant row must come
			// after its base row.
			if (!char.IsDigit(id[id.Length - 1]))
				Build.Art(up = Build.Obj(id, ups, -450 + 180 * (n % 6), 250 - 180 * (n++ / 6)), 160, 160);
			else
				Build.Add<VillaSubupgradeElement>(Build.Art(Build.Obj(id, up), 160, 160).gameObject);
		}
		// Iterating ups.transform visits only its direct children, the base upgrades. Their
		// elements are added only after every variant already exists below them.
		foreach (Transform t in ups.transform)
			t.gameObject.AddComponent<VillaUpgradeElement>();
		// VillaMenu is added last, after all the upgrade elements.
		ups.AddComponent<VillaMenu>();
		GameObject smoke = Build.Obj("villaFumarole", parent, 400, 200);
		smoke.AddComponent<ParticleSystemRenderer>();
		smoke.AddComponent<ParticleSystem>();
		foreach (string w in new[] { "villaFountainWaterA", "villaFountainWaterB", "villaWaterfall" })
			Build.Art(Build.Obj(w, parent, 400, -200), 50, 50);
		Build.Art(Build.Obj("weddingArch", Build.Obj("villaWeddingStuff", parent, 400, -300)), 80, 80);
		Build.Art(Build.Obj("worker", Build.Obj("villaWorkers", parent, 500, -300)), 40, 60);
	}

	// ---- popups shared with the level scenes (all on layer Gui) ----

	public static GameObject ConfirmMenu()
	{
		// The yes and no buttons use Build.Button's default size and sit 200 apart, at x -100 and
		// 100.
		return Build.Prefab("confirmMenu", p =>
		{
			p.layer = Build.GuiLayer;
			Build.Art(p, 500, 250);
			Build.Text("confirmText", p, "", 0, 50);
			Build.Button("confirmYes", p, -100, -60);
			Build.Button("confirmNo", p, 100, -60);
			p.AddComponent<ConfirmMenu>();
		});
	}

	public static GameObject TutorialArrow()
	{
		return Build.Prefab("tutorialArrow", p =>
		{
			p.layer = Build.GuiLayer;
			Build.Art(p, 40, 60);
			p.AddComponent<TutorialArrow>();
		});
	}

	/// <summary>
	/// Fills an existing object rather than making a prefab. LevelMenu uses it for its in-scene
	/// tutorial and TutorialPrefab uses it for the prefab, and each call builds its own
	/// TutorialArrow prefab.
	/// </summary>
	public static GameObject Tutorial(GameObject t)
	{
		t.layer = Build.GuiLayer;
		Build.Art(t, 500, 200);
		Build.Text("tutorialDesc", t, "", 0, 40);
		Build.Button("tutorialOkButton", t, 120, -60);
		Build.Button("tutorialSkipButton", t, -120, -60, 160);
		Build.Add<Tutorial>(t, "m_FadeInTime", 0.3f, "m_FadeOutTime", 0.3f, "m_TutorialArrowPrefab", TutorialArrow());
		return t;
	}

	/// <summary>
	/// Returns a prefab, unlike Tutorial, which fills the object it is given and returns that same
	/// object.
	/// </summary>
	public static GameObject TutorialPrefab() { return Build.Prefab("tutorial", p => Tutorial(p)); }

	// ---- main menu popups ----

	static GameObject PlayerList()
	{
		return Build.Prefab("playerList", p =>
		{
			Build.Art(p, 500, 500);
			Build.Text("selectPlayerText", p, "", 0, 210);
			// There are five fixed slots, 55 apart, at y = 150, 95, 40, -15 and -70.
			Transform[] slots = new Transform[5];
			for (int i = 0; i < slots.Length; i++)
				slots[i] = Build.Button("playerListButton" + (i + 1), p, 0, 150 - 55 * i, 300).transform;
			Build.Button("playerListCreateBtn", p, -150, -180);
			Build.Button("playerListDeleteBtn", p, 0, -180);
			Build.Button("playerListSelectBtn", p, 150, -180);
			Build.Add<PlayerList>(p, "m_PlayerListButtons", slots, "m_FadeInTime", 0.3f);
		});
	}

	static GameObject PlayerCreateMenu()
	{
		return Build.Prefab("playerCreateMenu", p =>
		{
			Build.Art(p, 450, 300);
			Build.Text("playerCreateText", p, "", 0, 110);
			Build.Text("playerCreateEnterNameText", p, "", 0, 60);
			// The name box is a text object with GuiInput added; PlayerCreateMenu gets a 250 width
			// limit and a 12 character limit.
			Build.Text("playerCreateBox", p, "", 0, 10).gameObject.AddComponent<GuiInput>();
			Build.Button("playerCancelBtn", p, -100, -90);
			Build.Button("playerCreateBtn", p, 100, -90);
			Build.Add<PlayerCreateMenu>(p, "m_MaxWidth", 250, "m_PlayerNameMaxLength", 12, "m_FadeInTime", 0.3f);
		});
	}

	public static GameObject SettingsMenu()
	{
		return Build.Prefab("settingsMenu", p =>
		{
			p.layer = Build.GuiLayer;
			Build.Art(p, 900, 650);
			Build.Text("settingsLabel", p, "", 0, 280);
			Build.Text("AudioDisabledInfo", p, "", 0, -200);
			Build.Button("profileMenuButtonOK", p, 120, -270);
			Build.Button("profileMenuButtonDefault", p, -120, -270);
			string[] sliders = { "profileMenuSettingsMusic", "profileMenuSettingsFX", "profileMenuSettingsVO", "profileMenuSettingsResolutions" };
			for (int i = 0; i < sliders.Length; i++)
			{
				// The slider rows sit 70 apart at y = 200, 130, 60 and -10.
				GameObject s = Build.Obj(sliders[i], p, 0, 200 - 70 * i);
				Build.Add<BoxCollider2D>(s).size = new Vector2(200, 30);
				Build.Text("label", s, "", -200, 0);
				Build.Add<FrameAssist>(Build.Art(Build.Obj("profileMenuSettingsSliderBtn", s), 16, 30).gameObject);
				// Only the fourth row, the resolutions slider, gets the Low/Wide/High labels at x
				// -100, 0 and 100. It is also the only one whose m_ResolutionSlider is true.
				if (i == 3)
					foreach (string l in new[] { "LowLabel", "WideLabel", "HighLabel" })
						Build.Text(l, s, "", l == "LowLabel" ? -100 : l == "WideLabel" ? 0 : 100, -25);
				Build.Add<SettingsSlider>(s, "m_SliderSizeX", 200f, "m_SliderCenterX", 0f, "m_ResolutionSlider", i == 3);
			}
			string[] switches = { "profileMenuSettingsMusicMute", "profileMenuSettingsFXMute", "profileMenuSettingsVOMute", "profileMenuSettingsTutorials", "profileMenuSettingsProgressBars", "profileMenuSettingsFullscreen" };
			for (int i = 0; i < switches.Length; i++)
			{
				// The three mute switches sit at x 320 on the same rows as the three volume
				// sliders. The other three share the row y -110 at x -250, 0 and 250.
				GameObject s = Build.Button(switches[i], p, i < 3 ? 320 : -250 + 250 * (i - 3), i < 3 ? 200 - 70 * i : -110, 40, 40);
				Build.Art(Build.Obj("profileMenuSwitchTick", s), 30, 30);
				s.AddComponent<SettingsSwitchButton>();
			}
			Build.Add<SettingsMenu>(p, "m_FadeInTime", 0.3f);
		});
	}

	static GameObject CreditsMenu()
	{
		return Build.Prefab("creditsMenu", p =>
		{
			Build.Art(p, 700, 500);
			Build.Text("creditsText", p, "", 0, 60);
			Build.Button("creditsClose", p, 0, -200);
			Build.Add<CreditsMenu>(p, "m_TextWidth", 600f);
		});
	}

	// ---- level map ----

	static void LevelMenu()
	{
		Build.Cameras();
		GameObject root = Build.Obj("levelMenu");
		GameObject menu = Build.Obj("levelMenuButtons", root);
		string[] buttons = { "levelMainMenuButton", "levelVillaButton", "levelTrophiesButton", "levelBackButton", "levelPlayButton" };
		for (int i = 0; i < buttons.Length; i++)
			Build.Button(buttons[i], menu, -800 + 400 * i, -480, 180, 50);
		GameObject info = Build.Obj("levelInfo", root, 0, 300);
		Build.Art(info, 300, 120);
		foreach (string t in new[] { "title", "subtitle", "score" })
			Build.Text(t, info, "", 0, t == "title" ? 40 : t == "subtitle" ? 10 : -30);
		LevelInfo levelInfo = Build.Add<LevelInfo>(info, "m_ScoreMobileFont", new Font());
		GameObject regionInfo = Build.Obj("regionInfo", root, 0, 300);
		Build.Art(regionInfo, 300, 80);
		Build.Text("title", regionInfo, "", 0, 15);
		Build.Text("levelsCount", regionInfo, "", 0, -15);
		GameObject indicator = Build.Obj("levelIndicator", root);
		Build.Art(indicator, 40, 40);
		LevelIndicator levelIndicator = Build.Add<LevelIndicator>(indicator, "m_Offset", new Vector3(0, 50, 0), "Min", 0.9f, "Max", 1.1f, "Time", 0.5f);
		// The first region of the map: the levels of the data whose id starts with "a".
		LevelMenu.Region region = new LevelMenu.Region();
		region.Button = Build.Button("regionA", root, -300, 0, 200, 200, null, true);
		region.Minimap = Build.Art(Build.Obj("RegionA", root, -300, 0), 200, 200).gameObject;
		region.Map = Build.Obj("RegionA", root); // the same name as the minimap (LevelMenu names the region's ambient sound after Map.name)
		// The map starts inactive, while the minimap of the same name stays visible.
		region.Map.SetActive(false);
		GameObject levels = Build.Obj("levels", region.Map);
		int n = 0;
		foreach (DataLoader.Row row in DataLoader.Load("levels.tsv"))
			if (row["Id"].StartsWith("a"))
			{
				// Only ids starting with "a" become buttons, placed 150 apart from x -450 in table
				// order.
				GameObject b = Build.Button("levelBtn" + row["Id"], levels, -450 + 150 * n++, 0, 64, 64, null, true);
				// The "region" value matches the Map object's name, "RegionA".
				b.AddComponent<DynamicFields>().Fields.Add(new DynamicFields.Field { Name = "region", Value = "RegionA" });
				b.AddComponent<LevelButton>();
			}
		region.Memorial = Build.Art(Build.Obj("memorialA", root, -300, -150), 60, 60).gameObject;
		Build.Obj("particleSpot", region.Memorial);
		region.Memorial.SetActive(false);
		GameObject blur = Build.Art(Build.Obj("blur", root), 1920, 1080).gameObject, glass = Build.Art(Build.Obj("blurGlass", root), 300, 300).gameObject;
		blur.SetActive(false);
		glass.SetActive(false);
		Tutorial tutorial = Tutorial(Build.Obj("tutorial", root, 0, -250)).GetComponent<Tutorial>();
		Sprite node = Build.Sprite(64, 64);
		// A single blank sprite fills all four slots, and the same array serves as the gold,
		// silver and bronze nodes.
		Sprite[] nodes = { node, node, node, node };
		Build.Add<LevelMenu>(root, "m_levelMenuButtons", menu.transform, "m_levelIndicator", levelIndicator, "m_LevelInfo", levelInfo,
			"m_Regions", new[] { region }, "m_GoldNode", nodes, "m_SilverNode", nodes, "m_BronzeNode", nodes,
			"m_LevelRewardBonusPrefab", LevelReward("levelRewardBonus"), "m_LevelRewardDevPrefab", LevelReward("levelRewardDev"),
			"m_UnlockParticlesPrefab", Build.Prefab("levelUnlockParticles", p => { p.AddComponent<ParticleSystem>(); p.AddComponent<LevelUnlockParticles>(); }),
			"m_Blur", blur, "m_BlurGlass", glass, "m_Tutorial", tutorial, "m_ConfirmMenuPrefab", ConfirmMenu());
	}

	static GameObject LevelReward(string name)
	{
		return Build.Prefab(name, p =>
		{
			Build.Art(p, 20, 20);
			Build.Art(Build.Obj("levelBonusReward", p), 20, 20);
			// FrameAssist is added before LevelReward on the prefab root.
			p.AddComponent<FrameAssist>();
			p.AddComponent<LevelReward>();
		});
	}

	// ---- trophies ----

	public static void TrophyMenu()
	{
		Build.Cameras();
		GameObject root = Build.Obj("trophyMenu");
		Build.Button("trophyMapButton", root, -800, 480);
		Build.Text("trophyText", root, "", 0, 480);
		GameObject trophies = Build.Obj("trophies", root, -720, 380);
		int i = 0;
		foreach (DataLoader.Row row in DataLoader.Load("balance_trophies.tsv"))
		{
			// The trophies fill rows of ten, 160 apart across and 110 down; the fourteenth (i =
			// 13) sits at (480, -110) relative to "trophies".
			GameObject t = Build.Button(row["Id"], trophies, 160 * (i % 10), -110 * (i / 10), 64, 64, null);
			t.AddComponent<TrophyAward>();
			i++;
		}
		GameObject desc = Build.Obj("trophyDesc", root);
		Build.Art(desc, 360, 160);
		foreach (string n in new[] { "trophyDescTitle", "trophyDescWhatFor", "trophyDescNextUnlock" })
			Build.Text(n, desc, "", 0, n == "trophyDescTitle" ? 50 : n == "trophyDescWhatFor" ? 10 : -30);
		GameObject bar = Build.Obj("trophyBar", desc, 0, -60);
		Build.Art(Build.Obj("trophyGold", bar), 200, 10);
		Build.Text("trophyBarText", bar);
		// All three line lengths are 320, which fits inside the 360 wide description art.
		Build.Add<TrophyDesc>(desc, "m_Bar", bar.transform, "m_TitleLineLength", 320f, "m_WhatForLineLength", 320f, "m_UnlockLineLength", 320f);
		root.AddComponent<TrophyMenu>();
	}

	// ---- villa ----

	static void VillaMenu()
	{
		Build.Cameras();
		Villa(null);
		// The clouds span the full 1920 width at the top of the view.
		Build.Add<VillaClouds>(Build.Art(Build.Obj("villaClouds", null, 0, 400), 1920, 200).gameObject, "m_Speed", 0.02f);
		// These are live copies, not prefabs, renamed to the names the scripts look up.
		Scene(LevelA01.DialogueMenuPrefab(), "dialogueMenu");
		Scene(LevelA01.TrophyPrefab(), "ingameTrophy");
		GameObject root = Build.Obj("villaGui");
		GameObject summary = Build.Obj("villaSummaryWindow", root, -700, 420);
		Build.Art(summary, 400, 160);
		string[] texts = { "villaPlayerName", "villaMoney", "villaPlayerMoney", "villaPlayerReadiness" };
		for (int i = 0; i < texts.Length; i++)
			Build.Text(texts[i], summary, "", i == 2 ? 100 : 0, 50 - 35 * i + (i > 1 ? 35 : 0));
		summary.AddComponent<VillaSummary>();
		GameObject fix = Build.Obj("villaFixWindow", root, 0, 300);
		Build.Art(fix, 300, 120);
		Build.Button("villaIconBuy", fix, -60, -30, 60, 40, null);
		Build.Button("villaIconProblem", fix, 60, -30, 60, 40, null);
		Build.Text("villaUpgradeName", fix, "", 0, 40);
		Build.Text("villaUpgradeCost", fix, "", 0, 10);
		GameObject frame = Build.Obj("villaUpgradeFrame", fix);
		// Each of the eight frame pieces gets its own green and red sprites.
		foreach (string d in new[] { "N", "E", "S", "W", "NE", "NW", "SE", "SW" })
			Build.Add<VillaFrame>(Build.Art(Build.Obj("villaFrame" + d, frame), 20, 20).gameObject, "m_green", Build.Sprite(20, 20), "m_red", Build.Sprite(20, 20));
		Build.Add<VillaFixWindow>(fix, "m_FadeTime", 0.3f);
		string[] buttons = { "villaMapButton", "villaStoreButton", "villaBackButton" };
		for (int i = 0; i < buttons.Length; i++)
			Build.Button(buttons[i], root, -800 + 400 * i, -480, 180, 50);
		Build.Art(Build.Obj("villaCurtain", root), 1920, 1080);
		Build.Art(Build.Obj("villaOutroSplash", root), 800, 400);
		GameObject bar = Build.Obj("villaReadinessBar", summary, 0, -70);
		// The readiness bar is a child of the summary window, 70 below its centre.
		Build.Add<WeddingReadinessBar>(bar, "m_Label", Build.Text("label", bar));
		Build.Add<VillaGui>(root, "m_VillaUpgradeBuyButtonPrefab", Build.Prefab("villaBuyButton", p =>
			{
				// The frames from the button's FrameAssist fill all three sprite sets of the buy
				// button.
				Sprite[] f = Build.MakeButton<VillaUpgradeBuyButton>(p, 60, 60, null).GetComponent<FrameAssist>().Frames;
				Build.Set(p.GetComponent<VillaUpgradeBuyButton>(), "m_BuySprites", f, "m_ChangeSprites", f, "m_ProblemSprites", f);
			}),
			"m_VillaUpgradeChoiceMenuPefab", LevelA01.ChoiceMenuPrefab(), "m_TutorialPrefab", TutorialPrefab(), "m_ConfirmMenuPrefab", ConfirmMenu());
	}

	// A live copy of a prefab under the scene name the scripts find it by.
	static GameObject Scene(GameObject prefab, string name)
	{
		// Object here is UnityEngine.Object; the copy is cast back to GameObject before it is
		// renamed.
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = name;
		return go;
	}
}
