// Stand-in for Google Analytics for Unity's GoogleAnalyticsV4 (written fresh from the plug-in's documented behaviour): no analytics service is called; hits are recorded and logged, and a dispatch only logs them as sent nowhere.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	// Hits logged and not dispatched yet, and hits dispatched (kept for the host and tests).
	public readonly List<string> PendingHits = new List<string>();
	public readonly List<string> DispatchedHits = new List<string>();

	// A screen view hit.
	public void LogScreen(string title)
	{
		PendingHits.Add("screen:" + title);
		Debug.Log("[GoogleAnalyticsV4 stand-in] screen " + title);
	}

	// Sends the hits waiting: here they are only logged.
	public void DispatchHits()
	{
		Debug.Log("[GoogleAnalyticsV4 stand-in] dispatch " + PendingHits.Count + " hit(s): not sent");
		DispatchedHits.AddRange(PendingHits);
		PendingHits.Clear();
	}
}
