/*
 * Runs the home screen. On start it does one of three things. If saved API calls are still unsent,
 * it shows a network error dialog that returns to the title. If the prologue claims the tutorial,
 * it stops there. Otherwise it plays the start logo, applies the game date and requests fresh game
 * data. Game data is requested again when the app resumes from pause and when a push message
 * arrives. Each character gets one entry pane under entryContent, created on first lookup.
 * Pressing an entry stores the character id on the system manager and fires the TO_TALK
 * transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// ホームシーン.
/// </summary>
[DisallowMultipleComponent]
public partial class cSceneHome : VIPSceneBase
{
	/// <summary>エントリー一覧が乗る.</summary>
	[Header("Home")]
	public Transform entryContent;
	/// <summary>エントリー一つのPrefab.</summary>
	public GameObject entryPrefab;
	/// <summary>お知らせバッジ.</summary>
	public cBadge newsCount;
	/// <summary>ギフトバッジ.</summary>
	public cBadge presentCount;
	/// <summary>お知らせポップアップ.</summary>
	public cPopupCustom newsPopup;
	/// <summary>ギフトポップアップ.</summary>
	public cPopupCustom giftPopup;

	/// <summary>スタートロゴ.</summary>
	public cStartLogo startLogo;
	/// <summary>チュートリアル.</summary>
	public cHomeTutorial tutorial;
	/// <summary>キャラクター情報.</summary>
	public cHomeCharInfo charInfo;



	/// <summary>
	/// Popups, logo and tutorial start hidden, so they only appear when a later call opens or runs
	/// them.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// 非表示にしておく
		newsPopup.SafeSetActivate(false);
		giftPopup.SafeSetActivate(false);
		startLogo.SafeSetActivate(false);
		tutorial.SafeSetActivate(false);
	}

	protected override void ReadyToStart()
	{
		// Unsent API calls left by a failed exchange mean local and server data may differ, so
		// home does not run and the OK button leads back to the title.
		if(cSystem.PrefMgr.SaveData.HasUncompleteAPI())
		{
			// データ通信に失敗しているのでタイトルに戻す
			var popup = Utils.CreateCommonDialog(this);
			popup.UseCaption("popup_network_error_caption", withLinefeed : true);
			popup.UseMessage("popup_network_error_body", withLinefeed : true);
			popup.UsePositiveButton("button_ok", () => ErrorToTitle());
			popup.Open();

			// The state machine moves on while the dialog is still open; returning to the title
			// happens only from the dialog button.
			this.TransitionFSM("TRANSITION");
		}
		else
		{
			// When the prologue takes over with the tutorial, the logo, refresh, analytics and
			// transition are all skipped.
			if(cVIPPrologue.OnStartHome(this.tutorial))
			{
				return;
			}

			this.startLogo.Run();

			// 表示更新
			ApplyGameDate();

			// ゲームデータ更新
			RefreshGameData();

			// GA
			cSystem.VIPSystemMgr.GetGoogleAnalytics().LogScreen("home");
			cSystem.VIPSystemMgr.GetGoogleAnalytics().DispatchHits();

			this.TransitionFSM("TRANSITION");
		}
	}

	protected override void OnGameUpdated()
	{
		// ゲーム内日付の更新で、キャラ出現/表示変更が起こる可能性がある
		ApplyGameDate();
	}

	/// <summary>
	/// フォアグラウンドになった場合にデータを更新
	/// </summary>
	/// <param name="pauseStatus">ポーズしたか.</param>
	void OnApplicationPause(bool pauseStatus)
	{
		// デバッグ中は無視
		if(cSystem.VIPSystemMgr.IsDebugIniting()) return;

		// ポーズが解除されたらデータ通信開始
		if(!pauseStatus)
		{
			RefreshGameData();
		}
	}

	public override bool CanDirectTalk(int charId)
	{
		// Direct talk is refused while the tutorial object is active anywhere in the hierarchy.
		return CanDirectTalkCommon(!this.tutorial.gameObject.activeInHierarchy);
	}

	public override void OnReceivedMessageByPushNotification(List<int> charIds)
	{
		// 未読状態を問い合わせる
		RefreshGameData();
	}



	/// <summary>
	/// トーク開始.
	/// </summary>
	/// <param name="charId">キャラID.</param>
	public void StartTalk(int charId)
	{
		var character = cSystem.VIPGameMgr.GetCharacterData(charId);
		// An unknown id is logged and talkCharId keeps its old value.
		if(character == null)
		{
			Log.Error("invalid charId: " + charId);
			return;
		}

		// 処理継続用
		cSystem.VIPSystemMgr.talkCharId = charId;
		TransitionFSM("TO_TALK");
	}

	/// <summary>
	/// お知らせを開く.
	/// </summary>
	public void OpenNews()
	{
		CommonResource.PlayClick();
		// 中身はアタッチしてあるので開くだけ
		newsPopup.OpenStatic();
	}

	/// <summary>
	/// ギフト一覧を開く.
	/// </summary>
	public void OpenGift()
	{
		CommonResource.PlayClick();
		// 中身はアタッチしてあるので開くだけ
		giftPopup.OpenStatic();
	}

	/// <summary>
	/// トークシーンへ.
	/// </summary>
	public void OnChangeToTalkScene()
	{
		Utils.FastLoadScene(cSystem.SceneCtrl, "Talk");
	}

	/// <summary>
	/// キャラクター情報を表示
	/// </summary>
	/// <param name="charId">キャラクターID</param>
	public void ShowCharInfo(int charId)
	{
		charInfo.Open(charId);
	}

	/// <summary>
	/// ゲームデータを再取得する.
	/// </summary>
	void RefreshGameData()
	{
		// ゲーム変数の変更があれば問い合わせ中にサーバ側を更新
		var getGameData = new VIPNetworkAPI.GetGameData();
		getGameData.requests = VIPNetworkAPI.Key.All;
		var checkVersion = new VIPNetworkAPI.CheckVersion();
		checkVersion.platform = VIPNetworkHelper.GetPlatform();
		VIPNetworkAPI.UpdateVariables updateVariables = null;
		// Changed script variables are sent along with the query so the server side is updated in
		// the same request.
		if(cSystem.VIPGameMgr.IsScriptVariableModified())
		{
			updateVariables = VIPNetworkHelper.CreateUpdateVariables();
		}

		// Game data, version check and the optional variable update go out as one post, with the
		// indicator shown.
		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(getGameData, checkVersion, updateVariables), cVIPServerConnectManager.AutoIndicator.Show);
	}

	/// <summary>
	/// キャラ一覧から該当キャラのエントリーペインを返す（無ければ追加する）
	/// </summary>
	/// <param name="charId">キャラID</param>
	cHomeEntryPane GetEntryPane(int charId)
	{
		// Searches existing panes first, so each character keeps one pane however often this is
		// called.
		var count = this.entryContent.childCount;
		for(var i = 0; i < count; ++i)
		{
			var entry = this.entryContent.GetChild(i).GetComponent<cHomeEntryPane>();
			if(entry.charId == charId)
			{
				return entry;
			}
		}

		// 無ければ新規生成
		var element = Utils.InstantiateWithParent(this.entryPrefab, this.entryContent);
		var pane = element.GetComponent<cHomeEntryPane>();
		pane.SetCharacter(charId);
		// Both listeners capture charId, so each pane's buttons always act on the character it was
		// created for.
		pane.showInfoBtn.onClick.AddListener(() => {
			CommonResource.PlayClick();
			ShowCharInfo(charId);
		});

		// エントリーボタン全体が押されたときの動作を追加
		element.GetComponent<Button>().onClick.AddListener(() =>
		{
			// トークへ
			CommonResource.PlayClick();
			StartTalk(charId);
		});

		return pane;
	}
}
