/*
 * Runs a one-level stand that makes a coin and lobs it onto a neighbouring field whenever the
 * resource respawns. Start works out which side the coin should land on and hides the coin at
 * level zero. respawnResource chains timed tweens so the coin makes one high hop and one low hop
 * across its field. The afterLand callback marks the coin dead only once it has come to rest. Each
 * finished action also counts toward the "trophyCECatStatue" trophy tiers.
 */
using UnityEngine;

public class CashStatue : Stand
{
	private const float SECOND_LOB_APEX_OFFSET	= 0.75f;
	
	private Field m_CoinField;
	private bool m_SpawnToLeft;
	
	private ParticleSystem particle;
	
	protected override void Start()
	{
		base.Start();
		m_maxLevel = 1;
		
		// Removes the base stand's BonusFastStand binding, so this stand ignores that bonus.
		Singleton<EventManager>.Instance.Unbind(GameEvent.BonusFastStand, this);
		
		m_CoinField = m_GenResObject.ParentField;
		Vector3 werePos = m_CoinField.transform.position;
		Vector3 objPos = transform.position;
		// The coin travels away from the statue: when the statue is to the right of the coin's
		// field, the coin spawns on the field's right edge and moves left.
		m_SpawnToLeft = (objPos.x > werePos.x);
		
		particle = GetComponentInChildren<ParticleSystem>();
		particle.Stop();
		
		if (m_level == 0)
		{
			Coin coin = m_GenResObject as Coin;
			if (coin != null)
			{
				coin.IsDead = false;
				coin.gameObject.SetActive (false);
			}
		}
	}
	
	protected override void OnActionFinish()
	{
		// check harvest CE trophies
		SaveData _save = Singleton<SaveManager>.Instance.ProfileData;
		_save.TrophyCECatStatueCount++;
		// Trophy tiers unlock on exactly the 1st, 4th and 8th harvest.
		switch (_save.TrophyCECatStatueCount)
		{
			case 1: _save.UnlockTrophy("trophyCECatStatue", 1); break;
			case 4: _save.UnlockTrophy("trophyCECatStatue", 2); break;
			case 8: _save.UnlockTrophy("trophyCECatStatue", 3); break;
		}
		
		base.OnActionFinish();
	}
	
	protected override void respawnResource()
	{
		m_GeneratedResource.SetActive(true);
		Coin coin = m_GenResObject as Coin;
		if (coin != null)
			coin.IsDead = false;
		
		Vector3 werePos = m_CoinField.transform.position;
		
		// somersault (it's more like spinning) calculations
		Vector3 pos_initial = werePos;
		Vector3 pos_intermed_1 = pos_initial;
		Vector3 pos_intermed_2 = pos_initial;
		Vector3 pos_apex = pos_initial;
		Vector3 pos_intermed_3 = pos_initial;
		Vector3 pos_final = pos_initial;
		
		// The field's half-width; the coin starts on one edge and ends on the opposite one, at a
		// distance of width from the centre.
		float width = m_CoinField.renderer.bounds.extents.x;

		if (m_SpawnToLeft)
		{
			m_GeneratedResource.transform.position = new Vector3(
				werePos.x + width,
				transform.position.y, 0);
			
			// lob one calc points
			pos_intermed_1 = new Vector3(werePos.x + width * 0.5f, werePos.y, 0);
			pos_apex = new Vector3(werePos.x, werePos.y + 20, 0);
			pos_intermed_2 = new Vector3(werePos.x - width * 0.5f, werePos.y, 0);
			
			// lob two calc points
			pos_intermed_3 = new Vector3(werePos.x - width * SECOND_LOB_APEX_OFFSET, werePos.y + 10, 0);
			pos_final = new Vector3(werePos.x - width * 1, werePos.y, 0);
		}
		else
		{
			m_GeneratedResource.transform.position = new Vector3(
				werePos.x - width,
				transform.position.y, 0);
			
			// lob one calc points
			pos_intermed_1 = new Vector3(werePos.x - width * 0.5f, werePos.y, 0);
			pos_apex = new Vector3(werePos.x, werePos.y + 20, 0);
			pos_intermed_2 = new Vector3(werePos.x + width * 0.5f, werePos.y, 0);
			
			// lob two calc points
			pos_intermed_3 = new Vector3(werePos.x + width * SECOND_LOB_APEX_OFFSET, werePos.y + 10, 0);
			pos_final = new Vector3(werePos.x + width * 1, werePos.y, 0);
		}

		// The timeline runs 0–0.30 s to the half-width point, then 0.30–0.4875 up to the apex 20
		// units high. After that comes 0.4875–0.675 down past the centre, 0.675–0.7875 up 10
		// units, and 0.7875–0.9 down to the far edge. Each delay equals the end time of the
		// previous tween.
		var vec_to_1 = iTween.Hash("position", pos_intermed_1, "time", 0.30f,
			"easeType", iTween.EaseType.easeInSine);
		iTween.FadeTo(m_GeneratedResource, 1, 0.5f);
		iTween.MoveTo(m_GeneratedResource, vec_to_1);

		var vec_up_1 = iTween.Hash("position", pos_apex, "time", 0.30f * 0.625f,
			"delay", 0.30f,
			"easeType", iTween.EaseType.easeOutSine);
		iTween.MoveTo(m_GeneratedResource, vec_up_1);
		
		var vec_to_2 = iTween.Hash("position", pos_intermed_2, "time", 0.30f * 0.625f,
			"delay", 0.4875f,
			"easeType", iTween.EaseType.easeInSine, "oncomplete", "afterSecondLob", "oncompletetarget", gameObject);
		iTween.MoveTo(m_GeneratedResource, vec_to_2);

		var vec_up_2 = iTween.Hash("position", pos_intermed_3, "time", 0.30f * 0.375f,
			"delay", 0.675f,
			"easeType", iTween.EaseType.easeOutSine);
		iTween.MoveTo(m_GeneratedResource, vec_up_2);
		
		var vec_down = iTween.Hash("position", pos_final, "time", 0.30f * 0.375f,
			"delay", 0.7875f,
			"easeType", iTween.EaseType.easeInSine, "oncomplete", "afterLand", "oncompletetarget", gameObject);
		iTween.MoveTo(m_GeneratedResource, vec_down);
		
		// reset the coin's creature counters and restart its animation
		if (coin != null)
		{
			coin.resetCreatureCounters();
			
			var anim = coin.GetComponent<Animator>();
			// Restarts the coin animation at 43% of its clip.
			anim.Play("Coin", -1, 0.43f);
		}
		particle.Play();
		
		Singleton<AudioManager>.Instance.PlayFX("g_respawn_coin", transform, 1.0f);
	}
	
	private void afterLand()
	{
		// Until this runs at landing, the coin's IsDead stays false, as set at the start of
		// respawnResource.
		Coin coin = m_GenResObject as Coin;
		if (coin != null)
			coin.IsDead = true;
	}
	
	/// <summary>
	/// Both overrides are empty, so the base stand's resource switching and animation speed changes
	/// do nothing for this statue.
	/// </summary>
	protected override void switchGeneratedResource() {}

	protected override void UpdateAnimationSpeed() {}
}
