/*
 * A buildable stand that, once built, produces one of two to four listed resource kinds and lets
 * the player switch between them with a wheel. Start creates four hidden resource objects and
 * picks their variant from the stand level. It also builds one icon per listed type and lays the
 * icons out for the unbuilt or built look. BuildByChoice either schedules the build or, once
 * built, spins the wheel. respawnResource then calls switchGeneratedResource, which activates the
 * object chosen by m_switchCurResId. The m_SwitchingHour flag marks the built state and drives
 * costs, saving and SwitchCurResId.
 */
using UnityEngine;
using System.Collections.Generic;

public class StandSwitch : Stand 
{
	public GameObject m_ToolResPrefab;
	public GameObject m_SeedResPrefab;
	public GameObject m_WoodResPrefab;
	public GameObject m_RockResPrefab;

	public GameObject m_SwitchWheelA;
	public GameObject m_SwitchWheelB;
	public GameObject m_SwitchWheelAnim;
	public GameObject m_SwitchIcon;
	/// <summary>
	/// The word count sets m_AvailableLevels, and case does not matter. This list is read only when
	/// no "switchtypes" dynamic field exists.
	/// </summary>
	public string    m_SwitchTypes;   //  tool seed wood rock

	private ObjectBase m_ToolGenResObject;
	private ObjectBase m_SeedGenResObject;
	private ObjectBase m_WoodGenResObject;
	private ObjectBase m_RockGenResObject;

	private bool m_SwitchingHour = false;
	private int m_switchCurResId = -1;
	/// <summary>
	/// Reports the chosen slot only in the built state; before that it reads -1 whatever
	/// m_switchCurResId holds.
	/// </summary>
	public int SwitchCurResId 
	{ 
		get { return m_SwitchingHour ? m_switchCurResId  : -1;} 
	}
	public int m_SwitchStandInitType = 1;
	private int[] m_AvailableResources;  //  0 - tool 1 - seed 2 - rock 3 - wood
	public int[] AvailableResources 
	{ 
		get { return m_AvailableResources; }
	}
	private int m_AvailableLevels;    //  2,3,4  different in 1,2 stands
	public int AvailableLevels 
	{ 
		get { return m_AvailableLevels; }
	}
	public int m_SwitchStandLevel = 1;
	private GameObject[] m_Icons;

	//  The Default Icons positions ( switch type 2  /  0 positions  or  1 rotation - as in the prefab )
	private int[] m_IconIdx	= new int [] { 0, 4, 10};
	/// <summary>
	/// Both tables hold x,y pairs. m_IconIdx gives the first value for 2, 3 or 4 slots (0, 4, 10),
	/// so the runs use 2, 3 and 4 pairs and fill all 18 values. A pair becomes the local position
	/// (x-54, -y+54); for example (11,74) gives (-43,-20).
	/// </summary>
	private int[] m_IconDeadPositions  = new int[] { 11,74, 33,73, 15,64, 34,71, 15,84, 20,60, 34,70, 22,86, 9,73};
	private int[] m_IconLivePositions  = new int[] { 31,61, 31,80, 32,60, 42,78, 22,75, 32,58, 44,72, 30,82, 19,69};

	/// <summary>
	/// Positions captured in Start; setLevel puts the icons back here when the stand resets to
	/// level 0.
	/// </summary>
	private Vector3[] m_IconsInitPositions;

	protected override void Start()
	{
		m_maxLevel = 1;
		// The four resource objects are created once at the generated-resource spot and kept
		// hidden; switchGeneratedResource shows only the current one.
		m_ToolGenResObject = ((GameObject)GameObject.Instantiate(m_ToolResPrefab, m_GeneratedResource.transform.position , Quaternion.identity) ).GetComponent <ObjectBase> ();
		m_SeedGenResObject = ((GameObject)GameObject.Instantiate(m_SeedResPrefab, m_GeneratedResource.transform.position , Quaternion.identity) ).GetComponent <ObjectBase> ();
		m_WoodGenResObject = ((GameObject)GameObject.Instantiate(m_WoodResPrefab, m_GeneratedResource.transform.position , Quaternion.identity) ).GetComponent <ObjectBase> ();
		m_RockGenResObject = ((GameObject)GameObject.Instantiate(m_RockResPrefab, m_GeneratedResource.transform.position , Quaternion.identity) ).GetComponent <ObjectBase> ();
		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);

		m_ToolGenResObject.switchSubType("toolResStandOne" ,false, true);
		m_SeedGenResObject.switchSubType("seedResStandOne" ,false, true);
		m_WoodGenResObject.switchSubType("woodResStandOne" ,false, true);
		m_RockGenResObject.switchSubType("rockResStandOne" ,false, true);
		m_SwitchingHour = false;
		m_switchCurResId = -1;

		// Stand wheel + icon should draw on same level in world ( if stand behind, all behind, if stand in front, all in front) 
		float itemHeight =  renderer.bounds.extents.y;
		// The sorting order grows as the stand's y drops, so lower stands draw in front. The
		// wheels sit one step above that order and the icons two steps above.
		int inBaseSortOrder = -(int) (this.transform.position.y  - m_LevelObject.SortPoint.y * itemHeight);
		m_SwitchWheelA.renderer.sortingOrder = inBaseSortOrder + 1;
		m_SwitchWheelAnim.renderer.sortingOrder = inBaseSortOrder + 1;
		m_SwitchWheelB.renderer.sortingOrder = inBaseSortOrder + 1;

		DynamicFields dynamicFields = GetComponent<DynamicFields>();
		int switchlevel = 0;
		// The dynamic field takes precedence over m_SwitchStandLevel; any value other than 2, 3 or
		// 4 keeps the StandOne variants set above.
		if( dynamicFields != null && dynamicFields.HasField("switchstandlevel") ) 
		{
			switchlevel = Utils.ToInt(dynamicFields.GetValue("switchstandlevel"), 0);
		}
		else
		{
			switchlevel = m_SwitchStandLevel;
		}

		if( switchlevel > 1 ) 
		{
			if( switchlevel == 2 ) 
			{
				m_ToolGenResObject.switchSubType("toolResStandTwo" ,false, true);
				m_SeedGenResObject.switchSubType("seedResStandTwo" ,false, true);
				m_WoodGenResObject.switchSubType("woodResStandTwo" ,false, true);
				m_RockGenResObject.switchSubType("rockResStandTwo" ,false, true);
			}
			else if( switchlevel == 3 )
			{
				m_ToolGenResObject.switchSubType("toolResStandThree" ,false, true);
				m_SeedGenResObject.switchSubType("seedResStandThree" ,false, true);
				m_WoodGenResObject.switchSubType("woodResStandThree" ,false, true);
				m_RockGenResObject.switchSubType("rockResStandThree" ,false, true);
			}
			else if( switchlevel == 4 )
			{
				m_ToolGenResObject.switchSubType("toolResStandFour" ,false, true);
				m_SeedGenResObject.switchSubType("seedResStandFour" ,false, true);
				m_WoodGenResObject.switchSubType("woodResStandFour" ,false, true);
				m_RockGenResObject.switchSubType("rockResStandFour" ,false, true);
			}
		}

		string[] allSwitches = null;
		// The dynamic field is split as is; each word is lowercased later, at the type check.
		if( dynamicFields != null && dynamicFields.HasField("switchtypes") ) 
		{
			allSwitches =  dynamicFields.GetValue("switchtypes").Split( new char[] { ' '} );
		}
		else
		{
			allSwitches =  m_SwitchTypes.ToLower().Split( new char[] { ' '} );
		}

		if( allSwitches != null ) 
		{
			m_AvailableLevels = allSwitches.Length;
			
			m_Icons = new GameObject[m_AvailableLevels];
			m_IconsInitPositions = new Vector3[m_AvailableLevels];
			m_AvailableResources = new int[m_AvailableLevels];
			// m_AvailableLevels must be 2, 3 or 4, since it indexes m_IconIdx and sets the wheel
			// frame (0, 1 or 2).
			int iconOffset = m_IconIdx[m_AvailableLevels - 2]; // to support 2 3 or 4 size switches
			m_SwitchWheelA.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
			m_SwitchWheelB.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
			for(int i = 0 ; i < m_AvailableLevels  ; ++i ) 
			{
				if(  i == 0 ) 
				{
					// Slot 0 reuses the prefab's own icon; later slots are clones parented to the
					// stand at unit scale.
					m_Icons[0] = m_SwitchIcon;
				}
				else 
				{
					m_Icons[i] =  GameObject.Instantiate(m_SwitchIcon, gameObject.transform.position, Quaternion.identity) as GameObject;
					m_Icons[i].transform.parent = gameObject.transform;
					m_Icons[i].transform.localScale = new Vector3(1,1,1);
				}
				string  type = allSwitches[i].ToLower();
				// A word not matched here leaves the icon frame as it was and the slot's code at
				// 0.
				if(  type == "tool" )
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 0;
					m_AvailableResources[i] = 0;
				}
				else if(  type == "seed" )
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 1;
					m_AvailableResources[i] = 1;
				}
				else if(  type == "wood" )
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 3;
					m_AvailableResources[i] = 3;
				}
				else if(  type == "rock" )
				{
					m_Icons[i].GetComponent<FrameAssist>().Frame = 2;
					m_AvailableResources[i] = 2;
				}
				// Frame 0 is the unbuilt look and uses the dead positions; any other frame uses
				// the live ones.
				if( m_FrameAssist.Frame == 0 ) 
				{
					m_Icons[i].transform.localPosition = new Vector3 (m_IconDeadPositions[iconOffset]-54,-m_IconDeadPositions[iconOffset + 1]+54, transform.position.z);
				}
				else
				{
					m_Icons[i].transform.localPosition = new Vector3 (m_IconLivePositions[iconOffset]-54,-m_IconLivePositions[iconOffset + 1]+54,  transform.position.z);
				}
				m_Icons[i].SetActive(true);
				m_Icons[i].renderer.sortingOrder = inBaseSortOrder + 2;
				m_IconsInitPositions[i] = m_Icons[i].transform.localPosition;
				iconOffset = iconOffset + 2; // 2 positions 
			}
		}
		else
		{
			Debug.LogError("SwitchStand error: no switchtypes value set");
		}

		if( dynamicFields != null && dynamicFields.HasField("switchstandinittype") ) 
		{
			m_SwitchStandInitType = Utils.ToInt(dynamicFields.GetValue("switchstandinittype"), 0);
		}

		// The base placeholder resource is destroyed and the tool object takes its place as
		// m_GeneratedResource.
		GameObject.Destroy(m_GeneratedResource);
		m_GeneratedResource = m_ToolGenResObject.gameObject;

		// An unbuilt stand shows wheel A and calls makeAlive on all four resources. A built one
		// shows wheel B, enters the switching state at slot m_SwitchStandInitType - 1 (1 gives
		// slot 0) and rotates the icons to it.
		if( m_FrameAssist.Frame == 0 ) 
		{
			m_SwitchWheelA.SetActive(true);
			m_ToolGenResObject.makeAlive();
			m_SeedGenResObject.makeAlive();
			m_WoodGenResObject.makeAlive();
			m_RockGenResObject.makeAlive();
		}
		else
		{
			m_SwitchWheelB.SetActive(true);
			m_SwitchingHour = true;
			m_switchCurResId = m_SwitchStandInitType - 1;
			switchIcons();
		}

		m_ToolGenResObject.setOwnedByStand(this);
		m_SeedGenResObject.setOwnedByStand(this);
		m_WoodGenResObject.setOwnedByStand(this);
		m_RockGenResObject.setOwnedByStand(this);


		base.Start();
	}

	/// <summary>
	/// An unbuilt stand saves -1, so Load will not apply the built layout.
	/// </summary>
	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		
		if(m_SwitchingHour)
		{
			ctx["choice"] = m_switchCurResId;
		}
		else
		{
			ctx["choice"] = -1;
		}
	}

	public override void Load( StateContext ctx )
	{
		// A saved slot of 0 or more restores the built layout before base.Load runs.
		m_switchCurResId = System.Convert.ToInt32( ctx["choice"] );
		
		if (m_switchCurResId >= 0)
		{
			OnActionFinishInternal();
		}
		
		base.Load( ctx );
	}

	public override bool isDead() 
	{
		// The stand counts as dead whenever it is not under attack, whatever its level.
		return !m_IsAttacked;
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		OnActionFinishInternal();
	}

	/// <summary>
	/// Moves each icon to its live position, rotates the frames to the current slot and swaps wheel
	/// A for wheel B. It is used by OnActionFinish, Load and GetObjectsForFading, and
	/// m_switchCurResId must already hold the slot.
	/// </summary>
	protected void OnActionFinishInternal()
	{
		int iconOffset = m_IconIdx[m_AvailableLevels - 2]; // to support 2 3 or 4 size switches
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			m_Icons[i].transform.localPosition = new Vector3 (m_IconLivePositions[iconOffset]-54,-m_IconLivePositions[iconOffset + 1]+54,  transform.position.z);
			iconOffset = iconOffset + 2; // 2 positions 
		}
		switchIcons();
		m_SwitchingHour = true;
		m_SwitchWheelA.SetActive(false);
		m_SwitchWheelB.SetActive(true);
	}

	protected override void setLevel(int level, bool init)
	{
		// Dropping from a higher level to level 0 restores the unbuilt look and leaves the
		// switching state. Any level above 0 allows actions when unreachable and counts the build
		// for the world trophy.
		if( level == 0 && level < m_level ) 
		{ 
			//  reset to 1 level 
			// switch to 1 level look
			m_SwitchWheelA.SetActive(true);
			m_SwitchWheelB.SetActive(false);
			for(int i = 0 ; i < m_Icons.Length  ; ++i )
			{
				m_Icons[i].transform.localPosition = m_IconsInitPositions[i];
			}
			m_SwitchingHour = false;
			switchIcons(false);
		}
		else if (level > 0) 
		{
			// switch builded 
			m_AllowActionWhenNotReachable = true;
			GameWorld.Instance.TrophySwitchesBuilt += 1;
		}
		// then call parent 
		base.setLevel(level, init);
	}

	/// <summary>
	/// Icon i shows slot (i + m_switchCurResId), wrapped once past m_AvailableLevels. With 3 slots
	/// and slot 2 chosen, the icons show slots 2, 0, 1. One subtraction suffices only while
	/// m_switchCurResId lies between 0 and m_AvailableLevels - 1. When hide is set, the icons stay
	/// inactive until endSwitchSpin.
	/// </summary>
	private void switchIcons(bool hide = false) 
	{
		int idx = 0;
		for(int i = 0 ; i < m_Icons.Length; ++i )
		{
			if( hide ) 
			{
				m_Icons[i].gameObject.SetActive(false);
			}
			idx = i + m_switchCurResId;
			if( idx >= m_AvailableLevels ) 
				idx = idx - m_AvailableLevels;
			m_Icons[i].GetComponent<FrameAssist>().Frame = m_AvailableResources[idx];
		}
	}

	/// <summary>
	/// Plays the half-second spin: wheel B gives way to the animation, the icons hide with their
	/// new frames, and spawning stops. A pending endSwitchSpin is cancelled, so repeated choices
	/// restart the timer instead of queuing two ends.
	/// </summary>
	private void doTheWheelSwitch() 
	{
		m_SwitchWheelB.gameObject.SetActive(false);
		m_SwitchWheelAnim.gameObject.SetActive(true);
		switchIcons( true );
		stopRespawn(); 
		if( IsInvoking("endSwitchSpin") ) CancelInvoke("endSwitchSpin");
		Invoke("endSwitchSpin", 0.5f);
	}

	private void endSwitchSpin()
	{
		m_SwitchWheelB.gameObject.SetActive(true);
		m_SwitchWheelAnim.gameObject.SetActive(false);
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			m_Icons[i].gameObject.SetActive(true);
		}
		// Spawning resumes only when the current resource object is alive.
		if( !m_GenResObject.isDead() ) // if resource generated
		{
			restartSpawn();
		}
	}

	/// <summary>
	/// level is a 1-based slot from the choice menu and is stored 0-based. In the built state the
	/// wheel spins at once, and the switch counts toward profile trophies at 10, 100 and 250.
	/// Otherwise base.scheduleAction is called directly, because this class's override would only
	/// reopen the menu.
	/// </summary>
	public void BuildByChoice(int level) 
	{
		level = level - 1;
		m_switchCurResId = level;

		if( m_SwitchingHour ) 
		{
			doTheWheelSwitch();
			Singleton<AudioManager>.Instance.PlayFX("g_stand_switchable_switch", transform, 1.0f);
			SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
			profile.TrophySwitcherCount++;
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealSwitches", 1);
			switch (profile.TrophySwitcherCount)
			{
				case 10:
					profile.UnlockTrophy("trophyRealSwitches", 1);
					break;
				case 100:
					profile.UnlockTrophy("trophyRealSwitches", 2);
					break;
				case 250:
					profile.UnlockTrophy("trophyRealSwitches", 3);
					break;
			}
			GameWorld.Instance.TrophySwitchesMade = true;
		}
		else
		{
			base.scheduleAction();
		}
	}

	protected override void ShowInactiveChoiceMenu()
	{
		IngameMenu.Instance.ChoiceMenu.Show(this, false);
	}
	/// <summary>
	/// Opens the choice menu instead of scheduling at once; BuildByChoice schedules the build.
	/// </summary>
	protected override void scheduleAction() 
	{
		ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;
		menu.Show(this, true);
	}
	
	protected override void switchGeneratedResource()
	{
		// With no choice, slot 1 is used, which means seed only when seed is the second listed
		// type.
		if( m_switchCurResId < 0 )
		{
			m_switchCurResId = 1; // default seed
		} 
		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);
		// All four objects are hidden first, so only the one matching the slot's code is active
		// afterwards.
		switch ( m_AvailableResources[m_switchCurResId] )
		{
		case 0:
				m_GenResObject  = m_ToolGenResObject;
				break;
		case 1:
				m_GenResObject  = m_SeedGenResObject;
				break;
		case 3:
				m_GenResObject  = m_WoodGenResObject;
				break;
		case 2:
				m_GenResObject  = m_RockGenResObject;
				break;
		}
		m_GenResObject.gameObject.SetActive(true);
	}

	public override void restartSpawn()
	{
		if ( IsInvoking("endSwitchSpin") ) return;  // if were switching generated res - don`t start  until switch-animation ends
		base.restartSpawn();
	}

	/// <summary>
	/// The current choice is applied before the base spawns, so a new choice takes effect at the
	/// next respawn.
	/// </summary>
	protected override void respawnResource()
	{
		switchGeneratedResource();
		base.respawnResource();
	}

	public override int[] getObjectCosts()
	{
		// In the built state both cost queries return zero-filled arrays, of 5 and 6 entries,
		// instead of the base costs.
		if( m_SwitchingHour ) return new int[5];
		return base.getObjectCosts();
	}

	public override int[] getObjectSpecialCosts()
	{
		if( m_SwitchingHour ) return new int[6];
		return base.getObjectSpecialCosts();
	}

	/// <summary>
	/// A running glow is removed first, with one short wait before the new one starts. Wheel B is
	/// not tinted, and removal is scheduled after 4 times GLOW_TIME.
	/// </summary>
	protected override System.Collections.IEnumerator startGlowEvent()
	{
		// if stop previous 
		if (IsGlowEvent)
		{
			removeGlowEvent();
			yield return new WaitForSeconds(0.01f);
		}
		IsGlowEvent = true;

		iTween.ColorTo(gameObject, GLOW_PARAMS);
		iTween.ColorTo(m_SwitchWheelA.gameObject, GLOW_PARAMS);
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			iTween.ColorTo(m_Icons[i].gameObject, GLOW_PARAMS);
		}

		Invoke("removeGlowEvent", 4f * GLOW_TIME);
	}

	/// <summary>
	/// Stops the tweens that startGlowEvent added and resets wheel A and the icons to white.
	/// </summary>
	protected override void removeGlowEvent()
	{
		base.removeGlowEvent();
		iTween.Stop(m_SwitchWheelA);
		m_SwitchWheelA.renderer.material.color = Color.white;
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			iTween.Stop(m_Icons[i]);
			m_Icons[i].renderer.material.color = Color.white;
		}
	}

	public override void BeforeDamageMe()
	{
		ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;

		// The menu is hidden only when it is open for this stand.
		if (menu.Target == this)
		{
			menu.Hide();
		}
	}

	// Get icons data for Explode effect 
	public List<GameObject> GetObjectsForFading() 
	{
		// Clones each icon in its live layout with alpha 0, then restores the saved frames and
		// world positions and adds a transparent copy of wheel B. OnActionFinishInternal leaves
		// wheel B shown and m_SwitchingHour true, so the wheels are reset to A at the end.
		List<GameObject> goList = new List<GameObject>();

		int[]    iconFrames = new int[m_Icons.Length];
		Vector3[]    iconPositions = new Vector3[m_Icons.Length];
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			iconFrames[i] = m_Icons[i].GetComponent<FrameAssist>().Frame;
			iconPositions[i] = m_Icons[i].transform.position;
		}
		OnActionFinishInternal();
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			GameObject go = GameObject.Instantiate(m_Icons[i], m_Icons[i].transform.position, m_Icons[i].transform.rotation) as GameObject;
			go.renderer.material.color = new Color(1f, 1f, 1f, 0f);
			goList.Add(go);
		}
		for(int i = 0 ; i < m_Icons.Length  ; ++i )
		{
			m_Icons[i].GetComponent<FrameAssist>().Frame = iconFrames[i];
			m_Icons[i].transform.position = iconPositions[i];
		}
		GameObject wheelCopy = GameObject.Instantiate(m_SwitchWheelB, m_SwitchWheelB.transform.position, m_SwitchWheelB.transform.rotation) as GameObject;
		wheelCopy.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		goList.Add(wheelCopy);
		m_SwitchWheelA.SetActive(true);
		m_SwitchWheelB.SetActive(false);
		return goList;
	}

	public override void OnFixAllButtonPressed()
	{
		// Only an unbuilt stand at level 0 is finished here. Balance.Score plus ScoreExtra is paid
		// when it is nonzero.
		if (isDead() && m_level == 0) // hidden as is
		{
			int payout = ObjectLevelObject.Balance.Score;
			payout += ObjectLevelObject.Balance.ScoreExtra;
			
			if (payout != 0)
			{
				GameWorld.Instance.addToScore(payout);
			}
			// Work under way is finished here, not by its timer.
			CancelInvoke("OnActionFinish");
			OnActionFinish();
		}
	}
}
