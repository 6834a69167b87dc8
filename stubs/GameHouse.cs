using System;
using UnityEngine;

/// <summary>
/// Stand-in for the publisher's interstitial service. There is no service here, so no content is
/// ever fetched and Present shows nothing: the caller goes on at once and OnClosed is never raised.
/// </summary>
public class GameHouse : Singleton<GameHouse>
{
	public Action OnClosed { get; set; }

	/// <summary>
	/// True only when an interstitial is on screen; OnClosed then follows its close.
	/// </summary>
	public bool Present()
	{
		return false;
	}

	public void StartRequesting()
	{
		Debug.Log("GameHouse: no service to request content from");
	}
}
