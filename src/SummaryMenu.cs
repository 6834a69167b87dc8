/*
 * Drives the end-of-level summary panel: prepareAndSaveSummary first computes the level score,
 * bonuses and total, writes completion, unlocks, funds and trophy progress into the profile, and
 * saves it; the show coroutine then reveals the panel step by step. The six SummaryReward lines
 * found in Start are filled by setUpLayout and counted up in a fixed order, with m_CurrentReward
 * marking how far the sequence has got. A click or touch during show stops it, and instantShow
 * jumps every remaining part to its final state. The continue and replay buttons become clickable
 * only once showButtons runs, and they then route to the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SummaryMenu : MonoBehaviour
{
	/// <summary>
	/// Points per whole second left; setUp multiplies the floored TimeLeft by this.
	/// </summary>
	public int m_TimeBonus = 0;
	/// <summary>
	/// Multiplier applied to the summed non-cash resources left; cash is added without it.
	/// </summary>
	public int m_ResBonus = 0;
	
	public float m_SummaryBlendTime;
	public float m_ComponentsBlendTime;
	
	public Vector2 m_initPosition;
	
	/// <summary>
	/// Each counter speed is the longest time, in seconds, that SummaryReward.startCounter lets a
	/// count take; smaller differences count at 100 units per second instead.
	/// </summary>
	public float m_LevelScoreCounterSpeed;
	public float m_TimeBonusCounterSpeed;
	public float m_ResBonusCounterSpeed;
	public float m_TotalScoreCounterSpeed;
	public float m_TotalFundsCounterSpeed;
	
	/// <summary>
	/// Index 0 is the sprite for a silver result and index 1 for a plain completion; the gold and
	/// coin-frenzy cases keep whatever sprite the award already has.
	/// </summary>
	public Sprite[] m_Awards;
	
	public Object m_SummaryRewardEffectPrefab;
	public Object m_SummaryLineEffectPrefab;
	
	private int m_TotalScore;
	private int m_LevelScore;
	
	private int m_ResourceLeftBonus = 0;
	private int m_TimeLeftBonus = 0;
	/// <summary>
	/// Funds before this level's reward was added, so the last counter can run from the old amount
	/// to the new one.
	/// </summary>
	private int m_LastVillaMoneyAmount;
	
	private bool m_IsFullyShown = false;
	private bool m_IsShowing = false;
	
	private SummaryReward[] m_Rewards;
	/// <summary>
	/// Index of the reward line the show coroutine has reached; instantShow uses it to decide which
	/// lines, and whether the awards and bravo steps, still need showing.
	/// </summary>
	private int m_CurrentReward;
	private bool m_IsTitleShown;
	private bool m_AreButtonShown;
	
	private float m_CompletionTime = 0.0f;
	private bool m_IsSilverTime = false;
	private bool m_IsGoldTime = false;
	private bool m_IsBonusCompleted = false;
	private float m_TimeLeft = 0.0f;
	
	void Start()
	{	
		// Everything starts invisible and unclickable; show and showButtons enable each part as it
		// appears.
		hideComponents();
		
		// Order matters: show and instantShow address lines by index, 0 time, 1 level score, 2
		// time bonus, 3 resource bonus, 4 total, 5 funds.
		m_Rewards = new SummaryReward[6];
		m_Rewards[0] = gameObject.transform.FindChild("summaryTime").GetComponent<SummaryReward>();
		m_Rewards[1] = gameObject.transform.FindChild("summaryReward1").GetComponent<SummaryReward>();
		m_Rewards[2] = gameObject.transform.FindChild("summaryReward2").GetComponent<SummaryReward>();
		m_Rewards[3] = gameObject.transform.FindChild("summaryReward3").GetComponent<SummaryReward>();
		m_Rewards[4] = gameObject.transform.FindChild("summaryRewardTotal").GetComponent<SummaryReward>();
		m_Rewards[5] = gameObject.transform.FindChild("summaryRewardFunds").GetComponent<SummaryReward>();
		
		m_IsTitleShown = false;
		m_AreButtonShown = false;
		
		m_TotalScore = 0;
		m_ResourceLeftBonus = 0;
		m_TimeLeftBonus = 0;
		
		m_IsShowing = false;
		m_IsFullyShown = false;

		m_CompletionTime = 0f;
		m_IsSilverTime = false;
		m_IsGoldTime = false;
		m_IsBonusCompleted = false;
		m_TimeLeft = 0f;
	}
	
	void Update()
	{
		if (m_IsShowing)
		{
			// Any mouse release or any active touch skips the animation.
			if(Input.GetMouseButtonUp(0) || Input.touchCount > 0)
			{	
				// Stopping by name only halts show if it was started with StartCoroutine using the
				// string name.
				StopCoroutine("show");
				instantShow();
			}
		}
	}
	
	/// <summary>
	/// Computes the scores and writes all completion results into the profile data. It must run
	/// before setUpLayout, which reads m_TotalScore, m_IsGoldTime and the still unchanged
	/// BestLevelScore; the caller saves afterwards.
	/// </summary>
	private void setUp()
	{
		LevelManager.LevelData currentLevel = Singleton<LevelManager>.Instance.CurrentLevel;
		ResourceManager rm = Singleton<ResourceManager>.Instance;
		
		// calc level score
		float goldBonus = currentLevel.RewardGold;
		float silverBonus = currentLevel.RewardSilver;
		int bonusBonus = currentLevel.RewardBonus;
		// just read the score number directly
		int scoreNumber = (int)GameWorld.Instance.ScoreNumber;
		int levelScore = scoreNumber;
		
		// One second is taken off the game time, and the result is clamped at zero.
		m_CompletionTime = GameWorld.Instance.GameTime - 1f;
		if(m_CompletionTime < 0f)
		{
			m_CompletionTime = 0f;
		}
		Clock clock = IngameMenu.Instance.Clock;
		m_IsGoldTime = clock.LevelTimeState == Clock.ELevelTimeState.Gold;
		// Silver counts for any time state ordered at or above NoTimeBonus in the enum.
		m_IsSilverTime = clock.LevelTimeState >= Clock.ELevelTimeState.NoTimeBonus;
		m_IsBonusCompleted = BonusDesignGoals.CurrentResult() == BonusResult.Complete;
		m_TimeLeft = GameWorld.Instance.TimeLeft;
		
		// Under coin frenzy both time tiers count as reached for saving and display, but no tier
		// or bonus-design points are added to the score.
		if(GameWorld.Instance.CoinFrenzy)
		{
			m_IsSilverTime = true;
			m_IsGoldTime = true;
		}
		else
		{
			// Both multipliers use the raw score: with 1000 points, silver 0.2 and gold 0.3, the
			// level score becomes 1000 + 200 + 300 = 1500, before any bonus-design amount.
			if(m_IsSilverTime)
			{
				levelScore += Mathf.CeilToInt(silverBonus * scoreNumber);
				if(m_IsGoldTime)
				{
					levelScore += Mathf.CeilToInt(goldBonus * scoreNumber);
				}
			}
			
			if(m_IsBonusCompleted)
			{
				levelScore += bonusBonus;
			}
		}
		
		// save level score
		m_LevelScore = levelScore;
		
		// Only whole seconds count: 12.7 s left with m_TimeBonus 5 gives 12 * 5 = 60; a negative
		// result is clamped to zero.
		int timeBonus = Mathf.FloorToInt(m_TimeLeft) * m_TimeBonus;
		if(timeBonus < 0)
		{
			timeBonus = 0;
		}
		
		int resAfterMult = 0;
		// Sums every resource type whose enum value is below Cash, so Cash must stay after them in
		// ResourceType.
		for(int i = 0; i < (int)ResourceType.Cash; i++)
		{
			resAfterMult	+= rm.GetResource((ResourceType) i);
		}
		
		// For example, 3 and 4 units left with m_ResBonus 10 and 25 cash give (3 + 4) * 10 + 25 =
		// 95.
		resAfterMult *= m_ResBonus;
		resAfterMult += rm.GetResource(ResourceType.Cash);
			
		if(resAfterMult < 0)
		{
			resAfterMult = 0;
		}
	
		// save the bonuses
		levelScore += timeBonus + resAfterMult;
		
		m_TimeLeftBonus = timeBonus;
		m_ResourceLeftBonus = resAfterMult;

		// save the total score
		m_TotalScore = levelScore;
		
		SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
		SaveData.ProfileLevelData levelData = saveData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
		LevelManager.LevelData thisLevelData = Singleton<LevelManager>.Instance.CurrentLevel;
		
		// Captured before setUpLayout adds this run's funds.
		m_LastVillaMoneyAmount = saveData.VillaMoneyAmount;
		
		// Checked before LevelCompleted is set below, so the special-level count rises only on the
		// first completion; tiers unlock exactly at counts 1, 3 and 5.
		if(Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "Special" && !levelData.LevelCompleted)
		{
			saveData.TrophySpecialLevelCount += 1;
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealSpecials", 1);
			switch(saveData.TrophySpecialLevelCount)
			{
				case 1:
					saveData.UnlockTrophy("trophyRealSpecials", 1);
					break;
				case 3:
					saveData.UnlockTrophy("trophyRealSpecials", 2);
				break;
				case 5:
					saveData.UnlockTrophy("trophyRealSpecials", 3);
				break;
			}
		}
		
		// save game data
		levelData.LevelCompleted = true;
		
		// unlok next level
		string nextlevelid = thisLevelData.Next;
		// Completing a level always unlocks the level named by Next and flags it as just unlocked;
		// only non-special levels also make it the selected level.
		SaveData.ProfileLevelData nextLevelData = saveData.GetLevelData(nextlevelid);
		nextLevelData.LevelUnlocked = true;
		nextLevelData.LevelJustUnlocked = true;
		
		if(thisLevelData.SpecialValue != "Special")
		{
			// select next level
			saveData.SelectedLevel = nextlevelid;
		}
		
		// best time
		if(m_CompletionTime < levelData.BestCompletionTime)
		{
			// The best time only ever decreases.
			levelData.BestCompletionTime = m_CompletionTime;
		}
		
		if(m_IsSilverTime && !levelData.SilverRewardEarned)
		{
			levelData.SilverRewardEarned = true;	
		}

		// Gold trophy progress counts only the first gold on a level and never under coin frenzy;
		// ids starting with "x" feed a separate count whose top tier unlocks once it reaches 9.
		if(m_IsGoldTime && !levelData.GoldRewardEarned)
		{
			levelData.GoldRewardEarned = true;

			if(!GameWorld.Instance.CoinFrenzy)
			{
				if(!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
				{
					saveData.TrophyGoldCount += 1;
					Singleton<SocialManager>.Instance.ReportAchievement("trophyRealGoldTimes", 1);

					// Tiers unlock only when the count equals exactly 10, 23 or 46.
					switch(saveData.TrophyGoldCount)
					{
						case 10:
							saveData.UnlockTrophy("trophyRealGoldTimes", 1);
							break;
						case 23:
							saveData.UnlockTrophy("trophyRealGoldTimes", 2);
						break;
						case 46:
							saveData.UnlockTrophy("trophyRealGoldTimes", 3);
						break;
					}
				}
				else
				{
					saveData.TrophyCEGoldCount += 1;
					Singleton<SocialManager>.Instance.ReportAchievement("trophyCEGoldTimes", 1);

					if(saveData.TrophyCEGoldCount >= 9)
					{
						saveData.UnlockTrophy("trophyCEGoldTimes", 3);
					}
				}
			}
		}
		
		// Same pattern for bonus design goals: first completion per level only, tiers at exactly
		// 5, 20 and 40, or the separate count's top tier at exactly 7.
		if(m_IsBonusCompleted && !levelData.BonusRewardEarned)
		{
			levelData.BonusRewardEarned = true;
			
			if(!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
			{
				saveData.TrophyBonusCount += 1;
				Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBonusDesign", 1);

				switch(saveData.TrophyBonusCount)
				{
					case 5:
						saveData.UnlockTrophy("trophyRealBonusDesign", 1);
						break;
					case 20:
						saveData.UnlockTrophy("trophyRealBonusDesign", 2);
					break;
					case 40:
						saveData.UnlockTrophy("trophyRealBonusDesign", 3);
					break;
				}
			}
			else
			{
				saveData.TrophyCEBonusCount += 1;
				Singleton<SocialManager>.Instance.ReportAchievement("trophyCEBonusDesign", 1);

				if(saveData.TrophyCEBonusCount == 7)
				{
					saveData.UnlockTrophy("trophyCEBonusDesign", 3);
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the panel texts from setUp's results, applies the best-score and developer-score
	/// rewards to the profile, wires the buttons and configures each reward line;
	/// prepareAndSaveSummary saves these profile changes.
	/// </summary>
	private void setUpLayout()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		LevelManager.LevelData currentLevelData = Singleton<LevelManager>.Instance.CurrentLevel;
		
		//sumary type
		Transform sumaryAwardTransform = gameObject.transform.FindChild("summaryAward");
		Transform summaryTypeTextTransform = gameObject.transform.FindChild("summaryTypeText");
		
		// Coin frenzy and gold share the gold text; neither branch sets the award sprite.
		if(GameWorld.Instance.CoinFrenzy)
		{
			summaryTypeTextTransform.GetComponent<TextMesh>().text = lang.GetText("summaryGoldTime");
		}
		else if(m_IsGoldTime)
		{
			summaryTypeTextTransform.GetComponent<TextMesh>().text = lang.GetText("summaryGoldTime");
		}
		else if(m_IsSilverTime)
		{
			sumaryAwardTransform.GetComponent<SpriteRenderer>().sprite = m_Awards[0];
			summaryTypeTextTransform.GetComponent<TextMesh>().text = lang.GetText("summarySilverTime");
		} 
		else 
		{
			sumaryAwardTransform.GetComponent<SpriteRenderer>().sprite = m_Awards[1];
			summaryTypeTextTransform.GetComponent<TextMesh>().text = lang.GetText("summaryChapterCompleted");
		}                  
		
		//summary Bravo
		SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
		SaveData.ProfileLevelData levelData = saveData.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
		int bestScore = levelData.BestLevelScore;
		
		Transform summaryBravoTransform = gameObject.transform.FindChild("summaryBravoText");
		// The developer score counts only with a gold time; its trophy and its funds apply once
		// per level, when DevScoreBeaten is first set.
		if(m_TotalScore > currentLevelData.DevScore && m_IsGoldTime)
		{
			summaryBravoTransform.GetComponent<TextMesh>().text = lang.GetText("summaryDevScoreBeaten");
			if(!levelData.DevScoreBeaten)
			{
				levelData.DevScoreBeaten = true;
				if(!Singleton<LevelManager>.Instance.LevelID.StartsWith("x"))
				{
					saveData.TrophyDevRecordCount += 1;
					Singleton<SocialManager>.Instance.ReportAchievement("trophyRealDevScore", 1);

					switch(saveData.TrophyDevRecordCount)
					{
						case 1:
							saveData.UnlockTrophy("trophyRealDevScore", 1);
							break;
						case 25:
							saveData.UnlockTrophy("trophyRealDevScore", 2);
						break;
						case 50:
							saveData.UnlockTrophy("trophyRealDevScore", 3);
						break;
					}
				}
				else
				{
					saveData.TrophyCEDevRecordCount += 1;
					Singleton<SocialManager>.Instance.ReportAchievement("trophyCEDevScore", 1);

					if(saveData.TrophyCEDevRecordCount == 10)
					{
						saveData.UnlockTrophy("trophyCEDevScore", 3);
					}
				}
				
				// Funds earned are a tenth of the improvement, rounded up: best 1200 and total
				// 1255 give ceil(5.5) = 6.
				if(bestScore < m_TotalScore)
				{
					saveData.VillaMoneyAmount += Mathf.CeilToInt((m_TotalScore - bestScore) / 10.0f);
					levelData.BestLevelScore = m_TotalScore;
				}
			}
		} else if (bestScore < m_TotalScore) {
			// A stored best of zero is treated as no previous score, so a first result says well
			// done rather than best score.
			if(bestScore != 0) {
				summaryBravoTransform.GetComponent<TextMesh>().text = lang.GetText("summaryBestScore");
			} else {
				summaryBravoTransform.GetComponent<TextMesh>().text = lang.GetText("summaryWellDone");
			}
			
			saveData.VillaMoneyAmount += Mathf.CeilToInt((m_TotalScore - bestScore) / 10.0f);

			levelData.BestLevelScore = m_TotalScore;
		} else {
			summaryBravoTransform.GetComponent<TextMesh>().text = lang.GetText("summaryWellDone");
		}
		
			//texts	
		foreach (Transform child in gameObject.transform)
		{
			if (child.name == null)
				continue;
			
			switch (child.name)
			{
				case "summarySuccessText":
				{
					child.GetComponent<TextMesh>().text = lang.GetText("summarySuccess");
					break;
				}
				
				case "summaryContinueButton":
				{	
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("summaryButtonContinue");
					// Each setUpLayout call adds another click handler to the button.
					child.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior sender){continueAction();};
					break;
				}
				case "summaryRestartButton":
				{
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("summaryButtonReplay");
					child.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior sender){restartAction();};
					break;
				}				
			}
		}
		
		// FinalValue and IsTime are set before RewardText because the RewardText setter formats
		// and measures the amount from them.
		m_Rewards[0].IsTime = true;
		m_Rewards[0].FinalValue = m_CompletionTime;
		m_Rewards[0].RewardText = lang.GetText("summaryLevelTime");
		
		m_Rewards[1].FinalValue = m_LevelScore;
		m_Rewards[1].RewardText = lang.GetText("summaryReward1");
		
		m_Rewards[2].FinalValue = m_TimeLeftBonus;
		m_Rewards[2].RewardText = lang.GetText("summaryReward2");
		
		m_Rewards[3].FinalValue = m_ResourceLeftBonus;
		m_Rewards[3].RewardText = lang.GetText("summaryReward3");
		
		m_Rewards[4].FinalValue = m_TotalScore;
		m_Rewards[4].RewardText = lang.GetText("summaryTotalScore");
		
		// Read after the score-based funds were added above, so this is the new total.
		m_Rewards[5].FinalValue = Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount;
		m_Rewards[5].RewardText = lang.GetText("summaryTotalFunds");
		
		foreach (SummaryReward reward in m_Rewards)
		{
			// Each line gets its own particle instance, which plays when its counter ends.
			reward.SummaryLineEffect = (Instantiate(m_SummaryLineEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
			
		}
	}
	
	/// <summary>
	/// Entry point that must run before show; it computes, lays out and saves, in that order.
	/// </summary>
	public void prepareAndSaveSummary()
	{
		setUp();
		setUpLayout();

		// save game
		Singleton<SaveManager>.Instance.SaveProfile();
	}
	
	/// <summary>
	/// Reveals the panel in sequence, waiting the blend time between steps and, for each line, the
	/// duration startCounter returns. m_CurrentReward advances after each line finishes so that a
	/// skip resumes correctly; a zero difference gives a zero wait.
	/// </summary>
	public IEnumerator show()
	{
		//audio
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
		
		//init
		float time = 0.0f;
		m_IsShowing = true;
		m_CurrentReward = 0;
		
        gameObject.renderer.enabled = true;
		iTween.FadeFrom(gameObject, 0.0f, m_SummaryBlendTime);
		
		yield return new WaitForSeconds(m_SummaryBlendTime);	
		
		showTitle();
		
		yield return new WaitForSeconds(m_SummaryBlendTime);
		
		// Time
		blendSummaryReward(m_Rewards[0]);
		
		// The time line counts at the time-bonus speed and is formatted as a time.
		m_Rewards[0].startCounter(0.0f, m_CompletionTime, true, m_TimeBonusCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
	
		m_Rewards[0].onCounterEnd();
		
		m_CurrentReward = 1;
		
		// Awards appear after the time line with m_CurrentReward already at 1, so instantShow does
		// not show them again.
		showAwards();
		
		yield return new WaitForSeconds(m_SummaryBlendTime);
		
		//Level Score
		blendSummaryReward(m_Rewards[1]);
		
		m_Rewards[1].startCounter(0.0f, m_LevelScore, false, m_LevelScoreCounterSpeed, out time);	
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[1].onCounterEnd();
		
		m_CurrentReward = 2;
		
		//Time left Bonus
		blendSummaryReward(m_Rewards[2]);
		
		m_Rewards[2].startCounter(0, m_TimeLeftBonus, false, m_TimeBonusCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[2].onCounterEnd();
		
		m_CurrentReward = 3;
	
		//Resource left Bonus
		blendSummaryReward(m_Rewards[3]);
		
		m_Rewards[3].startCounter(0, m_ResourceLeftBonus, false, m_ResBonusCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[3].onCounterEnd();
		
		m_CurrentReward = 4;

		//Total bonus
		blendSummaryReward(m_Rewards[4]);
		
		m_Rewards[4].startCounter(0, m_TotalScore, false, m_TotalScoreCounterSpeed, out time);
			
		yield return new WaitForSeconds(time);
		
		m_Rewards[4].onCounterEnd();
		
		m_CurrentReward = 5;
		
		// Bravo text appears once the total is counted, with m_CurrentReward already at 5.
		showBravoText();
		
		//total funds
		blendSummaryReward(m_Rewards[5]);
		
		// Funds count from the pre-level amount to the saved amount, so only the gain is animated.
		m_Rewards[5].startCounter(m_LastVillaMoneyAmount, Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount, false, m_TotalFundsCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[5].onCounterEnd();
		
		//showbuttons
		stopCountAudio();
		
		showButtons();
		
		// mark the show has finished
		m_IsShowing = false;
		// Setting m_IsFullyShown makes any later skip return at once.
		m_IsFullyShown = true;
	}
	
	/// <summary>
	/// Completes the sequence from wherever show stopped.
	/// </summary>
	private void instantShow()
	{
		if (m_IsFullyShown)
		{
			return;
		}
		
		// stop audio
 		stopCountAudio();
		
		//show everything
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			// Forces every child material to opaque white, which overrides fades still in
			// progress.
			r.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		
		// Lines not yet started are enabled and faded in; every remaining line, including one
		// mid-count, jumps to its final value and plays its end sound and effect.
		for (int i = m_CurrentReward; i < 6; i++)
		{
			if (!m_Rewards[i].Started)
			{
				Renderer[] rewards = m_Rewards[i].GetComponentsInChildren<Renderer>();
				foreach (Renderer rw in rewards)
				{
					rw.enabled = true;
					Color c = rw.material.color;
					c.a = 1.0f;
					rw.material.color = c;
				}
				
				iTween.FadeFrom(m_Rewards[i].gameObject, 0.0f, m_ComponentsBlendTime);
			}
			m_Rewards[i].instantShow();
		}
		
		if (!m_IsTitleShown)
		{
			showTitle(false);
		}
		// show displays the awards right after m_CurrentReward becomes 1, so only a value of 0
		// means they are still missing; likewise the bravo text follows the step to 5.
		if(m_CurrentReward == 0)
		{
			showAwards();
		}
		if(m_CurrentReward <= 4)
		{
			showBravoText();
		}
		
		if (!m_AreButtonShown)
		{
			showButtons();
		}

		m_IsShowing = false;
		m_IsFullyShown = true;
	}
	
	/// <summary>
	/// Marks the title as shown so instantShow does not repeat it.
	/// </summary>
	private void showTitle(bool skip=false)
	{
		Transform title = gameObject.transform.FindChild("summarySuccessText");
		
		title.renderer.enabled = true;

		iTween.FadeFrom(title.gameObject, 0.0f, 0.2f);
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", title, 1.0f);
		PlayRewardEffect(title.position);
	
		m_IsTitleShown = true;
	}
	
	private void showAwards()
	{
		Transform awardMedal = gameObject.transform.FindChild("summaryAward");
		Transform awardRibbon = gameObject.transform.FindChild("summaryRibbon");
		Transform typeText = gameObject.transform.FindChild("summaryTypeText");
		
		awardMedal.renderer.enabled = true;
		typeText.renderer.enabled = true;
		
		iTween.FadeFrom(awardMedal.gameObject, 0.0f, m_ComponentsBlendTime);
		iTween.FadeFrom(typeText.gameObject, 0.0f, m_ComponentsBlendTime);

		PlayRewardEffect(awardMedal.position);
		PlayRewardEffect(typeText.position);
		
		if(m_IsBonusCompleted)
		{
			awardRibbon.renderer.enabled = true;
			iTween.FadeFrom(awardRibbon.gameObject, 0.0f, m_ComponentsBlendTime);
			PlayRewardEffect(awardRibbon.position);
		}
		
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", typeText, 1.0f);
	}
	
	private void showBravoText()
	{
		Transform bravoText = gameObject.transform.FindChild("summaryBravoText");
		
		bravoText.renderer.enabled = true;

		iTween.FadeFrom(bravoText.gameObject, 0.0f, m_ComponentsBlendTime);
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", bravoText, 1.0f);
		PlayRewardEffect(bravoText.position);
	}
	
	/// <summary>
	/// Enables the ornament children and the buttons, including the button colliders that
	/// hideComponents turned off, so the buttons accept clicks only from here on.
	/// </summary>
	private void showButtons()
	{
		foreach (Transform child in gameObject.transform)
		{
			if(child.name.Contains("Ornament"))
			{
				child.renderer.enabled = true;
				iTween.FadeFrom(child.gameObject, 0.0f, m_ComponentsBlendTime);
			}
			else if(child.name.Contains("Button"))
			{
				child.renderer.enabled = true;
				child.GetComponentInChildren<MeshRenderer>().renderer.enabled = true;
				child.GetComponentInChildren<PolygonCollider2D>().enabled = true;
				
				iTween.FadeFrom(child.gameObject, 0.0f, m_ComponentsBlendTime);
			}
		}
		
		m_AreButtonShown = true;
	}
	
	/// <summary>
	/// Turns on the line's renderers, which hideComponents disabled, and fades the whole line in.
	/// </summary>
	private void blendSummaryReward(SummaryReward reward)
	{
		GameObject obj = reward.gameObject;
		obj.renderer.enabled = true;
		Renderer[] rewards = obj.GetComponentsInChildren<Renderer>();
		foreach (Renderer rw in rewards)
		{
			rw.enabled = true;
		}
		iTween.FadeFrom(obj, 0.0f, m_ComponentsBlendTime);
	}
	
	private void stopCountAudio() {
		if (Singleton<AudioManager>.Instance.IsPlayingFX("gui_points_count")) {
			Singleton<AudioManager>.Instance.StopFX("gui_points_count");
		}
	}
	
	/// <summary>
	/// When the presenter singleton reports Present, the scene change waits for its OnClosed
	/// callback, which clears itself and calls StartRequesting; otherwise the change happens at
	/// once.
	/// </summary>
	private void continueAction()
	{
		if (Singleton<GameHouse>.Instance.Present()) {
			Singleton<GameHouse>.Instance.OnClosed = delegate() {
				continueActionInternal();
				Singleton<GameHouse>.Instance.OnClosed = null;
				Singleton<GameHouse>.Instance.StartRequesting();
			};
		} else {
			continueActionInternal();
		}
	}
	
	private void continueActionInternal() {
		// hide components
		hideComponents();
		
		// Time.timeScale persists across scene loads, so it is reset before leaving.
		Time.timeScale = 1.0f;
		
		// Destinations are tried in order: a level cutscene, the paywall for level "b04" when
		// SaveManager.SURVEY is set, the villa menu, the separate menu for ids starting with "x",
		// and otherwise the level menu.
		string cs = Singleton<CutsceneManager>.Instance.GetLevelCutscene(Application.loadedLevelName);
		
		if(!string.IsNullOrEmpty(cs)) {
			// Cutscene available, play it now
			CutsceneMenu.PlayCutscene(cs);
		} else if(Singleton<LevelManager>.Instance.LevelID == "b04" && SaveManager.SURVEY) {
				Paywall.QuitAfterClick = false;
				Application.LoadLevel("paywall");
		} else if(VillaMenu.IsGotoVilla()) {
			Application.LoadLevel("villaMenu");
		}else if(Singleton<LevelManager>.Instance.LevelID.StartsWith("x")) {
			Application.LoadLevel("CElevelMenu");
		} else {
			Application.LoadLevel("levelMenu");
		}
		
	}
	
	/// <summary>
	/// Reloads the current level scene by its id, deferred to OnClosed like continueAction when the
	/// presenter is present.
	/// </summary>
	private void restartAction()
	{	
		if (Singleton<GameHouse>.Instance.Present()) {
			Singleton<GameHouse>.Instance.OnClosed = delegate() {
				restartActionInternal();
			};
		} else {
			restartActionInternal();
		}
	}
	
	private void restartActionInternal() {
		Application.LoadLevel(Singleton<LevelManager>.Instance.LevelID);
	}
	
	/// <summary>
	/// Disables the renderers and 2D colliders on this object and all its children, which also
	/// makes the buttons unclickable.
	/// </summary>
	private void hideComponents()
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.enabled = false;
		}
		
		PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
		foreach (PolygonCollider2D p in colliders)
		{
			p.enabled = false;
		}
	}
	
	/// <summary>
	/// Spawns a new reward particle instance at pos and plays it through Utils.PlayEffect as a
	/// coroutine on this component.
	/// </summary>
	private void PlayRewardEffect(Vector3 pos)
	{
		ParticleSystem effect = (Instantiate(m_SummaryRewardEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
		effect.transform.position = pos;
		StartCoroutine(Utils.PlayEffect(effect, false));
	}
}
