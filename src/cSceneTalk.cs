/*
 * Drives the chat scene with one character. On start it looks up the character chosen in the
 * system manager, colors the title bar and background, fills the stamp and present pickers, and
 * gives a normal or date view to the required cTalkAgent, which does the sending. Text, stamp and
 * present actions check agent.emitable before going through the agent, and text and stamps also
 * check the speaking allowance. Date state changes swap which views and panels are shown. The talk
 * list is refetched periodically, on resume and on push notifications, and leaving waits for
 * pending sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static VIP;

/// <summary>
/// トークを管理するシーン
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(cTalkAgent))]
public class cSceneTalk : VIPSceneBase
{
	/// <summary>
	/// Seconds between background talkList fetches. The timing uses realtimeSinceStartup, so
	/// changes to Time.timeScale do not slow it.
	/// </summary>
	private const float FetchTalkHeadIntervalSecond = 60f;

	[Header("Talk")]

	public cTitleBar titleBar;
	public GameObject stampSelectPane;
	public GameObject presentSelectPane;
	public cPopupCustom presentConfirmPopup;
	public cPopupCustom lackLOVPopup;
	public Image background;
	public cPopupCustom howToDatePopup;
	public cTalkTutorial tutorial;
	public cTalkUseLovInfo textUseLovInfo;

	/// <summary>
	/// Cached in Awake. The child views and input area are searched with includeInactive, so they
	/// are found even while hidden.
	/// </summary>
	cTalkAgent agent;
	cTalkInputArea inputArea;
	cTimeStatus timeStatus;
	cTalkViewNormal normalTalkView;
	cTalkViewDate dateTalkView;

	// プレイヤーの入力フィールド
	InputField talkInput;
	cInputFieldAdjuster talkInputAdjuster;

	/// <summary>
	/// Set when the present confirm popup opens and read by OnPresentItem, so the item sent is the
	/// one last passed to OpenPresentConfirmDialog.
	/// </summary>
	int useItemId;

	// サーバにトークのヘッダーを取りに行く間隔
	float nextFetchTalkHeadTime;

	protected override void Awake()
	{
		base.Awake();
		agent = this.GetComponent<cTalkAgent>();
		inputArea = this.GetComponentInChildren<cTalkInputArea>(true);
		timeStatus = this.GetComponentInChildren<cTimeStatus>(true);
		normalTalkView = this.GetComponentInChildren<cTalkViewNormal>(true);
		dateTalkView = this.GetComponentInChildren<cTalkViewDate>(true);
		// The input field comes from the input area found above, so that lookup must run first.
		this.talkInput = this.inputArea.textInputField;
		this.talkInputAdjuster = talkInput.GetComponent<cInputFieldAdjuster>();

		// Every panel and popup starts hidden. The handlers and date-state changes below are what
		// open them.
		stampSelectPane.SafeSetActivate(false);
		presentSelectPane.SafeSetActivate(false);
		presentConfirmPopup.SafeSetActivate(false);
		lackLOVPopup.SafeSetActivate(false);
		howToDatePopup.SafeSetActivate(false);
		tutorial.SafeSetActivate(false);
		// The LOV usage hint starts hidden. RefreshUseLovInfo later toggles it from the input text
		// and the date state.
		textUseLovInfo.Show(false, true);
	}

	protected override void ReadyToStart()
	{
		cVIPPrologue.OnStartTalk(tutorial);

		this.titleBar.SetBackButtonActivate(true);

		var systemManager = cSystem.VIPSystemMgr;
		var gameManager = cSystem.VIPGameMgr;

		cCharMasterSetting.CharMaster character = gameManager.GetCharacterData(systemManager.talkCharId);
		// An unknown talkCharId sends the player back to the title through ErrorToTitle and skips
		// the rest of setup, including the FSM transition.
		if (character == null)
		{
			Log.Error("invalid charId: " + systemManager.talkCharId);
			this.ErrorToTitle();
			return;
		}

		this.titleBar.SetTitleText(character.Name);
		this.titleBar.SetBackgroundColor(character.FrontColor);
		this.background.color = character.BackColor;

		// ステッカー設定
		this.SetupStampSelect();
		// プレゼント設定
		this.SetupPresentSelect();

		// Rebuilds the present list whenever game data reports an itemList update, so the counts
		// shown stay current.
		this.AttachGameUpdatedObserver("itemList", (reason) => this.SetupPresentSelect());

		// Starts in the no-date layout. This also points the agent at the normal view before the
		// Init calls.
		OnDateStateChanged(VIPNetworkAPI.DateState.NoDate);
		this.normalTalkView.SafeSetActivate(false);  // gamehook準備でOnが入ってるので、toggleにできない

		normalTalkView.Init();
		dateTalkView.Init();

		// Sets the normal view again after both Init calls, then starts the agent with that view.
		this.agent.SetView(normalTalkView);
		this.agent.ReadyToStart();

		// The first periodic fetch happens one interval after the scene starts, not immediately.
		this.nextFetchTalkHeadTime = Time.realtimeSinceStartup + FetchTalkHeadIntervalSecond;

		cSystem.VIPSystemMgr.GetGoogleAnalytics().LogScreen("talk");
		cSystem.VIPSystemMgr.GetGoogleAnalytics().DispatchHits();
		TransitionFSM("TRANSITION");
	}

	protected override void Update()
	{
		base.Update();

		// 起動後一定時間経っていたらサーバに取りに行く
		if (Time.realtimeSinceStartup >= this.nextFetchTalkHeadTime)
		{
			// RequestTalkHead moves the deadline forward. Because of that, this fires at most once
			// per interval instead of on every frame after the deadline.
			this.RequestTalkHead();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// バックグラウンドから復帰した時にリクエストする
		if (!pauseStatus)
		{
			// Fetching on resume also pushes the next periodic fetch a full interval later.
			this.RequestTalkHead();
		}
	}

	public void DateRequestButtonClicked()
	{
		CommonResource.PlayClick();

		VIP.DateInfo dateInfo = cSystem.VIPGameMgr.GetDateInfo();
		// Only NoDate and Requested open a popup. Any other state just logs a warning.
		switch (dateInfo.state)
		{
			case VIPNetworkAPI.DateState.NoDate:
				this.agent.OpenRequestDatePopup();
				break;
			case VIPNetworkAPI.DateState.Requested:
				this.agent.OpenCancelDatePopup();
				break;
			default:
				Log.Warn("invalid request date state:" + dateInfo.state);
				break;
		}
	}

	/// <summary>
	/// ステッカー選択肢ボタンを押した時
	/// </summary>
	public void OpenStampSelect()
	{
		CommonResource.PlayClick();

		this.OpenSubMenu(this.stampSelectPane);
	}

	/// <summary>
	/// プレゼント選択肢ボタンを押した時
	/// </summary>
	public void OpenPresentSelect()
	{
		CommonResource.PlayClick();

		this.OpenSubMenu(this.presentSelectPane);
	}

	/// <summary>
	/// ステッカー選択メニューを閉じる時
	/// </summary>
	public void CloseStampSelect()
	{
		CommonResource.PlayClick();

		this.CloseSubMenu(this.stampSelectPane);
	}

	/// <summary>
	/// プレゼント選択メニューを閉じる時
	/// </summary>
	public void ClosePresentSelect()
	{
		CommonResource.PlayClick();

		this.CloseSubMenu(this.presentSelectPane);
	}

	/// <summary>
	/// 次のシーンへのトランジション時のコールバック
	/// </summary>
	public void OnChangeToHomeScene()
	{
		// Runs as a coroutine so that the scene load can wait for pending network work.
		StartCoroutine(this.Exiting());
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	IEnumerator Exiting()
	{
		cTalkSerialNetwork sn = this.GetComponent<cTalkSerialNetwork>();
		// A sent message is stored once its reply comes, so leaving waits for that too.
		cTalkAgent agent = this.GetComponent<cTalkAgent>();
		// Checked every frame. The Home scene loads only once the serial queue is empty and the
		// agent reports no send in progress.
		yield return new WaitWhile(() => sn.HasItem() || agent.IsSending);

		Utils.FastLoadScene(cSystem.SceneCtrl, cSceneName.Home);
	}

	/// <summary>
	/// LOV内のIAPボタンを押した時
	/// </summary>
	/// <param name="productId"></param>
	public void BuyIAP(string productId)
	{
		// The lack-of-LOV popup is closed first, so it also closes when the product is unknown or
		// cannot be obtained.
		this.lackLOVPopup.Close();

		var data = cSystem.VIPGameMgr.GetIAPProductData(productId);
		if (data == null)
		{
			Log.Error("invalid item id " + productId);
			return;
		}

		// When VIP.CanObtainPayedLOV rejects the product, a popup is shown and StartPurchase is
		// never reached.
		if (!VIP.CanObtainPayedLOV(data))
		{
			VIP.ShowNotObtainPopup();
			return;
		}

		this.StartPurchase(productId);
	}

	public void OpenHowToDate()
	{
		CommonResource.PlayClick();

		this.howToDatePopup.OpenStatic();
	}

	/// <summary>
	/// テキストの編集内容が変わった時
	/// </summary>
	public void OnTalkValueChanged()
	{
		// Rewrites the field through VIP.CorrectText on every change, then clears any attention
		// highlight left by an empty send.
		this.talkInput.text = VIP.CorrectText(this.talkInput.text);
		CommonStyle.SetAttensionMode(this.talkInput, false);
		this.RefreshUseLovInfo();
	}

	/// <summary>
	/// テキストの編集が終わったとき
	/// </summary>
	public void OnTalkEndEdit()
	{
		// The height is readjusted only when editing ends, not on every keystroke.
		this.talkInputAdjuster.AdjustHeight();

		CommonStyle.SetAttensionMode(this.talkInput, false);
		this.RefreshUseLovInfo();
	}

	/// <summary>
	/// テキストを送信する時（入力ボタンを押した時）
	/// </summary>
	public void SendText()
	{
		CommonResource.PlayClick();

		if (!this.agent.emitable)
		{
			// くり返しはUI上で押せないようにしてあるが、念のため
			return;
		}

		// Example: input made only of spaces trims to empty, so the field is highlighted and
		// nothing is sent.
		string text = VIP.CorrectText(this.talkInput.text).Trim().Normalize();
		if (string.IsNullOrEmpty(text))
		{
			CommonStyle.SetAttensionMode(this.talkInput, true);
			return;
		}

		// Text is sent only while CanSpeak allows it. Otherwise the typed text stays in the field
		// and the lack-of-LOV popup opens.
		if (cSystem.VIPGameMgr.CanSpeak())
		{
			this.agent.TalkPlayer(text);

			// The field is cleared only after the text has been handed to the agent, and the
			// height and hint are then reset to match the empty field.
			this.talkInput.text = string.Empty;
			this.talkInputAdjuster.ResetHeight();
			CommonStyle.SetAttensionMode(this.talkInput, false);
			this.RefreshUseLovInfo();
		}
		else
		{
			this.lackLOVPopup.OpenStatic();
		}
	}

	void RefreshUseLovInfo()
	{
		// The hint shows only outside date display and only while the field holds text. For
		// example, typing during a date keeps it hidden.
		bool showUseLovInfo =
			!cTalkUtils.IsDateDisplay(cSystem.VIPGameMgr.GetDateInfo().state)
			&& !string.IsNullOrEmpty(this.talkInput.text);

		this.textUseLovInfo.Show(showUseLovInfo, false);
	}
	
	void SetupStampSelect()
	{
		// The ScrollRect content inside the pane becomes the parent for one item per stamp.
		var root = this.stampSelectPane.GetComponentInChildren<ScrollRect>().content;

		// Stamps flagged PlayerDisabled are left out of the picker.
		var enumerable = cSystem.VIPGameMgr.GetAllStampData()
			.Where(n => !n.PlayerDisabled);

		Utils.SetContentItems(
			enumerable,
			root.gameObject,
			(stamp, go, index) => {
				cTalkSelectStampItem item = go.GetComponent<cTalkSelectStampItem>();
				Button button = go.GetComponent<Button>();

				item.SetSprite(VIP.GetSpriteFromPath(stamp.FilePath));

				// Clearing first means that if an item object is reused, only the new handler
				// stays on it.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() =>
				{
					CommonResource.PlayClick();
					// The lambda captures this stamp's id, so each button sends its own stamp.
					this.SendStamp(stamp.StampId);
				});
			});
	}


	void SendStamp(int stampId)
	{
		if (!this.agent.emitable)
		{
			// 連打防止
			return;
		}

		// A successful send closes the stamp pane. Without an allowance the pane stays open and
		// the lack-of-LOV popup opens.
		if (cSystem.VIPGameMgr.CanSpeak())
		{
			this.agent.StampPlayer(stampId);
			this.CloseSubMenu(this.stampSelectPane);
		}
		else
		{
			this.lackLOVPopup.OpenStatic();
		}
	}


	/// <summary>
	/// プレゼント選択メニューの項目を更新
	/// </summary>
	void SetupPresentSelect()
	{
		// NoItem is a child of the pane that is shown only when no stock has a positive count.
		var noItem = this.presentSelectPane.transform.Find("NoItem");
		var root = this.presentSelectPane.GetComponentInChildren<ScrollRect>().content;

		// Only stocks with a count above zero appear in the list.
		var enumerable = cSystem.VIPGameMgr.GetAllItemStocks().Where(n => n.count > 0);
		noItem.SafeSetActivate(enumerable.Count() == 0);

		Utils.SetContentItems(
			enumerable,
			root.gameObject,
			(stock, go, index) => {
				// The item's master data supplies the icon path and the id passed to the confirm
				// dialog.
				cItemMasterSetting.ItemMaster item = cSystem.VIPGameMgr.GetItemData(stock.itemId);

				cTalkSelectPresentItem presentItem = go.GetComponent<cTalkSelectPresentItem>();
				Button button = go.GetComponent<Button>();

				presentItem.SetSprite(VIP.GetSpriteFromPath(item.IconPath));
				presentItem.SetCount(stock.count);

				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() =>
				{
					CommonResource.PlayClick();
					this.OpenPresentConfirmDialog(item.ItemId);
				});
			});
	}

	/// <summary>
	/// プレゼント確認ポップアップを表示する時
	/// </summary>
	void OpenPresentConfirmDialog(int itemId)
	{
		if (!this.agent.emitable)
		{
			// 連打防止
			return;
		}

		// Stored here so that OnPresentItem can use it when the player confirms in the popup.
		this.useItemId = itemId;

		var pane = this.presentConfirmPopup.GetComponentInChildren<cPresentConfirmPane>();
		pane.SetItem(itemId);
		this.presentConfirmPopup.OpenStatic();
	}

	/// <summary>
	/// プレゼントを使用する時
	/// </summary>
	public void OnPresentItem()
	{
		if (!this.agent.emitable)
		{
			// 連打防止
			return;
		}

		// Uses the id stored by OpenPresentConfirmDialog, then slides the present pane closed.
		this.agent.PresentPlayer(this.useItemId);
		this.CloseSubMenu(this.presentSelectPane);
	}
	
	void OpenSubMenu(GameObject go)
	{
		// The transform is read as a RectTransform so the pane can be moved by its own height.
		var tf = go.transform as RectTransform;

		// ずらしておく
		float height = tf.rect.height;
		// The pane is placed one full height below its resting spot before it becomes visible, so
		// it slides up into place.
		tf.SetAnchoredPositionY(-height);

		// 表示
		go.SafeSetActivate(true);

		// Over 0.2 s, f runs from 0 to 1. If the ease ends at 1, subtracting 1 makes the offset
		// f*height move from -height up to 0.
		this.StartCoroutine(Utils.UpdateForSecond(0.2f, f =>
		{
			f = Tween.EaseInOutQuad(f, 0.0f, 1.0f) - 1.0f;  // 0 - 1 - 0
			tf.SetAnchoredPositionY(f * height);
		}));
	}

	void CloseSubMenu(GameObject go)
	{
		var tf = go.transform as RectTransform;

		float height = tf.rect.height;

		this.StartCoroutine(Utils.UpdateForSecond(0.2f, f =>
		{
			// Runs the same curve backwards using 1 - f, so the pane slides from 0 down to
			// -height. The pane is deactivated only in the completion callback, which keeps it
			// visible during the slide.
			f = Tween.EaseInOutQuad(1.0f - f, 0.0f, 1.0f) - 1.0f;  // 0 - 1
			tf.SetAnchoredPositionY(f * height);
		}, () =>
		{
			go.SafeSetActivate(false);
		}));
	}

	// 遷移追加処理をする
	protected override cScene.ErrorHandle FilterErrorHandle(cScene.ErrorHandle errorHandle)
	{
		// Only adjusts handles that do not already transition. Either condition below forces a
		// BACK transition with a home button, and if both match they set the same values.
		if (!errorHandle.useTransition)
		{
			// トーク中のメッセージ送信だったらホームに戻るようにする
			if (errorHandle.HasRequest<VIPNetworkAPI.GetSocketKey>())
			{
				errorHandle.useTransition = true;
				errorHandle.transitionButtonCaption = "button_home";
				errorHandle.transitionName = "BACK";
			}


			// デートイベント中だったらホームに戻るようにする
			if (cTalkUtils.IsDateDisplay(cSystem.VIPGameMgr.GetDateInfo().state))
			{
				errorHandle.useTransition = true;
				errorHandle.transitionButtonCaption = "button_home";
				errorHandle.transitionName = "BACK";
			}
		}

		return base.FilterErrorHandle(errorHandle);
	}
	
	/// <summary>
	/// デートステートが変わった時
	/// </summary>
	/// <param name="dateState">デートステート VIP.DateState</param>
	public void OnDateStateChanged(int dateState)
	{
		// The input area is told first. After that, every panel's visibility follows the same
		// isDating flag.
		this.inputArea.OnDateStateChanged(dateState);

		bool isDating = cTalkUtils.IsDateDisplay(dateState);

		if (isDating)
		{
			// デート中はステッカーとプレゼント選択を閉じる
			this.presentSelectPane.SafeSetActivate(false);
			this.stampSelectPane.SafeSetActivate(false);
		}

		// The title bar and normal view are shown exactly when the time status and date view are
		// hidden, and the other way round.
		this.titleBar.SafeSetActivate(!isDating);
		this.normalTalkView.SafeSetActivate(!isDating);
		this.timeStatus.SafeSetActivate(isDating);
		this.dateTalkView.SafeSetActivate(isDating);

		// The agent always renders into whichever view was just made active.
		if (isDating)
		{
			this.agent.SetView(this.dateTalkView);
		}
		else
		{
			this.agent.SetView(this.normalTalkView);
		}
	}

	#region VIPSceneBase実装

	public override bool CanDirectTalk(int charId)
	{
		// Direct talk is refused while the tutorial is on screen, or when the target is the
		// character already open.
		return CanDirectTalkCommon(
			!this.tutorial.gameObject.activeInHierarchy
			&& cSystem.VIPSystemMgr.talkCharId != charId
		);
	}

	public override bool CanBackKey()
	{
		// The back key is disabled whenever a date is displayed.
		return base.CanBackKey()
			&& !cTalkUtils.IsDateDisplay(cSystem.VIPGameMgr.GetDateInfo().state);
	}

	public override void OnBackKey()
	{
		// サブメニューが開いているときは、シーン遷移の前に閉じないといけない
		if (this.stampSelectPane.activeInHierarchy)
		{
			this.CloseSubMenu(this.stampSelectPane);
			return;
		}

		if (this.presentSelectPane.activeInHierarchy)
		{
			this.CloseSubMenu(this.presentSelectPane);
			return;
		}

		base.OnBackKey();
	}

    public override void OnReceivedMessageByPushNotification(List<int> charIds)
    {
        int nowTarget = cSystem.VIPSystemMgr.talkCharId;
        // Refetches only if some notified character differs from the one on screen. For example,
        // charIds {3} while talking to 3 does nothing, {3,5} starts a fetch, and an empty list
        // does nothing.
        if (charIds.Any(n => n != nowTarget))
        {
            this.RequestTalkHead();
        }
    }

	#endregion

	/// <summary>
	/// トークのヘッダー情報を取りに行く
	/// </summary>
	void RequestTalkHead()
	{
		// Asks the game data for talkList only.
		VIPNetworkAPI.GetGameData request = new VIPNetworkAPI.GetGameData();
		request.requests.Add("talkList");
		// The talkList request runs with no indicator and ignores errors (the next periodic fetch
		// tries again); the next fetch is pushed back a full interval.
		cSystem.VIPServerMgr.Post(this, request, cVIPServerConnectManager.AutoIndicator.None, notifyPermission: true, ignoreError: true);

		this.nextFetchTalkHeadTime = Time.realtimeSinceStartup + FetchTalkHeadIntervalSecond;
	}
}
