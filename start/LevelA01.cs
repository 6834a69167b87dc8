// The level scenes: the in-game HUD every level shares (BuildLevelBase) and the first level a01
// (BuildA01), with blank placeholder art. Level content sits on a grid of fields, Cell pixels
// apart; a field is 64 pixels wide, so each overlaps its eight neighbours (Field.Awake).
// Tests build small levels of their own from AddFields/AddField, AddHome and AddObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class LevelA01
{
	public const float Cell = 60;
	const int Gui = Build.GuiLayer;

	// The scene "a01".
	public static void Scene()
	{
		BuildLevelBase();
		BuildA01();
	}

	// The cameras, GameWorld and the tagged IngameMenu with every prefab it and the level
	// objects instantiate. Build this before the fields: Field.Awake reads GameWorld.Instance.
	public static IngameMenu BuildLevelBase()
	{
		Build.Cameras(true);
		GameObject menu = Build.Obj("IngameMenu");
		menu.tag = "IngameMenu";
		Build.Obj("GameWorld").AddComponent<GameWorld>();
		GameObject fx = P("fx", 0, "ParticleSystem", "");
		return Build.Add<IngameMenu>(menu,
			"m_ResFramePrefab", P("resFrame", Gui, "S,F,GuiBehavior,ResFrame", "label[T];resRedFrame[S,F,GuiBehavior]"),
			"m_ResFramesPosition", new Vector2(0, 350),
			"m_CostTooltipPrefab", P("costTooltip", Gui, "CostTooltip", "title[T];cost[T];gain[T];problem[T]",
				"m_BackgroundGreenPrefab", P("tooltipGreen", Gui, "S,GuiResizable", ""),
				"m_BackgroundRedPrefab", P("tooltipRed", Gui, "S,GuiResizable", ""),
				"m_ResourcePrefab", P("tooltipResource", Gui, "S,F,GuiBehavior", "label[T]")),
			"m_IndicatorPrefab", P("indicator", 0, "S,Indicator", "", "m_GreenColor", Color.green, "m_YellowColor", Color.yellow, "m_RedColor", Color.red),
			"m_ChoiceMenuPrefab", ChoiceMenuPrefab(),
			"m_GoalMenuPrefab", P("goalMenu", Gui, "S,GoalMenu,GuiBehavior,GuiResponsive,GuiResizable",
				"label[T];background[S];goal[S,F,P,GuiBehavior,GuiResponsive]{label[T];dot[S]};ornamentL[S];ornamentR[S]",
				"m_Anchor", GuiResponsive.Anchor.TopLeft, "m_Offset", new Vector2(100, 30), "goal/m_Anchor", GuiResponsive.Anchor.TopLeft,
				"m_GoalMobileFont", new Font(),
				"m_GoalBonusPrefab", P("goalBonus", Gui, "S,P,GoalBonus,GuiBehavior,GuiResizable,GuiResponsive", "label[T];background[S];dot[S,GuiBehavior]",
					"m_Anchor", GuiResponsive.Anchor.Top, "m_BonusMobileFont", new Font())),
			"m_GoalPrefab", P("goalLine", Gui, "Goal", "point[S];cross[S];label[T]"),
			"m_ClockPrefab", P("clock", Gui, "Clock,GuiResponsive", "label[T]", "m_Anchor", GuiResponsive.Anchor.TopRight, "m_Offset", new Vector2(-100, 30)),
			"m_ScorePrefab", P("score", Gui, "S,GuiBehavior,Score,GuiResponsive", "label[T]", "m_Anchor", GuiResponsive.Anchor.TopRight, "m_Offset", new Vector2(-100, 80)),
			"m_ResourceImage", P("resourceImage", 0, "S,F,ResourceImage", "label[T]"),
			"m_ChainTickPrefab", P("chainTick", 0, "S,F", ""),
			"m_BriefingMenuPrefab", P("briefingMenu", Gui, "S,BriefingMenu", "briefingOk[B]@0,-150",
				"m_FirstRowPosition", new Vector2(0, 80),
				"m_BriefGoalPrefab", P("briefGoal", Gui, "S,BriefGoal", "briefGoalText[T];cross[S]",
					"m_CompleteSprite", Build.Sprite(), "m_IncompleteSprite", Build.Sprite())),
			"m_DialogueMenuPrefab", DialogueMenuPrefab(),
			"m_SummaryMenuPrefab", P("summaryMenu", Gui, "S,SummaryMenu",
				Repeat("{0}[S,SummaryReward]{{summaryRewardText[T];summaryRewardAmountText[T]}}", "summaryTime", "summaryReward1", "summaryReward2", "summaryReward3", "summaryRewardTotal", "summaryRewardFunds")
				+ "summaryAward[S];summaryRibbon[S];summaryOrnament[S];summaryBravoText[T];summaryTypeText[T];summarySuccessText[T];summaryContinueButton[B]@150,-250;summaryRestartButton[B]@-150,-250",
				"m_Awards", new[] { Build.Sprite(), Build.Sprite() }, "m_SummaryRewardEffectPrefab", fx, "m_SummaryLineEffectPrefab", fx,
				"m_SummaryBlendTime", 0.3f, "m_ComponentsBlendTime", 0.2f, "m_LevelScoreCounterSpeed", 1f, "m_TimeBonusCounterSpeed", 1f,
				"m_ResBonusCounterSpeed", 1f, "m_TotalScoreCounterSpeed", 1f, "m_TotalFundsCounterSpeed", 1f),
			"m_StoryMenuPrefab", P("storyMenu", Gui, "S,StoryMenu", "storyButton[B]@0,-200;storyDiscoveryText[T];storyMysteryText[T];storyPhoto[S]",
				"m_Heads", new List<Sprite> { Build.Sprite(), Build.Sprite() }),
			"m_IngameSubtitlesPrefab", P("ingameSubtitles", Gui, "IngameSubtitles", "ingameProblemMid[S];ingameProblemE[S];ingameProblemW[S];text[T]",
				"m_SubtitlePosition", new Vector2(0, -250), "m_FadeInTime", 0.3f, "m_FadeOutTime", 0.3f, "m_FadeOutDelay", 2f),
			"m_MenuButtonPrefab", P("menuButton", Gui, "b,MenuButton,GuiResponsive", "", "m_Anchor", GuiResponsive.Anchor.BottomLeft, "m_Offset", new Vector2(80, -40),
				"m_PauseMenuPrefab", P("pauseMenu", Gui, "S,C,PauseMenu", Repeat("pauseButton{0}[B]@0,{2}", "MainMenu", "Map", "Settings", "Restart", "Resume"),
					"m_FadeInTime", 0.3f, "m_ConfirmMenuPrefab", Scenes.ConfirmMenu(), "m_SettingsMenuPrefab", Scenes.SettingsMenu())),
			"m_TutorialPrefab", Scenes.TutorialPrefab(),
			"m_BonusMenuPrefab", Build.Prefab("bonusMenu", BonusColumn),
			"m_TrophyPrefab", TrophyPrefab(),
			"m_GoalEffectPrefab", fx, "m_GoalStarsPrefab", fx, "m_FireworksPrefab", fx, "m_UpgradeBigFxPrefab", fx, "m_UpgradeFxPrefab", fx,
			"m_finishButtonPrefab", P("finishButton", 0, "B", "", "m_SortingOrder", 1000),
			"m_ProgressBarPrefab", P("progressBar", 0, "S,ProgressBar", "GoldenBar[S]", "m_GoldenBarWidth", 40),
			"m_PathIndicatorPrefab", P("pathIndicator", 0, "PathIndicator", "", "m_PathDotPrefab", P("pathDot", 0, "S,PathDot", "")),
			"m_FadeObjectPrefab", P("fadeObject", 0, "S,LevelObject,FadingObject", ""),
			"m_SpawnResDist", 40f, "m_SpawnResFadeIn", 0.2f, "m_SpawnResVisible", 0.6f, "m_SpawnResFadeOut", 0.2f, "m_SummaryMenuFadeInDelay", 2f);
	}

	// The popups the villa scene uses too.
	public static GameObject ChoiceMenuPrefab()
	{
		return P("choiceMenu", Gui, "ChoiceMenu", Repeat("choice{0}[S,F,P,GuiBehavior]@{1},0{{icon[S,F]}}", 4));
	}

	public static GameObject DialogueMenuPrefab()
	{
		return P("dialogueMenu", Gui, "C,DialogueMenu",
			"characterLeft[S];characterRight[S];dialogueUp[S];dialogueDown[S];" + Repeat("fieldFor{0}[S]{{nameFor{0}[T];textFor{0}[T];continueFor{0}[T]}}", "Left", "Right") + "button[B]@500,-300");
	}

	public static GameObject TrophyPrefab()
	{
		return P("ingameTrophy", Gui, "S,IngameTrophy", "trophyIcon[S,F];trophyDescTitle[T];trophyDescWhatFor[T]",
			"m_FadeTime", 0.3f, "m_TrophyVisibleTime", 2f, "m_TitleLength", 300f, "m_WhatForLength", 300f);
	}

	// The bonus column: the tooltip and one hidden button per bonus of the balance table,
	// named as Tutorial.cs finds them ("bonusFastRunButton").
	static void BonusColumn(GameObject p)
	{
		p.layer = Gui;
		string[] names = { "fastRun", "fastWork", "fastStand", "timeHalt", "halfPrice", "addOneRes", "doubleCoins", "addOneWorker" };
		Tree(p, "bonusTooltip[BonusTooltip]{bonusTooltipTitle[T];bonusTooltipDesc[T]};"
			+ Repeat("bonus{3}Button[B,BonusButton,GuiResponsive]{{bonusButtonActive[S,F]}}", names));
		foreach (string n in names)
		{
			GameObject b = Kid(p, "bonus" + char.ToUpper(n[0]) + n.Substring(1) + "Button");
			Set(b, "m_BonusName", n, "m_Anchor", GuiResponsive.Anchor.Right);
			b.SetActive(false);
		}
		p.AddComponent<BonusMenu>();
		Set(p, "m_BtnPositionOffset", new Vector2(-60, 70), "m_BtnPositionOffsetPhone", new Vector2(-60, 70),
			"m_RespawnEffectPrefab", P("fx", 0, "ParticleSystem", ""), "m_ActivationEffectPrefab", P("fx", 0, "ParticleSystem", ""));
	}

	// ---- level content ----

	// a01 (with the extra names the a01 tutorial finds: toolRes1/2, Leafs3/4,
	// Coin1): the van with one worker on the left, resources above, work below, free rows between.
	public static void BuildA01()
	{
		AddFields(9, 5);
		AddHome("Van", 0, 2);
		string[] up = { "toolRes1", "toolRes2", "toolRes3", "toolRes4", "seedRes1", "seedRes2", "Coin1" };
		string[] down = { "Leafs1", "Leafs2", "Leafs3", "Leafs4", "PotAPlant1", "PotAPlant2", "PotAPlant3" };
		for (int i = 0; i < up.Length; i++)
		{
			if (up[i] == "Coin1")
				AddObject<Coin>(up[i], "Coin", i + 1, 3);
			else
				AddObject<Obstacle>(up[i], up[i].TrimEnd('1', '2', '3', '4'), i + 1, 3);
			if (down[i].StartsWith("Pot"))
				AddObject<Plant>(down[i], "flowerplant", i + 1, 1);
			else
				AddObject<Obstacle>(down[i], "Leafs", i + 1, 1);
		}
	}

	// Cell (0, 0) is 240 px left of and 280 px below the centre: the map keeps clear of the
	// tutorial panels (Tutorial.cs places them at the centre and at (-230, 105)).
	public static Vector3 At(int col, int row) { return new Vector3((col - 4) * Cell, (row - 4) * Cell - 40, 0); }

	// A grid cell "field<col>_<row>".
	public static Field AddField(int col, int row)
	{
		GameObject f = Build.Obj("field" + col + "_" + row, null, At(col, row).x, At(col, row).y);
		Build.Art(f);
		f.AddComponent<DynamicFields>();
		return f.AddComponent<Field>();
	}

	public static void AddFields(int cols, int rows)
	{
		for (int c = 0; c < cols; c++)
			for (int r = 0; r < rows; r++)
				AddField(c, r);
	}

	// A map object (T: Obstacle, Plant, Stand, ...) on the cell: frame 0 (dead, workable) or 1
	// (finished), a balance id and optional dynamic fields given as name, value pairs. Fields that
	// link objects (a stand's m_GeneratedResource) are the caller's: Build.Set(stand, ...).
	public static T AddObject<T>(string name, string balanceId, int col, int row, int frame = 0, params string[] dynamicFields) where T : ObjectBase
	{
		GameObject go = Build.Obj(name, null, At(col, row).x, At(col, row).y);
		Sprite dead = Build.Sprite(48, 48), done = Build.Sprite(48, 48);
		go.AddComponent<SpriteRenderer>().sprite = frame == 0 ? dead : done;
		Build.Set(go.AddComponent<FrameAssist>(), "m_Frames", new[] { dead, done }, "m_Frame", frame);
		go.AddComponent<LevelObject>().BalanceID = balanceId;
		DynamicFields d = go.AddComponent<DynamicFields>();
		for (int i = 0; i + 1 < dynamicFields.Length; i += 2)
			d.Fields.Add(new DynamicFields.Field { Name = dynamicFields[i], Value = dynamicFields[i + 1] });
		go.AddComponent<BoxCollider2D>();
		if (typeof(T) == typeof(Coin))
			go.AddComponent<Animator>();
		T obj = go.AddComponent<T>();
		// Stands, homes and crates show an icon (m_BuildIcon, m_UpgradeIcon, ...): one child serves all.
		GameObject icon = null;
		foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Icon"))
				f.SetValue(obj, icon ?? (icon = Build.Art(Build.Obj("icon", go), 16, 16).gameObject));
		return obj;
	}

	// A worker home (Van) with one worker, who appears on the home field's first neighbour.
	public static Van AddHome(string name, int col, int row)
	{
		Van van = AddObject<Van>(name, "Van", col, row, 1);
		van.gameObject.AddComponent<HomeObject>();
		van.m_spawnPrefab = WorkerPrefab();
		return van;
	}

	// The worker: Creature "worker" with the animations the creature and object code plays.
	public static GameObject WorkerPrefab()
	{
		return Build.Prefab("worker", p =>
		{
			Build.Art(p, 24, 40);
			p.AddComponent<Animator>();
			Build.Add<Creature>(p, "BalanceID", "worker", "Animations", new List<CreatureAnimation>(
				Array.ConvertAll(new[] { "General", "Run", "Work" }, n => new CreatureAnimation(n, new RuntimeAnimatorController { name = n }))));
			p.AddComponent<Worker>();
		});
	}

	// ---- the object tree notation ----
	// "name[Codes]@x,y{children};sibling..." builds children under a parent, each 1 nearer the
	// camera than its parent (in front for the clicks); components are added after the children.
	// Codes: S sprite, T text, F FrameAssist (5 frames), P polygon collider, C box collider,
	// B button (S, F, P, GuiBehavior, child "label"), b the same without GuiBehavior, anything
	// else a component type of the game or the engine.

	static GameObject P(string name, int layer, string codes, string children, params object[] fields)
	{
		return Build.Prefab(name, p =>
		{
			p.layer = layer;
			Tree(p, children);
			Comps(p, codes);
			Set(p, fields);
		});
	}

	static GameObject Tree(GameObject parent, string spec)
	{
		int i = 0;
		Parse(parent, spec, ref i);
		return parent;
	}

	static void Parse(GameObject parent, string s, ref int i)
	{
		while (i < s.Length && s[i] != '}')
		{
			int start = i;
			while (i < s.Length && "[@{;}".IndexOf(s[i]) < 0)
				i++;
			GameObject go = Build.Obj(s.Substring(start, i - start), parent);
			go.transform.localPosition = new Vector3(0, 0, -1);
			string codes = "";
			if (i < s.Length && s[i] == '[')
			{
				int end = s.IndexOf(']', i);
				codes = s.Substring(i + 1, end - i - 1);
				i = end + 1;
			}
			if (i < s.Length && s[i] == '@')
			{
				start = ++i;
				while (i < s.Length && "{;}".IndexOf(s[i]) < 0)
					i++;
				string[] xy = s.Substring(start, i - start).Split(',');
				go.transform.localPosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), -1);
			}
			if (i < s.Length && s[i] == '{')
			{
				i++;
				Parse(go, s, ref i);
				i++;
			}
			Comps(go, codes);
			if (i < s.Length && s[i] == ';')
				i++;
		}
	}

	static void Comps(GameObject go, string codes)
	{
		foreach (string c in codes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			switch (c)
			{
				case "S": Build.Art(go); break;
				case "T": go.AddComponent<TextMesh>().anchor = TextAnchor.MiddleCenter; break;
				case "F":
					Sprite s = Build.Art(go).sprite;
					Build.Set(go.AddComponent<FrameAssist>(), "m_Frames", new[] { s, s, s, s, s });
					break;
				case "P": go.AddComponent<PolygonCollider2D>(); break;
				case "C": go.AddComponent<BoxCollider2D>(); break;
				case "B":
				case "b":
					Comps(go, "F,P" + (c == "B" ? ",GuiBehavior" : ""));
					Build.Text("label", go);
					break;
				default:
					Type t = typeof(IngameMenu).Assembly.GetType(c) ?? typeof(IngameMenu).Assembly.GetType("UnityEngine." + c);
					go.AddComponent(t);
					break;
			}
	}

	// Sets fields by name on whichever component of the object has them; "child/m_Field" sets
	// it on a child.
	static void Set(GameObject go, params object[] fields)
	{
		for (int i = 0; i + 1 < fields.Length; i += 2)
		{
			string name = (string)fields[i];
			GameObject target = go;
			int slash = name.LastIndexOf('/');
			if (slash >= 0)
			{
				target = Kid(go, name.Substring(0, slash));
				name = name.Substring(slash + 1);
			}
			Component c = Array.Find(target.GetComponents<Component>(), x => Has(x.GetType(), name));
			if (c == null)
				throw new MissingFieldException(target.name, name);
			Build.Set(c, name, fields[i + 1]);
		}
	}

	static bool Has(Type t, string field)
	{
		for (; t != null; t = t.BaseType)
			if (t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null)
				return true;
		return false;
	}

	static GameObject Kid(GameObject go, string path)
	{
		foreach (string n in path.Split('/'))
			go = go.transform.FindChild(n).gameObject;
		return go;
	}

	// The pattern once per name, joined by ';': {0} the name, {1} its x (100 apart), {2} its y
	// (60 apart, downward), {3} the name capitalised.
	static string Repeat(string pattern, params string[] names)
	{
		string s = "";
		for (int i = 0; i < names.Length; i++)
			s += string.Format(pattern, names[i], i * 100 - 150, 120 - i * 60, char.ToUpper(names[i][0]) + names[i].Substring(1)) + ";";
		return s;
	}

	static string Repeat(string pattern, int count)
	{
		string[] names = new string[count];
		for (int i = 0; i < count; i++)
			names[i] = (i + 1).ToString();
		return Repeat(pattern, names);
	}
}
