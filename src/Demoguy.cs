/*
 * Makes a worker that, after finishing work on a DemoSmall or DemoBig object, plays a Blow
 * animation and shows an explosion before the action completes. Any other object, including
 * DemoPit and DemoTNT, finishes at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class Demoguy : Worker
{

	public UnityEngine.Object BigExplosionPrefab;
	public UnityEngine.Object SmallExplosionPrefab;
	GameObject m_Explosion;
	ObjectBase m_ExplodingObject;
	bool m_isBig;
	
	protected override void Awake()
	{
		base.Awake();
		m_HumanResourceType = HumanResourceType.Demoguy;
	}
	
	public override void OnActionFinished( ObjectBase obj )
	{
		string balanceBase = obj.ObjectLevelObject.BalanceIDBase;
		
		if (balanceBase == "DemoPit" || balanceBase == "DemoTNT") base.OnActionFinished (obj);
		
		else if (balanceBase.Contains ("DemoSmall"))
		{
			m_isBig = false;
			m_ExplodingObject = obj;
			StartCoroutine(AfterActionFinished());
			setAnimation("Blow", null, 1.0f, 0.0f);
			// The object is set back to frame 0 right away, while the explosion is still pending.
			obj.SetFrame(0);			
		}
		else if (balanceBase.Contains ("DemoBig"))
		{
			m_isBig = true;
			m_ExplodingObject = obj;
			StartCoroutine(AfterActionFinished());
			setAnimation("Blow", null, 1.0f, 0.0f);
			obj.SetFrame(0);
		}		
		
		else base.OnActionFinished (obj);
	}
	
	public IEnumerator AfterActionFinished()
	{		
		// The explosion appears 0.8 seconds after the blow starts and the action completes 0.2
		// seconds later; only then does the object get makeAlive and the blast sound play.
		yield return new WaitForSeconds(0.8f);
		
		m_Explosion = null;
		if (m_isBig)
		{
			if (BigExplosionPrefab != null) m_Explosion = Instantiate(BigExplosionPrefab) as GameObject;
		}
		else
		{
			if (SmallExplosionPrefab != null) m_Explosion = Instantiate(SmallExplosionPrefab) as GameObject;
		}
		
		// A missing prefab leaves m_Explosion unset here: no explosion is shown.
		if (m_Explosion != null) m_Explosion.transform.position = m_ExplodingObject.transform.position;
		yield return new WaitForSeconds(0.2f);	
		base.OnActionFinished(m_ExplodingObject);
		m_ExplodingObject.makeAlive();
		Singleton<AudioManager>.Instance.PlayFX( "g_tnt_blow", m_ExplodingObject.transform, 1f);
	}
}
