using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the platform's sign-in and achievements service. There is no platform here, so
/// signing in fails and the player stays signed out; reported progress and unlocked tiers are
/// only kept and logged.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
	private Dictionary<string, int> m_Progress = new Dictionary<string, int>();
	private Dictionary<string, int> m_Tiers = new Dictionary<string, int>();

	public bool IsSignedIn { get; private set; }

	public void SignIn()
	{
		Debug.Log("SocialManager: no platform to sign in to");
		IsSignedIn = false;
	}

	public void ShowAchievements()
	{
		Debug.Log("SocialManager: no achievements view");
	}

	/// <summary>
	/// Adds to the achievement's progress.
	/// </summary>
	public void ReportAchievement(string id, int amount)
	{
		int progress;
		m_Progress.TryGetValue(id, out progress);
		m_Progress[id] = progress + amount;
		Debug.Log("SocialManager: " + id + " progress " + m_Progress[id]);
	}

	/// <summary>
	/// Raises the achievement to the tier (1 bronze to 3 gold); a lower tier changes nothing.
	/// </summary>
	public void UnlockAchievement(string id, int level)
	{
		int tier;
		m_Tiers.TryGetValue(id, out tier);
		if (level <= tier) return;
		m_Tiers[id] = level;
		Debug.Log("SocialManager: " + id + " unlocked at tier " + level);
	}
}
