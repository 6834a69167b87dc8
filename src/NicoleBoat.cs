/*
 * A boat that waits at shore until a resource level is picked from the choice menu. It then sails
 * to a first goal field, optionally a second, and back, then unpacks a matching resource on a
 * timer. The call chain is ResourceChosen, SetSailForTreause and Goto_internal, with OnArrival
 * starting each next leg. At shore, switchGeneratedResource starts the timer that calls
 * RespawnResource, and OnBonusFastStand can rescale it. FixedUpdate moves the boat along each leg
 * and turns its heading one step at a time among 16 directions, moving the wake particles to
 * match. m_IsCarrying, m_IsSailing and m_WaitForPier decide what each shore arrival does.
 */
using System;
using System.Linq;
using UnityEngine;

public class NicoleBoat : ObstacleCreature
{
	public float m_GoalWaitTime = 1f;

	public float m_UnpackTime = 2f;

	public GameObject m_NicoleFirstGoal;

	public GameObject m_NicoleSecondGoal;

	public GameObject m_GeneratedResource;

	public float m_PreparingTime;

	public string m_SwitchTypes;

	public GameObject m_ToolResPrefab;

	public GameObject m_SeedResPrefab;

	public GameObject m_WoodResPrefab;

	public GameObject m_RockResPrefab;

	public int m_IdleDirection;

	public int m_BoatLevel = 1;

	private ObjectBase m_ToolGenResObject;

	private ObjectBase m_SeedGenResObject;

	private ObjectBase m_WoodGenResObject;

	private ObjectBase m_RockGenResObject;

	private float m_CurrentResSpawnTime;

	private float m_ResSpawnStartTime;

	private ProgressBar m_ProgressBar;

	private NicoleWorker m_NicoleWorker;

	private ObjectBase m_GenResObject;

	private Field m_ShoreField;

	private Field m_FirstGoalField;

	private Field m_SecondGoalField;

	/// <summary>
	/// The time in seconds between heading steps and speed adjustments in FixedUpdate. It is also
	/// the length of the wake's move tween.
	/// </summary>
	private float m_DirectionInterval = 0.08f;

	/// <summary>
	/// Captured in Awake; Step uses it as the exact end of the last leg back into the shore field.
	/// </summary>
	private Vector3 m_ShorePosition;

	/// <summary>
	/// A 1-based level chosen from the menu; switchGeneratedResource reads m_AvailableResources at
	/// index level - 1.
	/// </summary>
	private int m_ResourceLevel;

	private float m_TimeSinceLastDirectionChange;

	/// <summary>
	/// The headings run from 0 to 15. ChangeDirection moves the current heading one step toward the
	/// target per interval.
	/// </summary>
	private int m_CurrentDirection;

	private int m_TargetDirection;

	private ParticleSystem m_Wake;

	private ParticleSystem m_Kilwater;

	private Vector3 m_WakePrevPosition;

	/// <summary>
	/// m_ActualSpeed eases toward m_Speed in steps of m_DeltaSpeed.
	/// </summary>
	private float m_ActualSpeed;

	private float m_DeltaSpeed;

	private bool m_IsCarrying;

	private bool m_IsSailing;

	/// <summary>
	/// When set, the boat starts at the first goal with the worker hidden, and its first unpack at
	/// shore only ends the wait.
	/// </summary>
	private bool m_WaitForPier;

	/// <summary>
	/// Resource codes per level: 0 tool, 1 seed, 2 rock, 3 wood, as read by
	/// switchGeneratedResource.
	/// </summary>
	private int[] m_AvailableResources;

	private int m_AvailableLevels;

	public bool WaitForPier
	{
		set
		{
			this.m_WaitForPier = value;
		}
	}

	public int[] AvailableResources
	{
		get
		{
			return this.m_AvailableResources;
		}
	}

	public int AvailableLevels
	{
		get
		{
			return this.m_AvailableLevels;
		}
	}

	public void ConnectNicoleDummy(NicoleWorker standWorker)
	{
		this.m_NicoleWorker = standWorker;
		this.m_NicoleWorker.Show();
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_FakeObstacle.FakeDead = false;
		base.ChangeVisibility(true);
		// Both particle systems are found by child name and may stay null.
		foreach (ParticleSystem particleSystem in base.GetComponentsInChildren<ParticleSystem>())
		{
			if (particleSystem.name == "NicoleWake")
			{
				this.m_Wake = particleSystem;
			}
			if (particleSystem.name == "NicoleKilwater")
			{
				this.m_Kilwater = particleSystem;
			}
		}
		this.StopWake();
		this.m_ShorePosition = base.transform.position;
		this.m_FakeObstacle.AllowActionWhenNotReachable = true;
		this.m_IsCarrying = false;
		this.m_IsSailing = false;
		this.m_workInProgress = false;
	}

	private void Start()
	{
		base.ChangeVisibility(true);
		// Without a connected resource, Start returns early and none of the setup below runs.
		if (this.m_GeneratedResource == null)
		{
			Debug.LogError("NICOLE ERROR: No connected resource!");
			return;
		}
		this.m_GenResObject = this.m_GeneratedResource.GetComponent<ObjectBase>();
		this.m_GenResObject.setOwnedByNicole(this);
		this.m_GenResObject.gameObject.SetActive(false);
		this.m_ShoreField = base.ParentField;
		this.m_FirstGoalField = this.m_NicoleFirstGoal.GetComponent<ObjectBase>().ParentField;
		// The second goal is optional; when it is null the boat returns from the first goal
		// straight to shore.
		this.m_SecondGoalField = ((this.m_NicoleSecondGoal == null) ? null : this.m_NicoleSecondGoal.GetComponent<ObjectBase>().ParentField);
		this.m_NicoleFirstGoal.renderer.enabled = false;
		if (this.m_SecondGoalField != null)
		{
			this.m_NicoleSecondGoal.renderer.enabled = false;
		}
		if (this.m_WaitForPier)
		{
			base.transform.position = this.m_FirstGoalField.transform.position;
			this.m_NicoleWorker.Hide();
		}
		// Four resource objects are created at the connected resource's position, hidden and owned
		// by this boat. After each trip, the one matching the chosen level replaces
		// m_GenResObject.
		this.m_ToolGenResObject = (UnityEngine.Object.Instantiate(this.m_ToolResPrefab, this.m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		this.m_SeedGenResObject = (UnityEngine.Object.Instantiate(this.m_SeedResPrefab, this.m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		this.m_WoodGenResObject = (UnityEngine.Object.Instantiate(this.m_WoodResPrefab, this.m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		this.m_RockGenResObject = (UnityEngine.Object.Instantiate(this.m_RockResPrefab, this.m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		this.m_ToolGenResObject.gameObject.SetActive(false);
		this.m_SeedGenResObject.gameObject.SetActive(false);
		this.m_WoodGenResObject.gameObject.SetActive(false);
		this.m_RockGenResObject.gameObject.SetActive(false);
		this.m_ToolGenResObject.switchSubType("toolResStandOne");
		this.m_SeedGenResObject.switchSubType("seedResStandOne");
		this.m_WoodGenResObject.switchSubType("woodResStandOne");
		this.m_RockGenResObject.switchSubType("rockResStandOne");
		this.m_ToolGenResObject.setOwnedByNicole(this);
		this.m_SeedGenResObject.setOwnedByNicole(this);
		this.m_WoodGenResObject.setOwnedByNicole(this);
		this.m_RockGenResObject.setOwnedByNicole(this);
		this.m_ToolGenResObject.makeAlive();
		this.m_SeedGenResObject.makeAlive();
		this.m_WoodGenResObject.makeAlive();
		this.m_RockGenResObject.makeAlive();
		// Boat levels outside 2 to 4 keep the "One" subtypes set above.
		if (this.m_BoatLevel > 1)
		{
			if (this.m_BoatLevel == 2)
			{
				this.m_ToolGenResObject.switchSubType("toolResStandTwo");
				this.m_SeedGenResObject.switchSubType("seedResStandTwo");
				this.m_WoodGenResObject.switchSubType("woodResStandTwo");
				this.m_RockGenResObject.switchSubType("rockResStandTwo");
			}
			else if (this.m_BoatLevel == 3)
			{
				this.m_ToolGenResObject.switchSubType("toolResStandThree");
				this.m_SeedGenResObject.switchSubType("seedResStandThree");
				this.m_WoodGenResObject.switchSubType("woodResStandThree");
				this.m_RockGenResObject.switchSubType("rockResStandThree");
			}
			else if (this.m_BoatLevel == 4)
			{
				this.m_ToolGenResObject.switchSubType("toolResStandFour");
				this.m_SeedGenResObject.switchSubType("seedResStandFour");
				this.m_WoodGenResObject.switchSubType("woodResStandFour");
				this.m_RockGenResObject.switchSubType("rockResStandFour");
			}
		}
		string[] typeNames = null;
		// Words are separated by spaces and matched in any case. An unknown word leaves its entry
		// at 0, the same as "tool". E.g. "Seed wood" gives two levels with codes {1, 3}.
		typeNames = this.m_SwitchTypes.ToLower().Split(' ');
		if (typeNames != null)
		{
			this.m_AvailableLevels = typeNames.Length;
			this.m_AvailableResources = new int[this.m_AvailableLevels];
			for (int i = 0; i < this.m_AvailableLevels; i++)
			{
				string typeName = typeNames[i].ToLower();
				if (typeName == "tool")
				{
					this.m_AvailableResources[i] = 0;
				}
				else if (typeName == "seed")
				{
					this.m_AvailableResources[i] = 1;
				}
				else if (typeName == "wood")
				{
					this.m_AvailableResources[i] = 3;
				}
				else if (typeName == "rock")
				{
					this.m_AvailableResources[i] = 2;
				}
			}
		}
		this.m_CreatureData.Direction = this.m_IdleDirection;
		this.m_CurrentDirection = this.m_IdleDirection;
		this.m_TargetDirection = this.m_IdleDirection;
		this.setAnimation("Run");
		// The boat starts idle at shore with FakeDead set, so a click opens the choice menu.
		this.m_FakeObstacle.FakeDead = true;
		this.m_GenResObject.makeAlive();
		this.m_FakeObstacle.IndicatorWidth = 1f;
		this.m_FakeObstacle.IndicatorPosition = base.transform.position + new Vector3(0f, -35f);
		this.m_ActualSpeed = this.m_Speed;
		this.m_DeltaSpeed = 0f;
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, delegate(object param)
		{
			this.OnBonusFastStand();
		});
	}

	public void ResourceCollected()
	{
		// This only acts while the boat is at shore. While carrying it starts the unpack;
		// otherwise it clears the red indicator so the boat can be sent again.
		if (this.m_ParentField == this.m_ShoreField)
		{
			if (!this.m_IsSailing && !this.m_WaitForPier)
			{
				this.m_NicoleWorker.Show();
			}
			if (this.m_IsCarrying)
			{
				this.switchGeneratedResource();
			}
			else
			{
				this.m_FakeObstacle.SetIndicatorRed = false;
			}
		}
	}

	public void SetSailForTreause(int level)
	{
		this.m_NicoleWorker.Hide();
		this.m_IsSailing = true;
		this.m_ResourceLevel = level;
		this.m_CurrentDirection = this.m_IdleDirection;
		this.m_TargetDirection = this.m_IdleDirection;
		// The move waits m_PreparingTime before starting, and PlayWake is delayed by the same time
		// so the wake starts as the boat leaves.
		this.Goto_internal(null, this.m_FirstGoalField, this.m_PreparingTime);
		this.SetDirection();
		base.Invoke("PlayWake", this.m_PreparingTime);
	}

	public void PlayWake()
	{
		Singleton<AudioManager>.Instance.PlayFX("g_raft_set_sail");
		if (this.m_Wake != null)
		{
			this.m_Wake.Play();
		}
		if (this.m_Kilwater != null)
		{
			this.m_Kilwater.Play();
		}
	}

	public void StopWake()
	{
		if (this.m_Wake != null)
		{
			this.m_Wake.Stop();
		}
		if (this.m_Kilwater != null)
		{
			this.m_Kilwater.Stop();
		}
	}

	public void SetDirection()
	{
		float wakeRadiusX = 50f;
		float wakeRadiusY = 30f;
		// 6.28 turns the 16 steps into a full circle, placing the wake on a 50 by 30 ellipse
		// offset by (5, -40). E.g. direction 4 gives an angle of about 1.57 and an offset of about
		// (55, -40).
		float angle = 6.28f * this.m_CurrentDirection / 16f;
		float wakeX = Mathf.Sin(angle) * wakeRadiusX + 5f;
		float wakeY = Mathf.Cos(angle) * wakeRadiusY - 40f;
		iTween.Stop(this.m_Wake.gameObject);
		iTween.MoveTo(this.m_Wake.gameObject, new Vector3(wakeX, wakeY) + base.transform.position, this.m_DirectionInterval);
		// The rotation follows the wake's move since the last call, plus a quarter turn and up to
		// 0.2 radians of random jitter.
		this.m_Wake.startRotation = (float)Math.Atan2(this.m_Wake.transform.position.x - this.m_WakePrevPosition.x, this.m_Wake.transform.position.y - this.m_WakePrevPosition.y) + (float)Math.PI / 2f + UnityEngine.Random.Range(-0.2f, 0.2f);
		this.m_Kilwater.startRotation = this.m_Wake.startRotation;
		this.m_WakePrevPosition = this.m_Wake.transform.position;
	}

	public override void OnArrival(Field target)
	{
		this.m_FakeObstacle.IndicatorPosition = base.transform.position + new Vector3(0f, -35f);
		base.OnArrival(target);
		// At the first goal the boat starts carrying and, after m_GoalWaitTime, heads to the
		// second goal if there is one, or else to shore. From the second goal it returns to shore
		// at once.
		if (target == this.m_FirstGoalField)
		{
			this.m_IsCarrying = true;
			if (this.m_SecondGoalField != null)
			{
				this.Goto_internal(null, this.m_SecondGoalField, this.m_GoalWaitTime);
			}
			else
			{
				this.Goto_internal(null, this.m_ShoreField, this.m_GoalWaitTime);
			}
		}
		else if (target == this.m_SecondGoalField)
		{
			this.Goto_internal(null, this.m_ShoreField, 0f);
		}
		else if (target == this.m_ShoreField)
		{
			this.m_FakeObstacle.FakeDead = true;
			// At shore, a live resource while carrying starts the unpack and turns the indicator
			// red. A live resource without cargo goes through ResourceCollected. Any other case
			// leaves the indicator red, so clicks show the unload subtitle.
			if (!this.m_GenResObject.isDead() && this.m_IsCarrying)
			{
				this.switchGeneratedResource();
				this.m_FakeObstacle.SetIndicatorRed = true;
			}
			else if (!this.m_GenResObject.isDead() && !this.m_IsCarrying)
			{
				this.ResourceCollected();
			}
			else
			{
				this.m_FakeObstacle.SetIndicatorRed = true;
			}
			this.m_IsSailing = false;
			this.StopWake();
			Singleton<AudioManager>.Instance.PlayFX("g_raft_moor");
		}
	}

	protected override void FixedUpdate()
	{
		if (this.m_data != null)
		{
			// progress is the fraction of the current leg covered; at 1 or more the boat moves on to
			// the next field.
			float progress = (Time.time - this.m_data.StartTime) * this.m_ActualSpeed * WORKER_SPEED_MOD / this.m_data.Length;
			// On the last leg (empty path) the position is snapped to the leg's end before Step,
			// so the boat stops exactly there.
			if (this.m_path != null && this.m_path.Count == 0 && progress >= 1f)
			{
				base.transform.position = Vector3.Lerp(this.m_data.Begin, this.m_data.End, 1f);
				this.Step();
			}
			else if (progress >= 1f)
			{
				this.Step();
			}
			else
			{
				base.transform.position = Vector3.Lerp(this.m_data.Begin, this.m_data.End, progress);
			}
		}
		this.m_TimeSinceLastDirectionChange += Time.deltaTime;
		if (this.m_TimeSinceLastDirectionChange >= this.m_DirectionInterval)
		{
			// The first interval with a speed gap sets the step to 1/16 of that gap; e.g. actual 2
			// and target 4 gives 0.125 per interval.
			if (this.m_ActualSpeed != this.m_Speed)
			{
				if (this.m_DeltaSpeed == 0f)
				{
					this.m_DeltaSpeed = (this.m_Speed - this.m_ActualSpeed) / 16f;
				}
				this.m_ActualSpeed += this.m_DeltaSpeed;
			}
			else
			{
				this.m_DeltaSpeed = 0f;
			}
			this.m_TimeSinceLastDirectionChange = 0f;
			this.ChangeDirection();
			this.SetDirection();
		}
		// Written every frame so the animation shows the smoothed heading, not the path's raw
		// direction.
		this.m_CreatureData.Direction = this.m_CurrentDirection;
	}

	private void ChangeDirection()
	{
		// Turns one step per call toward the target the short way round the 16 steps. E.g. current
		// 3, target 14: the opposite is 11, so the step is -1 through 2, 1, 0 and 15, taking 5
		// calls instead of 11.
		int step = 0;
		// The opposite of the current direction; e.g. current 3 gives 11. A target exactly opposite turns
		// clockwise.
		int oppositeDirection = this.m_CurrentDirection - 8;
		if (oppositeDirection < 0)
		{
			oppositeDirection += 16;
		}
		if (this.m_TargetDirection != this.m_CurrentDirection)
		{
			if (this.m_TargetDirection == oppositeDirection)
			{
				step = 1;
			}
			else if ((this.m_TargetDirection > oppositeDirection && this.m_TargetDirection < this.m_CurrentDirection) || (this.m_CurrentDirection < 8 && (this.m_TargetDirection > oppositeDirection || this.m_TargetDirection < this.m_CurrentDirection)) || (this.m_CurrentDirection == 8 && this.m_TargetDirection < 8))
			{
				step = -1;
			}
			else if ((this.m_TargetDirection < oppositeDirection && this.m_TargetDirection > this.m_CurrentDirection) || (this.m_CurrentDirection > 8 && (this.m_TargetDirection < oppositeDirection || this.m_TargetDirection > this.m_CurrentDirection)) || (this.m_CurrentDirection == 8 && this.m_TargetDirection > 8))
			{
				step = 1;
			}
			this.m_CurrentDirection += step;
			if (this.m_CurrentDirection > 15)
			{
				this.m_CurrentDirection = 0;
			}
			if (this.m_CurrentDirection < 0)
			{
				this.m_CurrentDirection = 15;
			}
		}
	}

	protected override void Step()
	{
		base.Step();
		// A leg that ends in the shore field is redirected to m_ShorePosition, so the boat returns
		// to its starting spot.
		if (base.ParentField == this.m_ShoreField && this.m_data != null)
		{
			this.m_data.End = this.m_ShorePosition;
		}
		// With no leg left at shore, the target heading returns to idle. Otherwise the path's
		// direction becomes the target, and the creature keeps the current heading so the turn
		// stays gradual.
		if (base.ParentField == this.m_ShoreField && this.m_data == null)
		{
			this.m_TargetDirection = this.m_IdleDirection;
			this.m_CreatureData.Direction = this.m_CurrentDirection;
		}
		else
		{
			this.m_TargetDirection = this.m_CreatureData.Direction;
			this.m_CreatureData.Direction = this.m_CurrentDirection;
		}
	}

	public override string getRunAnimationName()
	{
		if (this.m_IsCarrying)
		{
			return "Carry";
		}
		return "Run";
	}

	private void switchGeneratedResource()
	{
		// The first unpack after waiting for the pier only shows the worker and clears the flag;
		// no resource is produced.
		if (this.m_WaitForPier)
		{
			this.m_WaitForPier = false;
			this.m_NicoleWorker.Show();
			return;
		}
		this.m_ToolGenResObject.gameObject.SetActive(false);
		this.m_SeedGenResObject.gameObject.SetActive(false);
		this.m_WoodGenResObject.gameObject.SetActive(false);
		this.m_RockGenResObject.gameObject.SetActive(false);
		// E.g. level 2 with "seed wood" reads code 3 and picks the wood object.
		switch (this.m_AvailableResources[this.m_ResourceLevel - 1])
		{
		case 0:
			this.m_GenResObject = this.m_ToolGenResObject;
			break;
		case 1:
			this.m_GenResObject = this.m_SeedGenResObject;
			break;
		case 2:
			this.m_GenResObject = this.m_RockGenResObject;
			break;
		case 3:
			this.m_GenResObject = this.m_WoodGenResObject;
			break;
		}
		this.m_CurrentResSpawnTime = this.m_UnpackTime;
		// Stored so OnBonusFastStand can work out how much unpack time remains.
		this.m_ResSpawnStartTime = Time.timeSinceLevelLoad;
		if (BonusMenu.FastStand)
		{
			this.m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
		}
		if (this.m_CurrentResSpawnTime > 0f)
		{
			if (this.m_ProgressBar != null)
			{
				UnityEngine.Object.Destroy(this.m_ProgressBar.gameObject);
			}
			this.m_ProgressBar = (UnityEngine.Object.Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject).GetComponent<ProgressBar>();
			this.m_ProgressBar.ActivateProgressBar(base.transform.position, this.m_CurrentResSpawnTime, true, Singleton<SortedRaycastManager>.Instance.InteractWith(base.gameObject));
		}
		// Below or at zero time no progress bar is made, but RespawnResource is still scheduled.
		base.Invoke("RespawnResource", this.m_CurrentResSpawnTime);
		this.m_workInProgress = true;
		this.m_NicoleWorker.Show();
		this.m_NicoleWorker.UnpackResource();
	}

	private void RespawnResource()
	{
		SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
		// The trophy count grows by 3, 5, 7 or 9 for boat levels 1 to 4; other levels add nothing.
		// The unlock is attempted on every unpack once the count is 200 or more.
		switch (this.m_BoatLevel)
		{
		case 1:
			profileData.TrophyNicoleCount += 3;
			break;
		case 2:
			profileData.TrophyNicoleCount += 5;
			break;
		case 3:
			profileData.TrophyNicoleCount += 7;
			break;
		case 4:
			profileData.TrophyNicoleCount += 9;
			break;
		}
		if (profileData.TrophyNicoleCount >= 200)
		{
			profileData.UnlockTrophy("trophyRealNicoleRes", 3);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealNicoleRes", 3);
		}
		this.m_workInProgress = false;
		this.m_FakeObstacle.SetIndicatorRed = false;
		this.m_NicoleWorker.SetIdle();
		this.m_GenResObject.gameObject.SetActive(true);
		this.m_GenResObject.makeDead();
		// Cleared so the next shore call to ResourceCollected clears the indicator instead of
		// unpacking again.
		this.m_IsCarrying = false;
		this.setAnimation("Run");
	}

	public string OriginalBalanceID
	{
		get
		{
			return "Nicole";
		}
	}

	protected void OnSortedMouseUp()
	{
		// Clicks only work while the boat is idle at shore. A red indicator shows the unload
		// subtitle instead of the menu.
		if (this.m_FakeObstacle.FakeDead)
		{
			if (this.m_FakeObstacle.SetIndicatorRed)
			{
				IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.UnloadSailboat, false);
			}
			else
			{
				IngameMenu.Instance.ChoiceMenu.Show(this, true);
			}
		}
	}

	public void OnSortedMouseEnter()
	{
		if (this.m_ProgressBar != null)
		{
			this.m_ProgressBar.Show();
		}
	}

	public void OnSortedMouseExit()
	{
		if (this.m_ProgressBar != null)
		{
			this.m_ProgressBar.Hide();
		}
	}

	public void ResourceChosen(int level)
	{
		// Clearing FakeDead makes clicks do nothing during the trip.
		this.m_FakeObstacle.FakeDead = false;
		this.SetSailForTreause(level);
	}

	public void OnPierBuild()
	{
		this.PlayWake();
		// This acts as if the boat had reached the first goal, sending it on toward shore. The
		// flags are cleared afterwards, so the boat comes back empty and does not wait for the
		// pier.
		this.OnArrival(this.m_FirstGoalField);
		this.m_IsCarrying = false;
		this.m_WaitForPier = false;
	}

	private void OnBonusFastStand()
	{
		// Nothing is rescaled unless a respawn is pending.
		if (!base.IsInvoking("RespawnResource"))
		{
			return;
		}
		base.CancelInvoke("RespawnResource");
		float timeSinceLevelLoad = Time.timeSinceLevelLoad;
		// Remaining time is the time last set for the unpack minus time spent since, then scaled
		// by the bonus. E.g. 2 s unpack, 0.5 s spent, modifier 0.5 when on: 0.75 s left.
		this.m_CurrentResSpawnTime -= timeSinceLevelLoad - this.m_ResSpawnStartTime;
		this.m_ResSpawnStartTime = timeSinceLevelLoad;
		if (BonusMenu.FastStand)
		{
			this.m_CurrentResSpawnTime *= BonusMenu.Instance.GetModifier("fastStand");
		}
		else
		{
			// Dividing when the bonus turns off undoes the earlier multiply. E.g. 1 s unpack under the
			// bonus, 0.5 s spent, modifier 0.5: 1 s left.
			this.m_CurrentResSpawnTime /= BonusMenu.Instance.GetModifier("fastStand");
		}
		// Clamped to the range 0 to m_UnpackTime.
		this.m_CurrentResSpawnTime = Math.Min(Math.Max(0f, this.m_CurrentResSpawnTime), this.m_UnpackTime);
		Debug.Log(this.m_CurrentResSpawnTime);
		if (this.m_ProgressBar != null)
		{
			this.m_ProgressBar.SetTime(this.m_CurrentResSpawnTime);
		}
		base.Invoke("RespawnResource", this.m_CurrentResSpawnTime);
	}

	protected void stopRespawn()
	{
		if (base.IsInvoking("RespawnResource"))
		{
			base.CancelInvoke("RespawnResource");
			this.m_NicoleWorker.SetIdle();
		}
		if (this.m_ProgressBar != null)
		{
			this.m_ProgressBar.OnFinishMove();
		}
	}

	protected override void OnLevelFinished()
	{
		this.stopRespawn();
		// At sea or while waiting for the pier, the boat's movement state is cleared and it is
		// marked busy, so it stays where it is.
		if (base.ParentField != this.m_ShoreField || this.m_WaitForPier)
		{
			this.m_TargetObj = null;
			this.m_data = null;
			this.m_TargetField = null;
			base.Busy = true;
		}
		else
		{
			this.m_NicoleWorker.Show();
			if (!this.m_WaitForPier && Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd)
			{
				this.m_NicoleWorker.GetComponent<Animator>().Play("Happy");
			}
			else
			{
				this.m_NicoleWorker.SetIdle();
			}
		}
		// The worker's total rest time must be under 10 seconds but not zero.
		if (this.m_NicoleWorker.TotalRestTime < 10f && this.m_NicoleWorker.TotalRestTime != 0f)
		{
			Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealChalNicole", 3);
			Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealChalNicole", 3);
		}
	}
}
