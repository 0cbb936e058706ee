// Stand-in for unity-webview's WebViewObject (a GitHub-only plugin): there is no browser here, so it
// records what it was asked to show (URL, margins, visibility) and reports each load to the ld callback.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> m_onLoaded;

	public string Url { get; private set; }
	public bool Visible { get; private set; }
	/// <summary>Left, top, right, bottom.</summary>
	public RectOffset Margins { get; private set; }
	public bool Initialized { get; private set; }

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
		Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false,
		Action<string> started = null, Action<string> hooked = null)
	{
		m_onLoaded = ld;
		Initialized = true;
	}

	public void LoadURL(string url)
	{
		Url = url;
		m_onLoaded?.Invoke(url);
	}

	public void SetMargins(int left, int top, int right, int bottom, bool relative = false)
	{
		Margins = new RectOffset(left, right, top, bottom);
	}

	public void SetVisibility(bool v) { Visible = v; }
}
