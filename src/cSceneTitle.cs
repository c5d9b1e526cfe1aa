/*
 * Runs the title scene. On start it clears the server session id, resets the logo flag, shows
 * build details only under debug conditions, plays the title music, and shows the account transfer
 * button only when no account is stored. The first tap on start must be followed by agreeing to
 * the terms, which is saved before the FSM moves on. Later taps go straight through. Errors here
 * never trigger a scene transition, and leaving the scene stops the music.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using static VIP;

/// <summary>
/// タイトルの処理を行う
/// </summary>
[DisallowMultipleComponent]
public class cSceneTitle : VIPSceneBase 
{
	[Header("Title")]

	public cPopupCustom termPopup;
	public cPopupCustom newsPopup;
	public cPopupCustom transferMemberPopup;
	public Button transferButton;

	[Header("Debug")]
	public Text debugInfo;
	public Button debugBtn;

	public cLargePopup debugPopup;

	protected override void Awake()
	{
		base.Awake();

		termPopup.SafeSetActivate(false);
		newsPopup.SafeSetActivate(false);
		transferMemberPopup.SafeSetActivate(false);
		debugPopup.SafeSetActivate(false);
	}

	protected override void ReadyToStart()
	{
		// Both popups recheck the transfer button when they close, so it matches the stored
		// account data after either one.
		transferMemberPopup.onClosed.AddListener(RefreshTransferButton);
		debugPopup.onClosed.AddListener(RefreshTransferButton);
		
		// serverのsessionIdクリア
		cSystem.VIPServerMgr.ClearSessionId();

		// スタート表示
		cSystem.VIPSystemMgr.logoShown = false;

		// DebugInfoの表示設定
		this.ManageDebugInfo();

		// BGM
		cSystem.AudioMgr.PlayBGM("Prefab/Audio/BGM/bgm_title", 0, 0);

		RefreshTransferButton();
		TransitionFSM("TRANSITION");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		cSystem.AudioMgr.StopBgm();
	}

	#region Callbacks

	public void OnChangeNextScene()
	{
		Utils.FastLoadScene(cSystem.SceneCtrl, cSceneName.Loading);
	}

	public void OpenTransfer()
	{
		CommonResource.PlayClick();

		transferMemberPopup.OpenStatic();
	}

	/// <summary>
	/// お知らせボタンを押した時
	/// </summary>
	public void OpenNews()
	{
		CommonResource.PlayClick();

		newsPopup.OpenStatic();
	}

	/// <summary>
	/// 高速起動ボタンが押された時
	/// </summary>
	public void OnTouchToGameStart()
	{
		// 規約未同意の時は表示する
		CommonResource.PlayClick();

		// FirstStep is compared as an ordered enum, so any step earlier than MadeTerms still shows
		// the terms popup.
		if (cSystem.PrefMgr.SaveData.FirstStep < cVIPPrologue.eFirstStep.MadeTerms)
		{
			string text = cSystem.VIPGameMgr.GetTermText();
			this.termPopup.SetScrollableText(text);
			this.termPopup.OpenStatic();
		}
		else
		{
			TransitionFSM("TRANSITION");
		}
	}

	public void OnTermAgreed()
	{
		// The agreement is saved before cVIPFoxManager.OnFirst runs and before the FSM advances.
		Utils.SaveSystemTransaction(saveData =>
		{
			saveData.FirstStep = cVIPPrologue.eFirstStep.MadeTerms;
		});

		cVIPFoxManager.OnFirst();

		TransitionFSM("TRANSITION");
	}

	#endregion

	#region Override SceneBase

	protected override cScene.ErrorHandle FilterErrorHandle(cScene.ErrorHandle errorHandle)
	{
		// リトライを表示する仕様に変更
		errorHandle.useTransition = false;
		// The base filter is not called, so nothing else can turn the transition back on.
		return errorHandle;
	}
	#endregion

	#region Debug

	/// <summary>
	/// 登録済みのアカウントがあれば引継ぎを非表示にする
	/// </summary>
	void RefreshTransferButton()
	{
		transferButton.SafeSetActivate(!cSystem.PrefMgr.AccountData.HasAccount());
	}
	
	/// <summary>
	/// デバッグ表示情報を管理する
	/// </summary>
	void ManageDebugInfo()
	{
		// The info text and the debug button both follow this one check.
		bool useDebug = UseDebugInfo();

		this.debugInfo.SafeSetActivate(useDebug);
		this.debugBtn.SafeSetActivate(useDebug);

		if (useDebug)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("app: {0}\n", PackageInfo.GetBundleIdentifier());
			sb.AppendFormat("env: {0}\n", ActiveNetwork.ENV.ToString());
			sb.AppendFormat("version: {0}({1})\n", PackageInfo.GetDisplayVersion(), PackageInfo.GetBuildVersion());
			sb.AppendFormat("build: {0}\n", cBuildMasterSetting.Instance.BuildDate);
			sb.AppendFormat("debug: {0}({1})\n", Utils.IsAvailableDebug(), Utils.GetDebugLevel());

			this.debugInfo.text = sb.ToString();
		}
	}

	/// <summary>
	/// デバッグ情報を表示するか
	/// </summary>
	/// <returns></returns>
	static bool UseDebugInfo()
	{
		// Any one condition is enough: a debug build, a network environment other than Production,
		// or Utils.IsAvailableDebug. Only a Production release build without available debug hides
		// the info.
		if (Debug.isDebugBuild)
		{
			return true;
		}

		if (ActiveNetwork.ENV != cNetworkMasterSetting.Environment.Production)
		{
			return true;
		}

		if (Utils.IsAvailableDebug())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// デバッグメニューを開く時
	/// </summary>
	public void OpenDebugMenu()
	{
		CommonResource.PlayClick();
		this.debugPopup.Open();
	}
	#endregion
}
