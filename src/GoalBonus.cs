/*
 * Shows the level's bonus goal as a label with a coloured status dot and updates it whenever a
 * plant action finishes. Start picks the layout by device class, sets the text and binds to the
 * event, which calls CheckBonusDesign to map the current bonus result to one of the three Mark
 * methods. The completed and failed flags let the dot change freely while the colour, sound and
 * particle effect happen only on an actual change of state.
 */
using UnityEngine;

public class GoalBonus : MonoBehaviour
{
	public Font m_BonusMobileFont;

	private GuiBehavior m_Beh;
	private GuiBehavior m_Dot;

	private GuiResizable m_Background;

	private bool m_Completed;
	private bool m_Neutral;
	private bool m_Failed;

	void Start()
	{
		m_Beh = gameObject.GetComponent<GuiBehavior>();
		m_Background = gameObject.GetComponent<GuiResizable>();

		foreach (Transform child in transform)
		{
			switch (child.name)
			{
				case "dot": { m_Dot = child.GetComponent<GuiBehavior>(); break; }
			}
		}

		// On tablets the label shows the level's own goal text and the collider is turned off;
		// otherwise a generic text with a smaller font and a fixed offset is used.
		if (MobileUtils.IsTablet)
		{
			Text = Singleton<LangManager>.Instance.GetGoalText(Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal);
			collider2D.enabled = false;
		} 
		else
		{
			m_Beh.Label.characterSize = 7;
			m_Beh.Label.fontSize = 35;
			m_Beh.Label.transform.position += new Vector3(-1,-2);

			m_Beh.Label.font = m_BonusMobileFont;
			m_Beh.Label.renderer.material = m_BonusMobileFont.material;

			gameObject.GetComponent<GuiResponsive>().Offset = new Vector2(0, 34);

			Text = Singleton<LangManager>.Instance.GetText("bonusGoal");
		}

		Singleton<EventManager>.Instance.Bind(GameEvent.PlantActionFinished, this, delegate(object param) 
		                                      {
			CheckBonusDesign();
		});
		
		MarkNeutral();
	}

	void OnDestroy()
	{
		// the singleton might be wiped out before this object
		if (Singleton<EventManager>.Instance)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}

	void CheckBonusDesign()
	{
		BonusResult result = BonusDesignGoals.CurrentResult();
		
		switch (result)
		{
			case BonusResult.Complete: { MarkComplete(); break; }
			case BonusResult.Fail: { MarkFailed(); break; }
			default: { MarkNeutral(); break; }
		}
	}

	public void MarkNeutral()
	{
		// Clearing both flags lets a later MarkComplete or MarkFailed play its sound and effect
		// again.
		m_Dot.FrameGlobal = 0;
		m_Completed = false;
		m_Failed = false;
		m_Beh.Label.color = new Color(1f, 1f, 0.4f);
	}

	public void MarkComplete()
	{
		// The dot frame is set on every call, but what follows runs only on a change into the
		// completed state.
		m_Dot.FrameGlobal = 1;
		if (m_Completed)
			return;
		
		m_Completed = true;
		m_Failed = false;
		m_Beh.Label.color = new Color(0.4f, 1f, 0.4f);
		
		Singleton<AudioManager>.Instance.PlayFX("g_goal_bonus_complete");

		if (MobileUtils.IsTablet)
		{
			GameObject fxObj = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
			PlayGoalEffect(fxObj.GetComponentInChildren<ParticleSystem>());
		}
	}

	public void MarkFailed()
	{
		m_Dot.FrameGlobal = 2;
		if (m_Failed)
			return;
		
		m_Completed = false;
		m_Failed = true;
		m_Beh.Label.color = new Color(1f, 0.4f, 0.4f);

		if (MobileUtils.IsTablet)
		{
			GameObject fxObj = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
			PlayGoalEffect(fxObj.GetComponentInChildren<ParticleSystem>());
		}
	}

	public string Text
	{
		set {
			// Does nothing until Start has found the GuiBehavior, so the text can only be set once
			// Start has run.
			if (m_Beh == null)
				return;

			m_Beh.Label.text = value;
			float size = Utils.GetPixelSize(m_Beh.Label).x;
			// The background content width is twice the label's measured pixel width, and the dot
			// is placed just past its right edge.
			m_Background.PixelContentSize = new Vector2(size * 2, m_Background.PixelContentSize.y);

			GameObject dotObj = m_Beh.FindChild("dot");
			if (dotObj != null)
			{
				dotObj.transform.position = new Vector3(gameObject.transform.position.x + m_Background.PixelContentSize.x * 0.5f + dotObj.renderer.bounds.size.x * 0.25f, gameObject.transform.position.y, dotObj.transform.position.z);
			}

			GuiResponsive responsive = gameObject.GetComponent<GuiResponsive>();
			responsive.Offset = new Vector2(-m_Background.PixelContentSize.x * 0.5f - dotObj.renderer.bounds.size.x * 0.9f + 6f, responsive.Offset.y);
		}
	}

	public void PlayGoalEffect(ParticleSystem fx)
	{
		Transform label = transform.FindChild("label");
		Vector3 pos = label.renderer.bounds.center;
		// The effect starts at the left edge of the label, half its width from the centre.
		pos.x -= label.renderer.bounds.extents.x;
		fx.transform.position = pos;
		StartCoroutine(Utils.PlayEffect(fx));
	}
}
