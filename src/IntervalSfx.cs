using UnityEngine;

/// <summary>
/// A sound that repeats at random intervals while its owner calls Update, e.g. the geyser of an
/// obstacle or the steps of a creature. Shared by ObjectBase and CreatureBase as _sfx.
/// </summary>
public class IntervalSfx
{
	/// <summary>
	/// The sound to play; nothing is played while it is null or empty.
	/// </summary>
	public string SFX;

	/// <summary>
	/// Minimum (x) and maximum (y) seconds between two plays.
	/// </summary>
	public Vector2 Interval;

	private float m_NextTime = -1f;

	/// <summary>
	/// Plays the sound at the given transform once the random wait has passed, then picks the next
	/// wait. The first call only starts the wait.
	/// </summary>
	public void Update(Transform t)
	{
		if (string.IsNullOrEmpty(SFX))
		{
			return;
		}

		if (m_NextTime < 0f)
		{
			m_NextTime = Time.time + Random.Range(Interval.x, Interval.y);
			return;
		}

		if (Time.time >= m_NextTime)
		{
			Singleton<AudioManager>.Instance.PlayFX(SFX, t, 1.0f);
			m_NextTime = Time.time + Random.Range(Interval.x, Interval.y);
		}
	}
}
