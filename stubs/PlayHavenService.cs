using UnityEngine;

/// <summary>
/// Stand-in for the ad and notification service. There is no service here, so there is never a
/// notification to open.
/// </summary>
public class PlayHavenService
{
	private static readonly PlayHavenService s_Instance = new PlayHavenService();

	public static PlayHavenService Instance { get { return s_Instance; } }

	public void OpenNotification()
	{
		Debug.Log("PlayHavenService: no notification to open");
	}
}
