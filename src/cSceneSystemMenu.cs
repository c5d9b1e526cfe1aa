/*
 * Runs the system menu screen. Awake hides every popup and shows the debug button only when
 * Utils.IsAvailableDebug allows it. Each public handler plays the click sound and then opens one
 * popup, makes an FSM transition or loads a scene. The unread-contact badge follows the game
 * manager's count through an observer.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class cSceneSystemMenu : VIPSceneBase {
	[Header("SystemMenu")]
	public cTitleBar titleBar;
	public cPopupCustom termPopup;
	public cWebViewPopup webViewPopup;
	public cPopupCustom transferCodePopup;
	public cPopupCustom systemSettingPopup;
	public cLargePopup contactPopup;
	public cBadge unreadCount;
	public UnityEngine.UI.Button debugBtn;

	#region MONOBEHAVIOUR_METHOD
	protected override void Awake() {
		base.Awake();
		this.termPopup.SafeSetActivate(false);
		this.webViewPopup.SafeSetActivate(false);
		this.transferCodePopup.SafeSetActivate(false);
		this.systemSettingPopup.SafeSetActivate(false);
		this.contactPopup.SafeSetActivate(false);
		// Shown only when debugging is available, so ToDebug can only be reached through this
		// button when it is allowed.
		this.debugBtn.SafeSetActivate(Utils.IsAvailableDebug());
	}
	#endregion


	protected override void ReadyToStart() {
		TransitionFSM("TRANSITION");

		// Set here for the current value; the observer below refreshes it on later updates keyed
		// by "unreadContactCount".
		this.unreadCount.SetValue(cSystem.VIPGameMgr.unreadContactCount);
		AttachGameUpdatedObserver("unreadContactCount", (reason) => {
			this.unreadCount.SetValue(cSystem.VIPGameMgr.unreadContactCount);
		});
	}


	public void OpenTransferSetting() {
		CommonResource.PlayClick();
		transferCodePopup.OpenStatic();
	}

	public void OpenSystemSetting() {
		CommonResource.PlayClick();
		systemSettingPopup.OpenStatic();
	}

	public void OpenTerm() {
		CommonResource.PlayClick();
		string termText = cSystem.VIPGameMgr.GetTermText();
		this.termPopup.SetScrollableText(termText);
		this.termPopup.OpenStatic();
	}

	public void OpenHelp() {
		CommonResource.PlayClick();
		// Help and license share one web view popup and differ only in the Type passed.
		CommonWebView.Open(this.webViewPopup, CommonWebView.Type.UserHelp);
	}

	public void OpenContact() {
		CommonResource.PlayClick();
		this.contactPopup.Open(null);
	}

	public void OpenLicense() {
		CommonResource.PlayClick();
		CommonWebView.Open(this.webViewPopup, CommonWebView.Type.License);
	}

	public void ToTitle() {
		CommonResource.PlayClick();
		TransitionFSM("TO_TITLE");
	}

	public void ToDebug() {
		CommonResource.PlayClick();
		// The Debug scene loads directly, without the FSM transition that ToTitle uses.
		Utils.FastLoadScene(cSystem.SceneCtrl, "Debug");
	}

	public override bool CanDirectTalk(int charId) {
		return CanDirectTalkCommon(true);
	}
}
