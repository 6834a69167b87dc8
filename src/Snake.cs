/*
 * An obstacle creature that starts with random acting on until a fake action begins. When the
 * action finishes, it plays a one-shot particle effect and removes itself, counting the kill
 * toward a saved trophy. A snake missing from loaded state is removed without counting. Party
 * guests, marked by m_Home, report no UniqueID.
 */
using System;
using UnityEngine;

public class Snake : ObstacleCreature
{
	public UnityEngine.Object m_DestroyEffectPrefab;
	private bool m_IsAlive;
	
	override protected void Awake()
	{
		base.Awake();

		//Handle flipx dynamic field...
		DynamicFields df = GetComponent<DynamicFields>();
		// Mirrors the snake horizontally by forcing the x scale to -1.
		if (df != null  &&  df.HasField("flipx")  &&  Utils.ToBool(df.GetValue("flipx")))
		{
			transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
		}
	
		m_FakeObstacle.FakeDead = true;
		m_ParentField = Field.FindNearest(this);
		m_IsAlive = true;
		IsAtHome = false;
		m_AttackMode = false;
		m_ActingRandomly = true;
		
		_sfx.SFX = "g_snake";
		_sfx.Interval = new Vector2(15, 30);
	}
	
	public void Start()
	{
		ChangeVisibility(m_IsAlive);
		setAnimation("General", "Idle", 1f, UnityEngine.Random.value);
	}
	
	public override string UniqueID
	{
		get
		{
			if (m_Home != null) //Party guest
			{
				return null;
			}
			return String.Format("{0}_{1}_{2}_creature", name, transform.position.x, transform.position.y);
		}
	}
	
	public override void StateContextNotFound()
	{
		if (m_Home != null) //Party guest
		{
			return;
		}

		// Killed in an earlier session: removed without counting the kill again.
		m_IsAlive = false;
		// Calling the base directly skips this class's override, which is where kills are counted.
		base.killYourself();
	}
	
	public override void OnFakeActionStarted()
	{
		// Stops random acting while the fake action plays out.
		m_ActingRandomly = false;
	}

	public override void OnFakeActionFinished()
	{
		SwitchToDeath();
		Singleton<AudioManager>.Instance.PlayFX("g_snake_disappear", transform.position);
		base.OnFakeActionFinished();
	}

	void SwitchToDeath()
	{
		ParticleSystem dyingEffect = (Instantiate(m_DestroyEffectPrefab, transform.position, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
		dyingEffect.loop = false;
		StartCoroutine(Utils.PlayEffect(dyingEffect, false));
		killYourself();
	}
		
	protected override void killYourself()
	{
		m_IsAlive = false;
				
		SaveData sd = Singleton<SaveManager>.Instance.ProfileData;
		// The count rises before the switch, so the 1st, 20th and 50th kills unlock trophy tiers
		// 1, 2 and 3.
		sd.TrophyAnimalCount++;
		
		Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1);

		switch (sd.TrophyAnimalCount)
		{
			case 1:
				sd.UnlockTrophy("trophyRealAnimals", 1);
				break;
			case 20:
				sd.UnlockTrophy("trophyRealAnimals", 2);
				break;
			case 50:
				sd.UnlockTrophy("trophyRealAnimals", 3);
				break;
		}
		
		Singleton<SaveManager>.Instance.SaveProfile();
			
		
		
		base.killYourself();
	}
	
	override public int GetRaycastPriority()
	{
		if (m_ParentField == null) return 0;
		if (!m_IsAlive) return 0;
		if (!m_ParentField.IsReachable) return 1;
		return 3;
	}
}
