// Stand-in for unity-webview's WebViewObject (written fresh from the plug-in's documented behaviour): no browser is rebuilt and nothing is fetched; it keeps the URL and visibility, logs the URL, and calls the "loaded" callback with the URL on the next frame.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> m_OnLoaded;

	// The page it would show (kept for the host and tests; the plug-in itself has no getters but
	// GetVisibility).
	public string Url { get; private set; }
	bool m_Visible;

	// cb: messages from the page's JavaScript (none here); err: load errors (none here); ld: a page
	// finished loading. transparent and ua only style the browser.
	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld)
	{
		m_OnLoaded = ld;
	}

	// Margins of the view inside the screen, in pixels: they only place the browser (none here).
	public void SetMargins(int left, int top, int right, int bottom) { }

	public void SetVisibility(bool visible) { m_Visible = visible; }

	public bool GetVisibility() { return m_Visible; }

	public void LoadURL(string url)
	{
		Url = url;
		Debug.Log("[WebViewObject stand-in] load " + url + " (no browser: not fetched)");
		Action<string> loaded = m_OnLoaded;
		if (loaded != null) Engine.Post(() => { if (this) loaded(url); });
	}

	// No page runs here: the script is logged and dropped.
	public void EvaluateJS(string js)
	{
		Debug.Log("[WebViewObject stand-in] EvaluateJS (" + js.Length + " chars) dropped: no browser");
	}
}
