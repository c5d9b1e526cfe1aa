/*
 * Shows a web page inside a large popup, using the WebViewObject on the same object. Open records
 * the URI and opens the popup. The popup's open event loads the page and its close event hides the
 * native view; both are hooked the first time the popup property is read. Loading shows the
 * scene's connecting indicator, which the error and loaded callbacks hide again.
 */
using UnityEngine;
using System;
using Library.Common;

/// <summary>
/// Web表示用ポップアップパーツ
/// WebViewObjectが必要
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/WebViewPane")]
[RequireComponent(typeof(WebViewObject))]
[RequireComponent(typeof(cLargePopup))]
public class cWebViewPopup : cMonoBehaviourEx
{
	[Serializable]
	public struct Margin
	{
		public int left,top,right,bottom;
	}

	[SerializeField]
	public Margin webFrame = new Margin();
	
	cLargePopup _popup;

	cLargePopup popup
	{
		get
		{
			// Listeners are added only while the cache is empty, so each is registered once.
			if (_popup == null) {
				_popup = this.GetComponent<cLargePopup> ();
				_popup.onOpened.AddListener(() => LoadWeb(uri));
				_popup.onClose.AddListener(() => webViewObject.SetVisibility(false));
			}
			return _popup;
		}
	}

	WebViewObject _webViewObject;
	
	WebViewObject webViewObject
	{
		get
		{
			if (_webViewObject == null) {
				_webViewObject = this.GetComponent<WebViewObject> ();
			}
			return _webViewObject;
		}
	}

	Uri uri;
	
	public void Open(Uri uri, string title)
	{
		// The URI is set before opening because the onOpened handler reads this field when it
		// fires.
		this.uri = uri;
		this.popup.Open(title);
	}
	
	void LoadWeb(Uri uri)
	{
		Log.Info("open web: " + uri.AbsoluteUri);
		cSystem.SceneCtrl.Scene.VisibleConnectWithTouchNG();
		var scale = this.GetComponentInParent<Canvas>().scaleFactor;
		this.webViewObject.Init (
			WebCallFromJS,
			true,
			"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
			WebCallOnError,
			WebCallOnLoaded
			);
        // Margins are multiplied by the parent canvas scale factor and truncated, e.g. 20 at 1.5
        // gives 30 and 15 at 1.5 gives 22.
        this.webViewObject.SetMargins((int)(webFrame.left * scale), (int)(webFrame.top * scale), (int)(webFrame.right * scale), (int)(webFrame.bottom * scale));
        this.webViewObject.SetVisibility(true);
        this.webViewObject.LoadURL( uri.AbsoluteUri );
	}

	/// <summary>
	/// WebViewObjectからの呼び出しを受けたとき
	/// </summary>
	void WebCallFromJS(string msg)
	{
		Log.InfoFormat("CallFromJS[{0}]", msg);
	}

	/// <summary>
	/// WebViewObjectからのエラー通知を受けたとき
	/// </summary>
	void WebCallOnError(string msg)
	{
		Log.InfoFormat("CallOnError[{0}]", msg);
		cSystem.SceneCtrl.Scene.InvisibleConnect();
    }

	void WebCallOnLoaded(string msg)
	{
		Log.InfoFormat("CallOnLoaded[{0}]", msg);
		cSystem.SceneCtrl.Scene.InvisibleConnect();
		// Except in the Windows editor, the page gets a window.Unity.call(msg) helper. It loads a
		// unity: URL in a short-lived iframe, then removes that iframe.
		if (Application.platform != RuntimePlatform.WindowsEditor) {
			this.webViewObject.EvaluateJS(
                "window.Unity = {" +
                "\t\tcall:function(msg) {" +
                "\t\t\tvar iframe = document.createElement('IFRAME');" +
                "\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
                "\t\t\tdocument.documentElement.appendChild(iframe);" +
                "\t\t\tiframe.parentNode.removeChild(iframe);" +
                "\t\t\tiframe = null;" +
                "\t\t}" +
                "\t};");
        }
	}

}
