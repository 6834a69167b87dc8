using UnityEngine;

/// <summary>
/// The level clock of the ingame menu. GameWorld sets the level and expert times once and then the
/// remaining time every frame; the clock shows it and keeps the time medal state that the summary
/// reads.
/// </summary>
public class Clock : MonoBehaviour
{
	/// <summary>
	/// Ordered from worst to best: the summary counts everything from NoTimeBonus up as silver time.
	/// </summary>
	public enum ELevelTimeState
	{
		TimeUp,
		NoTimeBonus,
		Gold
	}

	private TextMesh m_Label;
	private float m_LevelTime;
	private float m_ExpertTime;
	private float m_TimeLeft;
	private ELevelTimeState m_LevelTimeState = ELevelTimeState.Gold;

	public ELevelTimeState LevelTimeState
	{
		get { return m_LevelTimeState; }
	}

	/// <summary>
	/// Seconds left. Gold while the time used (level time minus time left) is within the expert
	/// time, NoTimeBonus while any time is left, TimeUp after that.
	/// </summary>
	public float TimeLeft
	{
		get { return m_TimeLeft; }
		set
		{
			m_TimeLeft = value;

			if (m_TimeLeft <= 0f)
			{
				m_LevelTimeState = ELevelTimeState.TimeUp;
			}
			else if (m_LevelTime - m_TimeLeft <= m_ExpertTime)
			{
				m_LevelTimeState = ELevelTimeState.Gold;
			}
			else
			{
				m_LevelTimeState = ELevelTimeState.NoTimeBonus;
			}

			if (m_Label != null)
			{
				m_Label.text = Utils.TimeToString(m_TimeLeft);
			}
		}
	}

	void Awake()
	{
		m_Label = GetComponentInChildren<TextMesh>();
	}

	/// <summary>
	/// Both times in seconds; the clock starts full.
	/// </summary>
	public void Initialize(float levelTime, float expertTime)
	{
		m_LevelTime = levelTime;
		m_ExpertTime = expertTime;
		TimeLeft = levelTime;
	}
}
