using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stand-in for the analytics service: the session and its events are written to the log.
/// </summary>
public class Flurry : Singleton<Flurry>
{
	private bool m_SessionStarted;

	public void StartSession()
	{
		m_SessionStarted = true;
		Debug.Log("Flurry: session started");
	}

	public void LogEvent(string eventName, bool timed)
	{
		LogEvent(eventName, new Dictionary<string, string>(), timed);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		if (!m_SessionStarted) return;
		Debug.Log("Flurry: " + eventName + (timed ? " (timed)" : "") + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
	}
}
