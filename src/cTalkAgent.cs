/*
 * Runs one chat screen with a single character. It shows cached messages from a local database,
 * then sends one batched request for a socket key, unread messages, date state and game master,
 * and opens a socket for live traffic. Sent messages, stamps and presents carry a token and wait
 * in sendingMessages until a reply with the same token completes them; LOV from those replies is
 * applied only when the token is newer than lastLovSyncToken. Date state arrives from HTTP
 * responses in Notify and from socket events, and every path goes through UpdateDateState, which
 * saves the last state per character and reopens the start or continue question. view must be set
 * through SetView before FirstRequest passes its wait, because every display step writes to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Library.Common;
using cnxDefine = Library.Common.cnxDefine;

/// <summary>
/// 通話の管理をする
/// </summary>
[AddComponentMenu("Scripts/VIP/Profile/TalkAgent")]
[RequireComponent(typeof(cTalkSerialNetwork))]
[RequireComponent(typeof(cTalkEventController))]
[DisallowMultipleComponent]
public class cTalkAgent : cMonoBehaviourEx
{
	/// <summary>
	/// デート終了の検知の間隔（秒）
	/// </summary>
	private const float DetectEndOfDateIntervalSecond = 5f;

	/// <summary>
	/// トークンのシードの保存キー
	/// </summary>
	private const string TokenSeedKey = "TalkAgentTokenSeed";

	/// <summary>
	/// デートの状態：不明
	/// </summary>
	private const int DateStateUnknown = -1;

	/// <summary>
	/// デートの状態：通常
	/// </summary>
	private const int DateStateNormal = 1;

	/// <summary>
	/// デートの状態：開始確認中
	/// </summary>
	private const int DateStateAuthorizing = 3;

	/// <summary>
	/// デートの状態：デート中
	/// </summary>
	private const int DateStateDating = 4;

	/// <summary>
	/// デートの状態：継続確認中
	/// </summary>
	private const int DateStateContinuable = 5;

	/// <summary>
	/// メッセージのモード：通常
	/// </summary>
	private const int MessageModeNormal = 1;

	/// <summary>
	/// メッセージのモード：デート
	/// </summary>
	private const int MessageModeDate = 2;

	/// <summary>
	/// 誘いのタイプ：プレイヤーから
	/// </summary>
	private const int InviteTypeFromPlayer = 1;

	/// <summary>
	/// 誘いのタイプ：キャラから
	/// </summary>
	private const int InviteTypeFromCharacter = 2;

	/// <summary>
	/// ロゴ
	/// </summary>
	public cTalkFirstLogo logo;

	/// <summary>
	/// デートの開始・継続の依頼ポップアップ
	/// </summary>
	public cTalkDateSelectPopup dateSelectPopup;

	/// <summary>
	/// 表示
	/// </summary>
	private cTalkViewBase view;

	/// <summary>
	/// イベント
	/// </summary>
	private cTalkEventController eventController;

	/// <summary>
	/// 順番ネットワーク
	/// </summary>
	private cTalkSerialNetwork serialNetwork;

	/// <summary>
	/// ローカルDB
	/// </summary>
	private DatabaseService database;

	/// <summary>
	/// トークンジェネレータ
	/// </summary>
	private TokenGenerator tokenGenerator;

	/// <summary>
	/// 送信中メッセージ
	/// </summary>
	private Dictionary<int, StoredMessage> sendingMessages;

	/// <summary>
	/// 対象の memberId
	/// </summary>
	private int targetMemberId;

	/// <summary>
	/// SocketKey取得結果
	/// </summary>
	private VIPNetworkAPI.ResGetSocketKey socketKey;

	/// <summary>
	/// 残り未読件数
	/// </summary>
	private int remainUnreadCount;

	/// <summary>
	/// 最後にLOV更新したトークン
	/// </summary>
	private int lastLovSyncToken;

	/// <summary>
	/// デートの状態の最初の更新か
	/// </summary>
	private bool firstUpdateDateState;

	/// <summary>
	/// デート終了の検知の準備が完了したか
	/// </summary>
	private bool detectEndOfDateReady;

	/// <summary>
	/// デート終了の検知の時刻
	/// </summary>
	private float detectEndOfDateTime;

	/// <summary>
	/// デートの状態ローカルキー
	/// </summary>
	private string prevDateStateEDKey;

	/// <summary>
	/// シーン
	/// </summary>
	private cScene scene
	{
		get { return cSystem.SceneCtrl.Scene; }
	}

	/// <summary>
	/// 対象の charId
	/// </summary>
	private int targetCharId
	{
		get { return cSystem.VIPSystemMgr.talkCharId; }
	}

	/// <summary>
	/// 自分の memberId
	/// </summary>
	private int selfMemberId
	{
		get { return cSystem.PrefMgr.AccountData.MemberId; }
	}

	/// <summary>
	/// 送信可能
	/// </summary>
	public bool emitable { get; private set; }

	/// <summary>
	/// 返信待ちの送信あり (a sent message waits for its reply on the open socket)
	/// </summary>
	public bool IsSending { get { return emitable && sendingMessages.Count > 0; } }

	/// <summary>
	/// インスタンス開始
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// 非表示でも初期化させておく
		dateSelectPopup.SafeSetActivate(true);
		dateSelectPopup.SafeSetActivate(false);

		// コンポーネント取得
		eventController = GetComponent<cTalkEventController>();
		serialNetwork = GetComponent<cTalkSerialNetwork>();
		// The token counter resumes from the seed that NextToken saves after every token, and
		// starts from 65536 when nothing has been saved yet.
		tokenGenerator = new TokenGenerator(cSystem.PrefMgr.SaveData.GetIntExtraData(TokenSeedKey, 65536));
		sendingMessages = new Dictionary<int, StoredMessage>();

		// DB設定
		database = new DatabaseService();
		// The database stays open for the component's lifetime and is closed in OnDestroy.
		database.SetupDB(false);

		// 初期化
		emitable = false;
		// targetMemberId stays -1 until ReadyToStart finds the character. emitable stays false
		// until the socket reports open. firstUpdateDateState makes the first UpdateDateState call
		// notify the scene even when the state matches the saved one.
		targetMemberId = -1;
		firstUpdateDateState = true;
		detectEndOfDateReady = false;
	}

	/// <summary>
	/// 開始する
	/// </summary>
	public void ReadyToStart()
	{
		// 基底処理
		base.Start();

		// memberId を確定させる
		cCharMasterSetting.CharMaster charaMG = cSystem.VIPGameMgr.GetCharacterData(targetCharId);
		// If the character master has no entry for talkCharId, targetMemberId stays -1, and every
		// later request and sender check uses that value.
		if (charaMG != null)
		{
			targetMemberId = charaMG.CharMemberId;
		}

		// キー
		this.prevDateStateEDKey = cPreferenceManager.MakeKey("dateState", this.targetCharId);

		// lov状態保存をオブザーブ
		((VIPSceneBase)cSystem.SceneCtrl.Scene).AttachGameUpdatedObserver("lov", reason =>
		{
			if (reason == VIP.GameUpdatedReason.GameData)
			{
				// Each game-data save takes a fresh token as the new LOV sync point, so replies to
				// sends made before the save fail IsLovUpdatableToken. Example: a message goes out
				// with token 100, a save then takes token 101, and the reply for 100 no longer
				// updates LOV.
				this.lastLovSyncToken = this.NextToken();
			}
		});

		// 最初のリクエスト
		StartCoroutine(FirstRequest());
	}

	/// <summary>
	/// 最初のリクエスト
	/// </summary>
	private System.Collections.IEnumerator FirstRequest()
	{
		// 選択肢をタップさせない
		cSystem.SceneCtrl.Scene.VisibleConnectWithTouchNG(0);

		// ビューの初期化を待つ
		cTalkViewBase[] views = GetComponentsInChildren<cTalkViewBase>(true);
		// Nothing below touches the view until every child view, inactive ones included, reports
		// isAllSet. The touch-blocking connect overlay shown above stays until OnSocketOpen hides
		// it.
		yield return new UnityEngine.WaitUntil(() => views.All(n => n.isAllSet));

		// 前回のデートの状態
		int state = cSystem.PrefMgr.SaveData.GetIntExtraData(prevDateStateEDKey, DateStateUnknown);

		// 通常会話の場合は状態の表示
		if (cTalkUtils.IsNormalTalk(state))
		{
			// Only a saved normal-talk state is shown at once. A saved date state waits for the
			// state in the batched response instead of being drawn from the cache here.
			UpdateDateState(state, InviteTypeFromPlayer, null, false);
		}

		// ローカルのメッセージ表示
		GetToShowLocalMessage();

		// 通信
		StartGetSocketKeyRequest();

		// 通常会話の場合は最新のメッセージを表示
		if (cTalkUtils.IsNormalTalk(state))
		{
			// The latest message from the home list is appended after the local history. Like
			// every message not waiting on a send reply, it is added with token -1.
			VIP.HomeEntry entry = cSystem.VIPGameMgr.GetAllHomeEntries().FirstOrDefault(n => n.charId == targetCharId);
			if (entry != null && entry.lastMessage != null)
			{
				view.AddMessage(entry.lastMessage, -1);
			}
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		// 基底処理
		base.Update();

		// デート時間切れの検知
		VIP.DateInfo dateInfo = cSystem.VIPGameMgr.GetDateInfo();
		// Once the remaining date time goes negative, the agent waits
		// DetectEndOfDateIntervalSecond of real time before asking the server, then re-arms on the
		// next frame. While the server still says dating, this polls about every 5 s. Leaving the
		// dating state, or a non-negative remaining time, cancels the wait. Example: time runs out
		// at t=100, the refresh is posted at t>=105, and the next one is due at about t>=110.
		if (dateInfo.state == DateStateDating && VIP.GetDateRemainTime().TotalSeconds < 0d)
		{
			if (!detectEndOfDateReady)
			{
				detectEndOfDateReady = true;
				detectEndOfDateTime = Time.realtimeSinceStartup + DetectEndOfDateIntervalSecond;
			}
			else if (Time.realtimeSinceStartup >= detectEndOfDateTime)
			{
				detectEndOfDateReady = false;
				RefreshDateState();
			}
		}
		else
		{
			detectEndOfDateReady = false;
		}
	}

	/// <summary>
	/// アプリの一時停止検知
	/// </summary>
	/// <param name="pauseStatus">一時停止</param>
	private void OnApplicationPause(bool pauseStatus)
	{
		Log.Info("cTalkAgent::OnApplicationPause: " + pauseStatus);
		// Resuming repeats the whole batched request, so unread messages, date state and game
		// master are all fetched again before a new socket is opened.
		if (pauseStatus)
		{
			// ソケットを閉じる
			cSystem.VIPSocketMgr.CloseWithOffAll();
		}
		else
		{
			// 接続からやり直す
			StartGetSocketKeyRequest();
		}
	}

	/// <summary>
	/// 破棄
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Closes the socket and the local database opened in Awake.
		cSystem.VIPSocketMgr.CloseWithOffAll();
		database.Close();
	}

	/// <summary>
	/// 表示のセット
	/// </summary>
	/// <param name="view">表示</param>
	public void SetView(cTalkViewBase view)
	{
		// Every display call in the agent goes through this reference.
		this.view = view;
	}

	/// <summary>
	/// ローカルにあるメッセージを表示する
	/// </summary>
	private void GetToShowLocalMessage()
	{
		// Shows the 20 messages the database returns for this character, then jumps to the end.
		// Date-mode messages are never written to the database by this class, so they are not
		// among them.
		IEnumerable<StoredMessage> msgs = database.GetMessages(targetCharId, 20);
		foreach (StoredMessage n in msgs)
		{
			view.AddMessage(n, -1);
		}
		view.ScrollToLast(true);
	}

	/// <summary>
	/// 1件のメッセージを保存して表示する
	/// </summary>
	/// <param name="msg">メッセージ</param>
	private void StoreMessage(StoredMessage msg)
	{
		if (msg.mode != MessageModeDate)
		{
			// デート中のメッセージは保存しない
			database.AddMessage(msg);
		}
		// The view gets every message, whether or not it was stored.
		view.AddMessage(msg, -1);
	}

	/// <summary>
	/// API版のメッセージを保存して表示する
	/// </summary>
	/// <param name="apimsgs">メッセージ群</param>
	private void StoreMessages(List<VIPNetworkAPI.Message> apimsgs)
	{
		foreach (VIPNetworkAPI.Message apimsg in apimsgs)
		{
			// A message that VIPConvert cannot convert is logged and skipped, and the rest of the
			// batch is still stored.
			StoredMessage msg = VIPConvert.ToMessage(apimsg);
			if (msg == null)
			{
				Log.Error("invalid message");
				continue;
			}
			this.StoreMessage(msg);
		}
	}

	/// <summary>
	/// 過去のメッセージを表示する
	/// </summary>
	public void LoadOldMessage()
	{
		//DBの最後を調べる
		view.SaveScrollPosition();
		// Paging goes to the database first, reading the 20 messages older than the oldest shown
		// id. The server is asked only when the database has none left.
		long id = view.GetOldestMessageId();
		IEnumerable<StoredMessage> msgs = database.GetOlderMessages(targetCharId, 20, id);
		bool displayed = false;
		foreach (StoredMessage n in msgs)
		{
			view.AddMessage(n, -1);
			displayed = true;
		}
		// When the server is asked instead, Notify restores the saved scroll position after the
		// ResGetMessage response, and only if that response brought messages.
		if (!displayed)
		{
			//もう無い場合は取得に行く
			StartGetMessageRequest();
		}
		else
		{
			view.RestoreScrollPosition();
		}
	}

	/// <summary>
	/// SocketKey取得のリクエスト
	/// </summary>
	private void StartGetSocketKeyRequest()
	{
		// One post carries four requests. Notify handles each response on its own, and the socket
		// key response is what triggers ConnectSocket.
		VIPNetworkAPI.GetSocketKey strJsonObj1 = new VIPNetworkAPI.GetSocketKey();
		VIPNetworkAPI.GetUnreadMessage strJsonObj2 = new VIPNetworkAPI.GetUnreadMessage();
		strJsonObj2.fromMemberId = targetMemberId;
		// Unread messages come 20 at a time. The rest are pulled in later pages, one after each
		// read receipt.
		strJsonObj2.limit = 20;

		VIPNetworkAPI.GetEventTalkState infoObj = new VIPNetworkAPI.GetEventTalkState();
		infoObj.charMemberId = targetMemberId;

		VIPNetworkAPI.GetGameMaster masterObj = new VIPNetworkAPI.GetGameMaster();

		cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(new VIPNetworkAPI.APIObject[] { strJsonObj1, strJsonObj2, infoObj, masterObj }), cVIPServerConnectManager.AutoIndicator.Full);
	}

	/// <summary>
	/// 最新の未読メッセージ群を取得する
	/// </summary>
	private void StartGetUnreadMessageRequest()
	{
		VIPNetworkAPI.GetUnreadMessage strJsonObj = new VIPNetworkAPI.GetUnreadMessage();
		strJsonObj.fromMemberId = targetMemberId;
		strJsonObj.limit = 20;
		// Follow-up page of unread messages. The read-receipt handler posts it while
		// remainUnreadCount is above zero.
		cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Show);
	}

	/// <summary>
	/// 既読にする通信
	/// </summary>
	/// <param name="apimsgs">メッセージ群</param>
	private void StartDidReadMessageRequest(List<VIPNetworkAPI.Message> apimsgs)
	{
		// An empty batch sends no receipt, so this path also requests no further unread page.
		if (apimsgs.Count <= 0)
		{
			return;
		}

		//既読
		VIPNetworkAPI.DidReadMessage strJsonObj = new VIPNetworkAPI.DidReadMessage();
		foreach (VIPNetworkAPI.Message apimsg in apimsgs)
		{
			// The receipt lists the id of every message in the batch.
			strJsonObj.items.Add(apimsg.messageId);
		}
		cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Show);
	}

	/// <summary>
	/// 過去のメッセージ群を取得する
	/// </summary>
	private void StartGetMessageRequest()
	{
		VIPNetworkAPI.GetMessage strJsonObj = new VIPNetworkAPI.GetMessage();
		strJsonObj.fromOrToMemberId = targetMemberId;
		// The offset is this character's local message count. Example: 45 stored messages give
		// offset 45 with limit 20.
		strJsonObj.offset = database.MessageCount(targetCharId);
		strJsonObj.limit = 20;
		cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
	}

	/// <summary>
	/// 通知
	/// </summary>
	/// <param name="subject">主体</param>
	/// <returns>持続</returns>
	public override bool Notify(cMonoBehaviourEx subject)
	{
		// Each finished request is checked for every response type below. A batch can carry
		// several types, and each one present runs its block in the order written.
		VIPNetworkHelper.EachConnectFinishSubject(subject, (List<VIPNetworkAPI.APIObject> responses) =>
		{
			// ソケットキー
			Fetch(responses, (VIPNetworkAPI.ResGetSocketKey res) =>
			{
				// The key is kept because CreateSocketUrl and every emitted send or receipt read
				// its domain, connect key or post key.
				socketKey = res;
				ConnectSocket();
			});
			// 新規メッセージ群
			Fetch(responses, (VIPNetworkAPI.ResGetUnreadMessage res) =>
			{
				// Only a non-empty page stores messages, sends receipts and updates
				// remainUnreadCount. An empty page leaves the previous count in place.
				if (res.messages.Count > 0)
				{
					StoreMessages(res.messages);
					view.ScrollToLast(false);
					StartDidReadMessageRequest(res.messages);
					remainUnreadCount = res.unreadCount;
				}
			});
			// 既読通知
			Fetch(responses, (VIPNetworkAPI.ResDidReadMessage res) =>
			{
				// This chains the paging: while unread messages remain, another page is requested,
				// and its receipt brings control back here.
				if (remainUnreadCount > 0)
				{
					StartGetUnreadMessageRequest();
				}
				// The badge adds every other character's unread count from the home list to this
				// character's remaining count, which replaces the home list's own value for it.
				// Example: others with 3 and 2 unread plus 4 remaining here give 7.
				int totalUnreadCount = cSystem.VIPGameMgr.GetAllHomeEntries().Sum(n => n.charId != targetCharId ? n.unreadCount : remainUnreadCount);
				cSystem.NotificationMgr.SetBadge(totalUnreadCount);
			});
			// 過去メッセージ群
			Fetch(responses, (VIPNetworkAPI.ResGetMessage res) =>
			{
				if (res.messages.Count > 0)
				{
					StoreMessages(res.messages);
					view.RestoreScrollPosition();
				}
			});
			// デートの状態
			Fetch(responses, (VIPNetworkAPI.ResGetEventTalkState res) =>
			{
				// Only this response passes true for detectIllegalEndOfDate, so an end of date
				// found by polling (from Update or the batched request) shows the end-of-date
				// popup.
				eventController.SetState(res);

				UpdateDateState(
					res.dateState,
					res.dateInviteType,
					res.dateRemainTime,
					true);
			});
			// ゲームマスター
			Fetch(responses, (VIPNetworkAPI.ResGetGameMaster res) =>
			{
				cSystem.VIPGameMgr.SetGameMaster(res);
			});
			// デートの申込
			Fetch(responses, (VIPNetworkAPI.ResRequestDate res) =>
			{
				// Replies to the agent's own date requests update the state. On success, they emit
				// a socket notice naming the command and both member ids.
				UpdateDateState(res.dateState);
				ReceivedDateAfter(res.status, "requestDate");
			});
			// デート申込をキャンセル
			Fetch(responses, (VIPNetworkAPI.ResCancelRequestDate res) =>
			{
				UpdateDateState(res.dateState);
				ReceivedDateAfter(res.status, "cancelRequestDate");
			});
			// デートを開始する
			Fetch(responses, (VIPNetworkAPI.ResPlayDate res) =>
			{
				// Starting a date passes no invite type but the new remaining time. Actions in the
				// response go through the same sender check as socket actions.
				UpdateDateState(res.dateState, null, res.dateRemainTime, false);
				res.actions.ForEach(RunActionCommand);
				ReceivedDateAfter(res.status, "playDate");
			});
			// デートの申し込みを拒否する
			Fetch(responses, (VIPNetworkAPI.ResRefuseDate res) =>
			{
				UpdateDateState(res.dateState);
				ReceivedDateAfter(res.status, "refuseDate");
			});
			// デートを継続する
			Fetch(responses, (VIPNetworkAPI.ResContinueDate res) =>
			{
				UpdateDateState(res.dateState, null, res.dateRemainTime, false);
				ReceivedDateAfter(res.status, "continueDate");
			});
			// デートを終了する
			Fetch(responses, (VIPNetworkAPI.ResExitDate res) =>
			{
				UpdateDateState(res.dateState);
				ReceivedDateAfter(res.status, "exitDate");
			});
		});

		// Network errors are forwarded to the scene after the responses above are handled.
		Utils.SendToSceneOnNetworkError(subject);

		return base.Notify(subject);
	}

	/// <summary>
	/// 取得
	/// </summary>
	/// <typeparam name="T">APIオブジェクトの型</typeparam>
	/// <param name="objs">オブジェクト群</param>
	/// <param name="block">実行処理</param>
	private static void Fetch<T>(System.Collections.Generic.List<VIPNetworkAPI.APIObject> objs, System.Action<T> block) where T : class, VIPNetworkAPI.APIObject
	{
		// Looks up the response of type T among objs and hands it to block through TryNotNull.
		Utils.TryNotNull(VIPNetworkHelper.GetAPI<T>(objs), block);
	}

	/// <summary>
	/// 受信デート系
	/// </summary>
	/// <param name="s">成功</param>
	/// <param name="command">コマンド</param>
	private void ReceivedDateAfter(bool s, string command)
	{
		// A failed date request emits nothing. The state update in the caller has already run
		// either way.
		if (s)
		{
			VIPNetworkAPI.SocketSuccessfulDateAction strJsonObj = new VIPNetworkAPI.SocketSuccessfulDateAction();
			strJsonObj.action = command;
			strJsonObj.fromMemberId = selfMemberId;
			strJsonObj.toMemberId = targetMemberId;
			Emit(strJsonObj);
		}
	}

	/// <summary>
	/// ソケット通信処理
	/// </summary>
	private void ConnectSocket()
	{
		// Touch stays blocked behind the connect overlay until OnSocketOpen hides it.
		scene.VisibleConnectWithTouchNG(0);
		var socket = cSystem.VIPSocketMgr;
		socket.Connect(CreateSocketUrl(),
			() =>
			{
				// Handlers are registered inside the connect callback, so they attach to the
				// connection this call opens.
				socket.On("open", OnSocketOpen);
				socket.On("close", OnSocketClose);
				socket.On("wserror", OnSocketError);
				socket.On("serverError", OnServerError);
				socket.On("messageTo", OnMessageTo);
				socket.On("stampTo", OnStampTo);
				socket.On("action", OnAction);
				socket.On("actions", OnActions);
				socket.On("resMessage", OnResMessage);
				socket.On("resStamp", OnResStamp);
				socket.On("resPresent", OnResPresent);
				socket.On("authorizePlayDate", OnAuthorizePlayDate);
				socket.On("rejectRequestDate", OnRejectRequestDate);
				socket.On("cancelAuthorizePlayDate", OnCancelAuthorizePlayDate);
				socket.On("endOfDate", OnEndOfDate);
				socket.On("cancelContinuableDate", OnCancelContinuableDate);
			});
	}

	/// <summary>
	/// ソケットURL作成
	/// </summary>
	/// <returns>URL</returns>
	private string CreateSocketUrl()
	{
		string str = socketKey.socketDomain.Replace("http", "ws");
		str = Utils.PathCombineSlash(str, "/socket.io/");
		// The query carries the HTTP session id, the connect key from GetSocketKey, and the target
		// member id.
		return string.Format("{0}?EIO=4&transport=websocket&sessionId={1}&connectKey={2}&toMemberId={3}", str, cSystem.VIPServerMgr.GetSessionId(), socketKey.connectKey, targetMemberId);
	}

	/// <summary>
	/// ソケットOpen検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnSocketOpen(SocketIO.SocketIOEvent e)
	{
		Log.Info("socket opened");

		// Hides the overlay that ConnectSocket showed.
		scene.InvisibleConnect(0);

		// 送信可能
		emitable = true;

		// ロゴを退ける
		logo.Bye();

		// 操作許可
		foreach (var n in GetComponentsInChildren<cOpener>())
		{
			// Each cOpener under this object is opened only now, after sending has become
			// possible.
			n.Open();
		}
	}

	/// <summary>
	/// ソケット閉鎖検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnSocketClose(SocketIO.SocketIOEvent e)
	{
		Log.Info("socket closed");
		// Only the sending flag drops here; no popup appears. Error popups come through
		// OnErrorBase.
		emitable = false;
	}

	/// <summary>
	/// ソケットエラー検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnSocketError(SocketIO.SocketIOEvent e)
	{
		Log.Info("socket error");

		OnErrorBase(() =>
		{
			// Offers a reconnect that repeats the whole batched request, or a return home through
			// the BACK FSM event.
			cPopup popup = Utils.CreateCommonDialog(scene);

			popup.Level = cPopup.eLevel.Error;
			Utils.UseCaption(popup, "popup_network_error_caption");
			Utils.UseMessage(popup, "popup_network_error_body");
			Utils.UsePositiveButton(popup, "button_reconnect", StartGetSocketKeyRequest);
			Utils.UseNegativeButton(popup, "button_home", CreateErrorTransition("BACK"));

			popup.Open();
		});
	}

	/// <summary>
	/// ソケットサーバーエラー検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnServerError(SocketIO.SocketIOEvent e)
	{
		OnErrorBase(() =>
		{
			// フォールバック
			var body = Localize.S("popup_network_error_body");

			// APIエラー解釈
			bool isBackTitle;
			// Parsed without auto logging because a missing payload gets its own log line below.
			VIPNetworkAPI.Error res = GetSocketAPI<VIPNetworkAPI.Error>(e, false);
			if (res != null)
			{
				Log.Error(res.ToString());
				isBackTitle = VIPNetworkAPI.Error.IsBackToTitle(res.error);
				body = res.GetErrorMessage(body);
			}
			else
			{
				Log.Error("unknown server error");
				// An unreadable server error always leads to the return-to-title button.
				isBackTitle = true;
			}

			// ポップアップ表示
			cPopup popup = Utils.CreateCommonDialog(this.scene);

			popup.Level = cPopup.eLevel.Error;
			Utils.UseCaption(popup, "popup_network_error_caption");
			Utils.UseMessage(popup, body, false);
			if (isBackTitle)
			{
				Utils.UsePositiveButton(popup, "button_title", CreateErrorTransition(cnxDefine.cPlayMaker.ERROR_TO_TITLE));
			}
			else
			{
				Utils.UsePositiveButton(popup, "button_home", CreateErrorTransition("BACK"));
			}

			popup.Open();
		});
	}

	/// <summary>
	/// ソケットエラー検知のベース
	/// </summary>
	/// <param name="block">エラーポップ処理</param>
	private void OnErrorBase(System.Action block)
	{
		// Only the call that actually closes the socket goes on. A later error finds it already
		// closed and does nothing, so a socket error and a server error together do not stack two
		// dialogs.
		emitable = false;

		bool killed = cSystem.VIPSocketMgr.CloseWithOffAll();
		if (killed)
		{
			scene.InvisibleConnect(0);
			// When ManagePopup reports it handled an error-level popup, block does not run.
			if (cSystem.SceneCtrl.Scene.ManagePopup(cPopup.eLevel.Error))
			{
				// ポップアップを出した
			}
			else
			{
				block();
			}
		}
		else
		{
			// 既に閉じているので処理しない
		}
	}

	/// <summary>
	/// エラー時の遷移処理の作成
	/// </summary>
	/// <param name="fsmEvt">FSMイベント名</param>
	/// <returns>ポップボタン処理</returns>
	private UnityEngine.Events.UnityAction CreateErrorTransition(string fsmEvt)
	{
		// Pending HTTP requests are cleared and the network pause flag is lifted before the FSM
		// transition runs.
		return () =>
		{
			cSystem.VIPServerMgr.ClearRequest();
			cSystem.ConnectMgr.PauseNetwork = false;
			scene.TransitionFSM(fsmEvt);
		};
	}

	/// <summary>
	/// メッセージ受信検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnMessageTo(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketMessageTo res = GetSocketAPI<VIPNetworkAPI.SocketMessageTo>(e, true);
		// Messages from anyone but the target member are dropped silently. A payload that fails
		// conversion or belongs to another character is logged and dropped.
		if (res == null || res.fromMemberId != targetMemberId)
		{
			return;
		}

		StoredMessage msg = VIPConvert.ToMessage(res);
		if (msg == null || msg.charId != targetCharId)
		{
			Log.Error("invalid message");
			return;
		}
		msg.status = StoredMessage.Status.Complete;
		// A received message is shown and stored as complete, then acknowledged with its message
		// id, the post key and the own member id.
		StoreMessage(msg);
		view.ScrollToLast(false);

		VIPNetworkAPI.SocketResMessageTo strJsonObj = new VIPNetworkAPI.SocketResMessageTo();
		strJsonObj.messageId = msg.messageId;
		strJsonObj.postKey = socketKey.socketPostKey;
		strJsonObj.memberId = selfMemberId;
		Emit(strJsonObj);
	}

	/// <summary>
	/// スタンプ受信検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnStampTo(SocketIO.SocketIOEvent e)
	{
		// Same flow as OnMessageTo, for stamps, acknowledged with SocketResStampTo.
		VIPNetworkAPI.SocketStampTo res = GetSocketAPI<VIPNetworkAPI.SocketStampTo>(e, true);
		if (res == null || res.fromMemberId != targetMemberId)
		{
			return;
		}

		StoredMessage msg = VIPConvert.ToMessage(res);
		if (msg == null || msg.charId != targetCharId)
		{
			Log.Error("invalid message");
			return;
		}
		msg.status = StoredMessage.Status.Complete;
		StoreMessage(msg);
		view.ScrollToLast(false);

		VIPNetworkAPI.SocketResStampTo strJsonObj = new VIPNetworkAPI.SocketResStampTo();
		strJsonObj.messageId = msg.messageId;
		strJsonObj.postKey = socketKey.socketPostKey;
		strJsonObj.memberId = selfMemberId;
		Emit(strJsonObj);
	}

	/// <summary>
	/// アクション受信検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnAction(SocketIO.SocketIOEvent e)
	{
		// A single action payload; OnActions handles the array form.
		ActionImpl(e.data.Value);
	}

	/// <summary>
	/// アクション受信検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnActions(SocketIO.SocketIOEvent e)
	{
		List<object> list = e.data.AsArray();
		if (list == null)
		{
			Log.Error("invalid actions");
			return;
		}

		foreach (object n in list)
		{
			ActionImpl(n);
		}
	}


	/// <summary>
	/// アクション実処理
	/// </summary>
	/// <param name="source">ソース</param>
	private void ActionImpl(object source)
	{
		// A non-object entry is logged and skipped, and OnActions goes on with the rest of its
		// list.
		var obj = JsonWrap.AsObject(source);
		if (obj == null)
		{
			Log.Error("invalid action");
		}
		else
		{
			var command = new VIPNetworkAPI.SocketActionCommand(obj);
			RunActionCommand(command);
		}
	}

	/// <summary>
	/// アクションコマンドの実処理
	/// </summary>
	/// <param name="command">アクションコマンド</param>
	private void RunActionCommand(VIPNetworkAPI.SocketActionCommand command)
	{
		// 偽装防止
		if (command.fromMemberId != targetMemberId)
		{
			// Commands from other members stop here, before eventController sees them. This
			// applies both to socket actions and to the actions in a ResPlayDate response.
			return;
		}

		// イベント処理
		command.Run(eventController);
	}

	/// <summary>
	/// メッセージ送信結果検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnResMessage(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketResMessage res = GetSocketAPI<VIPNetworkAPI.SocketResMessage>(e, true);
		if (res == null)
		{
			return;
		}

		// The pending message is completed first. Then the reply's LOV is applied if its token is
		// still newer than the last sync, and finally the send hooks run with the LOV used.
		UpdateMessageOnRes(res.token, res.messageId, res.date);
		UpdateLovOnRes(res.token, res.lov);
		OnResMessageOrStamp(res.lov.used);
	}

	/// <summary>
	/// スタンプ送信結果検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnResStamp(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketResStamp res = GetSocketAPI<VIPNetworkAPI.SocketResStamp>(e, true);
		if (res == null)
		{
			return;
		}

		UpdateMessageOnRes(res.token, res.messageId, res.date);
		UpdateLovOnRes(res.token, res.lov);
		OnResMessageOrStamp(res.lov.used);
	}

	/// <summary>
	/// プレゼント送信結果検知
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnResPresent(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketResPresent res = GetSocketAPI<VIPNetworkAPI.SocketResPresent>(e, true);
		if (res == null)
		{
			return;
		}

		// A present updates no LOV. The returned item stock goes to UpdateItemCountWhereReduceOnly
		// instead.
		UpdateMessageOnRes(res.token, res.messageId, res.date);
		cSystem.VIPGameMgr.UpdateItemCountWhereReduceOnly(res.itemStock);
	}

	/// <summary>
	/// レス時のメッセージの更新
	/// </summary>
	/// <param name="token">トークン</param>
	/// <param name="messageId">メッセージID</param>
	/// <param name="date">送信日時</param>
	private void UpdateMessageOnRes(int token, long messageId, DateTime date)
	{
		// A reply whose token is not in sendingMessages, for example a second reply for the same
		// token, is logged and ignored.
		StoredMessage msg = PullSendingMessage(token);
		if (msg == null)
		{
			return;
		}
		msg.messageId = messageId;
		msg.date = date;
		msg.status = StoredMessage.Status.Complete;
		// The sent message is written to the database only now, with the server's id and date, and
		// not at all if it was sent in date mode.
		if (msg.mode != MessageModeDate)
		{
			database.AddMessage(msg);
		}
		// The token lets the view match the entry that TalkPlayer, StampPlayer or PresentPlayer
		// added under the same token.
		view.OnSentMessage(msg, token);
	}

	/// <summary>
	/// レス時のLOVの更新
	/// </summary>
	/// <param name="token">トークン</param>
	/// <param name="lov">LOV</param>
	private void UpdateLovOnRes(int token, VIPNetworkAPI.Lov lov)
	{
		if (IsLovUpdatableToken(token))
		{
			cSystem.VIPGameMgr.UpdateLOVWhereReduceOnly(lov);
			// Moving the sync point forward makes any later reply with an older token skip its
			// LOV.
			lastLovSyncToken = token;
		}
	}

	/// <summary>
	/// 送信中メッセージの取り出し
	/// </summary>
	/// <param name="token">トークン</param>
	/// <returns>メッセージ</returns>
	private StoredMessage PullSendingMessage(int token)
	{
		// Removing the entry is what shrinks IsSending back to false once every reply has arrived.
		if (!this.sendingMessages.ContainsKey(token))
		{
			Log.Error("no sending message: " + token);

			return null;
		}

		StoredMessage result = this.sendingMessages[token];
		this.sendingMessages.Remove(token);

		return result;
	}

	/// <summary>
	/// 更新できるトークンかどうか
	/// </summary>
	/// <param name="token">トークン</param>
	/// <returns>更新できるトークンか</returns>
	private bool IsLovUpdatableToken(int token)
	{
		// A token counts as newer when it is above the last sync, or when it is more than 65536
		// below it, which covers a counter that has wrapped round. Example: last 70000 and token
		// 10 give 10 + 65536 = 65546 < 70000, so it passes. Last 101 and token 100 fail both
		// tests.
		return token > this.lastLovSyncToken || token + 65536 < this.lastLovSyncToken;
	}

	/// <summary>
	/// メッセージかスタンプの送信後の処理
	/// </summary>
	/// <param name="usedLov">消費したLOV</param>
	private void OnResMessageOrStamp(int usedLov)
	{
		// 送信時の処理
		cVIPPrologue.OnSentMessageOrStamp(usedLov);
		// シナリオ変数が更新されているならば送信
		if (cSystem.VIPGameMgr.IsScriptVariableModified())
		{
			// Modified scenario variables are queued on serialNetwork. A null result from
			// CreateUpdateVariables queues nothing.
			VIPNetworkAPI.UpdateVariables strJsonObj = VIPNetworkHelper.CreateUpdateVariables();
			if (strJsonObj != null)
			{
				serialNetwork.Add(strJsonObj);
			}
		}
	}

	/// <summary>
	/// ソケットからのAPI取得
	/// </summary>
	/// <typeparam name="T">型</typeparam>
	/// <param name="e">イベント情報</param>
	/// <param name="autoError">エラーログを出す</param>
	/// <returns>API</returns>
	private T GetSocketAPI<T>(SocketIO.SocketIOEvent e, bool autoError = false) where T : class, VIPNetworkAPI.APIObject, new()
	{
		// T is created before the data check so its name can appear in the log. A payload that is
		// not a JSON object returns null, and is logged only when autoError is true.
		T obj = new T();
		var dic = e.data.AsObject();

		if (dic == null)
		{
			if (autoError)
			{
				Log.Error("invalid: " + obj.GetName());
			}
			return null;
		}

		obj.UnpackValue(dic);
		return obj;
	}

	/// <summary>
	/// API送信
	/// </summary>
	/// <param name="api">API</param>
	private void Emit(VIPNetworkAPI.APIObject api)
	{
		// The event name is the API object's own name and the payload is its packed values.
		// emitable is not checked here.
		var dic = api.PackValue();
		cSystem.VIPSocketMgr.Emit(api.GetName(), JsonWrap.Create(dic));
	}

	/// <summary>
	/// 次のトークンを取得する
	/// </summary>
	/// <returns>次トークン</returns>
	private int NextToken()
	{
		bool round;
		// On wrap-around, lastLovSyncToken is set just below the new token, so this token and
		// later ones count as newer.
		int result = tokenGenerator.Next(out round);
		if (round)
		{
			// 一周したので直前のトークンまで同期済みとみなす
			lastLovSyncToken = result - 1;
		}

		// シードを保存
		Utils.SaveSystemTransaction(save =>
		{
			// The counter is saved after every token, and Awake reads it back on the next start.
			save.SetExtraData(TokenSeedKey, tokenGenerator.Now);
		}, true);

		return result;
	}

	/// <summary>
	/// トーク送信
	/// </summary>
	/// <param name="text">テキスト</param>
	public void TalkPlayer(string text)
	{
		// A send emits first, then shows the message under its token and keeps it in
		// sendingMessages until the reply completes it. Dictionary.Add throws on a key that is
		// still pending, so tokens must not repeat among unanswered sends.
		int token = NextToken();
		VIPNetworkAPI.SocketMessage strJsonObj = new VIPNetworkAPI.SocketMessage();
		strJsonObj.token = token;
		strJsonObj.postKey = socketKey.socketPostKey;
		strJsonObj.fromMemberId = selfMemberId;
		strJsonObj.toMemberId = targetMemberId;
		// The mode follows the current date display, and date-mode messages are later kept out of
		// the database.
		strJsonObj.mode = GetMessageMode();
		strJsonObj.body = text;
		Emit(strJsonObj);

		StoredMessage msg = VIPConvert.ToMessage(strJsonObj);
		view.AddMessage(msg, token);
		sendingMessages.Add(token, msg);

		view.ScrollToLast(false);
		// LOV is reduced locally right away; the server's value comes with the reply through
		// UpdateLovOnRes.
		cSystem.VIPGameMgr.ReduceLOV(cSystem.VIPGameMgr.GetSpeakUseLOV());
		OnSendMessageOrStamp();
	}

	/// <summary>
	/// スタンプ送信
	/// </summary>
	/// <param name="stampId">スタンプID</param>
	public void StampPlayer(int stampId)
	{
		// Same flow as TalkPlayer, with a stamp id in place of text.
		int token = NextToken();
		VIPNetworkAPI.SocketStamp strJsonObj = new VIPNetworkAPI.SocketStamp();
		strJsonObj.token = token;
		strJsonObj.postKey = socketKey.socketPostKey;
		strJsonObj.fromMemberId = selfMemberId;
		strJsonObj.toMemberId = targetMemberId;
		strJsonObj.mode = GetMessageMode();
		strJsonObj.stampId = stampId;
		Emit(strJsonObj);

		StoredMessage msg = VIPConvert.ToMessage(strJsonObj);
		view.AddMessage(msg, token);
		sendingMessages.Add(token, msg);

		view.ScrollToLast(false);
		cSystem.VIPGameMgr.ReduceLOV(cSystem.VIPGameMgr.GetSpeakUseLOV());
		OnSendMessageOrStamp();
	}

	/// <summary>
	/// プレゼント送信
	/// </summary>
	/// <param name="itemId">アイテムID</param>
	public void PresentPlayer(int itemId)
	{
		// Same flow as TalkPlayer, but it reduces the item instead of LOV and does not call the
		// tutorial hook.
		int token = NextToken();
		VIPNetworkAPI.SocketPresent strJsonObj = new VIPNetworkAPI.SocketPresent();
		strJsonObj.token = token;
		strJsonObj.postKey = socketKey.socketPostKey;
		strJsonObj.fromMemberId = selfMemberId;
		strJsonObj.toMemberId = targetMemberId;
		strJsonObj.mode = GetMessageMode();
		strJsonObj.presentItemId = itemId;
		Emit(strJsonObj);

		StoredMessage msg = VIPConvert.ToMessage(strJsonObj);
		view.AddMessage(msg, token);
		sendingMessages.Add(token, msg);

		view.ScrollToLast(false);
		cSystem.VIPGameMgr.ReduceItem(itemId);
	}

	/// <summary>
	/// メッセージ or スタンプ 送信側のイベント
	/// </summary>
	private void OnSendMessageOrStamp()
	{
		(scene as cSceneTalk).tutorial.OnSendingMessageOrStamp();
	}

	/// <summary>
	/// デートの状態の更新
	/// </summary>
	/// <param name="state">ステータス</param>
	/// <param name="inviteType">誘いのタイプ</param>
	/// <param name="remainTime">残り時間</param>
	/// <param name="detectIllegalEndOfDate">不正なデート終了を検知するか</param>
	private void UpdateDateState(int state, int? inviteType, int? remainTime, bool detectIllegalEndOfDate)
	{
		// lastState is read from save data, so a change is also detected against the previous
		// session. The state compared and saved is the one read back from the manager after
		// UpdateDateInfo, not the argument.
		int lastState = cSystem.PrefMgr.SaveData.GetIntExtraData(this.prevDateStateEDKey, DateStateUnknown);
		cSystem.VIPGameMgr.UpdateDateInfo(state, inviteType, remainTime);
		state = cSystem.VIPGameMgr.GetDateInfo().state;

		// The first call always notifies the scene; later calls notify it only on a change.
		if (firstUpdateDateState || state != lastState)
		{
			GetComponent<cSceneTalk>().OnDateStateChanged(state);
		}

		// Leaving a date display resets the event scene. The popup is added only for a state
		// polled from the server, because the socket end event shows its own dialog.
		if (cTalkUtils.IsDateDisplay(lastState) && !cTalkUtils.IsDateDisplay(state))
		{
			eventController.ResetScene();

			if (detectIllegalEndOfDate)
			{
				// ポップアップ表示
				cPopup popup = Utils.CreateCommonDialog(scene);
				Utils.UseCaption(popup, "popup_end_of_date_caption");
				Utils.UseMessage(popup, "popup_end_of_date_body");
				Utils.UsePositiveButton(popup, "button_ok", null);
				popup.Open();
			}
		}

		// This runs on every update, so entering Authorizing or Continuable from any source
		// reopens the matching question popup.
		RestoreDateAskPopup();

		if (lastState != state)
		{
			// Saved only when the state changed.
			Utils.SaveSystemTransaction(save =>
			{
				save.SetExtraData(this.prevDateStateEDKey, state);
			}, false);
		}

		firstUpdateDateState = false;
	}

	/// <summary>
	/// デートの状態の更新
	/// </summary>
	/// <param name="state">ステータス</param>
	private void UpdateDateState(int state)
	{
		// Shorthand for updates that carry only a state: no invite type, no remaining time and no
		// end-of-date popup.
		this.UpdateDateState(state, null, null, false);
	}

	/// <summary>
	/// メッセージ送信時の通信のモードを取得
	/// </summary>
	/// <returns>モード</returns>
	private int GetMessageMode()
	{
		VIP.DateInfo dateInfo = cSystem.VIPGameMgr.GetDateInfo();
		// Date mode applies whenever IsDateDisplay accepts the current state, not just the dating
		// state.
		if (cTalkUtils.IsDateDisplay(dateInfo.state))
		{
			return MessageModeDate;
		}
		else
		{
			return MessageModeNormal;
		}
	}

	/// <summary>
	/// デートのポップアップのリセット処理
	/// </summary>
	/// <returns>実行可能かどうか</returns>
	private bool ResetDatePopup()
	{
		cPopup popup = dateSelectPopup.popupCustom.popup;
		// An open popup is left alone and the caller gives up, so a request made while one is
		// showing is dropped.
		if (popup.IsOpen)
		{
			Log.Warn("opened dateSelectPopup");
			return false;
		}

		// 一回も開いてない場合に備えてアクティブにしておく
		popup.SafeSetActivate(true);

		// Auto close is turned back on and all earlier handlers are cleared, so callbacks from the
		// previous use cannot fire on the new content.
		popup.IsAutoClose = true;
		popup.ResetClickEventListener();
		popup.ClearLeftButtonEvent();
		popup.ClearRightButtonEvent();

		dateSelectPopup.ShowAreaSelect(false);
		dateSelectPopup.DisableSubMessage();

		return true;
	}

	/// <summary>
	/// 決定ボタンでLOVを確認してから閉じるようにする
	/// </summary>
	/// <param name="pass">OK判定</param>
	private void SetManualCloseForLov(System.Func<bool> pass)
	{
		cPopup popup = dateSelectPopup.popupCustom.popup;
		// This must run after ResetDatePopup. With auto close off, the confirm button closes the
		// popup only when pass returns true and otherwise opens the LOV shortage popup. The cancel
		// button always closes.
		popup.IsAutoClose = false;

		// 閉鎖はそのまま
		popup.SetLeftButtonClickEvent(() =>
		{
			popup.Close();
		});

		// 決定ボタンはLOV確認
		popup.SetRightButtonClickEvent(() =>
		{
			if (pass())
			{
				popup.Close();
			}
			else
			{
				// LOV不足のポップアップを表示
				GetComponent<cSceneTalk>().lackLOVPopup.OpenStatic();
			}
		});
	}

	/// <summary>
	/// デートを誘うポップアップを表示する
	/// </summary>
	public void OpenRequestDatePopup()
	{
		// リセット
		if (!ResetDatePopup())
		{
			return;
		}

		cPopup popup = dateSelectPopup.popupCustom.popup;

		Utils.UseCaption(popup, "popup_request_date_caption");
		Utils.UseMessage(popup, "popup_request_date_body");

		// LOVを持ってるかチェックする
		SetManualCloseForLov(()=> { return cSystem.VIPGameMgr.CanDate(InviteTypeFromPlayer, false); });

		// デートに誘うボタン
		popup.SetRightButtonEvent(() =>
		{
			// The request carries the area chosen in the area selector shown below.
			VIPNetworkAPI.RequestDate strJsonObj = new VIPNetworkAPI.RequestDate();
			strJsonObj.charMemberId = targetMemberId;
			strJsonObj.background = dateSelectPopup.GetArea();
			cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
		});

		dateSelectPopup.ShowAreaSelect(true);
		VIPNetworkAPI.ResGetGameMaster master2 = cSystem.VIPGameMgr.GetGameMaster();
		// Integer division drops the remainder, so a dateTime of 1830 gives 30.
		dateSelectPopup.SetSubMessage(Localize.S("popup_request_date_submessage_format", (master2.dateTime / 60), master2.dateLOV));

		// 表示
		dateSelectPopup.popupCustom.OpenStatic();
	}

	/// <summary>
	/// デートの申し込みをキャンセルするポップアップを表示する
	/// </summary>
	public void OpenCancelDatePopup()
	{
		// リセット
		if (!ResetDatePopup())
		{
			return;
		}

		cPopup popup = dateSelectPopup.popupCustom.popup;

		Utils.UseCaption(popup, "popup_cancel_request_date_caption");
		Utils.UseMessage(popup, "popup_cancel_request_date_body");

		// OKボタン
		popup.SetRightButtonEvent(() =>
		{
			// This popup has no LOV check, so the auto close set by ResetDatePopup stays on.
			VIPNetworkAPI.CancelRequestDate strJsonObj = new VIPNetworkAPI.CancelRequestDate();
			strJsonObj.charMemberId = targetMemberId;
			cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
		});

		// 表示
		dateSelectPopup.popupCustom.OpenStatic();
	}

	/// <summary>
	/// デートの状態を再取得する
	/// </summary>
	private void RefreshDateState()
	{
		// Update posts this after time runs out, and GetDateSocketAPI posts it on a broken
		// payload. The response reaches Notify and passes true for detectIllegalEndOfDate.
		VIPNetworkAPI.GetEventTalkState strJsonObj = new VIPNetworkAPI.GetEventTalkState();
		strJsonObj.charMemberId = targetMemberId;
		cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
	}

	/// <summary>
	/// ポップアップを最後の状態から復元する
	/// </summary>
	private void RestoreDateAskPopup()
	{
		// States other than these two leave the popup as it is.
		switch (cSystem.VIPGameMgr.GetDateInfo().state)
		{
			// デート開始確認
			case DateStateAuthorizing:
				// Closing first is needed because ResetDatePopup refuses an open popup; this way
				// an open question is rebuilt with fresh content.
				dateSelectPopup.popupCustom.CloseImmediate();
				ShowAskStartDate();
				break;

			// 継続確認
			case DateStateContinuable:
				dateSelectPopup.popupCustom.CloseImmediate();
				ShowAskContinueDate();
				break;
		}
	}

	/// <summary>
	/// デート開始確認を受信する
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnAuthorizePlayDate(SocketIO.SocketIOEvent e)
	{
		// Entering Authorizing through UpdateDateState is what opens ShowAskStartDate, by way of
		// RestoreDateAskPopup.
		VIPNetworkAPI.SocketAuthorizePlayDate res = GetDateSocketAPI<VIPNetworkAPI.SocketAuthorizePlayDate>(e, n => n.fromMemberId);
		if (res == null)
		{
			return;
		}

		UpdateDateState(DateStateAuthorizing, res.dateInviteType, null, false);
	}

	/// <summary>
	/// デート開始確認のポップアップを表示する
	/// </summary>
	private void ShowAskStartDate()
	{
		// リセット
		if (!ResetDatePopup())
		{
			return;
		}

		VIP.DateInfo info = cSystem.VIPGameMgr.GetDateInfo();

		// キャラからお誘い
		string dialog;
		// Any invite type other than InviteTypeFromCharacter gets the player wording, which
		// includes the character name, the date length and the date LOV.
		if (info.inviteType == InviteTypeFromCharacter)
		{
			dialog = Localize.S("popup_authorize_play_date_from_character_body");
		}
		// プレイヤーからお誘い
		else
		{
			cCharMasterSetting.CharMaster charaMG = cSystem.VIPGameMgr.GetCharacterData(targetCharId);
			VIPNetworkAPI.ResGetGameMaster masterMG = cSystem.VIPGameMgr.GetGameMaster();
			dialog = Localize.S("popup_authorize_play_date_from_player_body_format", charaMG.Name, masterMG.dateTime / 60, masterMG.dateLOV);
		}

		cPopup popup = dateSelectPopup.popupCustom.popup;

		Utils.UseCaption(popup, "popup_authorize_play_date_caption");
		Utils.UseMessage(popup, dialog, false);

		// LOVを持ってるかチェックする
		SetManualCloseForLov(()=> { return cSystem.VIPGameMgr.CanDate(info.inviteType, false); });

		// 拒否ボタン
		popup.SetLeftButtonEvent(() =>
		{
			// Refusing and accepting both post to the server, and the new state comes back through
			// Notify.
			VIPNetworkAPI.RefuseDate strJsonObj = new VIPNetworkAPI.RefuseDate();
			strJsonObj.charMemberId = targetMemberId;
			cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
		});

		// OKボタン
		popup.SetRightButtonEvent(() =>
		{
			VIPNetworkAPI.PlayDate strJsonObj = new VIPNetworkAPI.PlayDate();
			strJsonObj.charMemberId = targetMemberId;
			cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
		});

		// 表示
		dateSelectPopup.popupCustom.OpenStatic();
	}

	/// <summary>
	/// デートの申し込みの拒否を受信する
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnRejectRequestDate(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketRejectRequestDate res = GetDateSocketAPI<VIPNetworkAPI.SocketRejectRequestDate>(e, n => n.fromMemberId);
		if (res == null)
		{
			return;
		}

		// The question popup is closed before the state returns to normal, then a plain OK dialog
		// reports the rejection.
		dateSelectPopup.popupCustom.Close();
		UpdateDateState(DateStateNormal);

		// ポップアップ表示
		cPopup popup = Utils.CreateCommonDialog(scene);
		Utils.UseCaption(popup, "popup_reject_request_date_caption");
		Utils.UseMessage(popup, "popup_reject_request_date_body");
		Utils.UsePositiveButton(popup, "button_ok", null);
		popup.Open();
	}

	/// <summary>
	/// デート開始確認のキャンセルを受信する
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnCancelAuthorizePlayDate(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketCancelAuthorizePlayDate res = GetDateSocketAPI<VIPNetworkAPI.SocketCancelAuthorizePlayDate>(e, n => n.fromMemberId);
		if (res == null)
		{
			return;
		}

		// Same pattern as OnRejectRequestDate, for a cancelled start confirmation.
		dateSelectPopup.popupCustom.Close();
		UpdateDateState(DateStateNormal);

		// ポップアップ表示
		cPopup popup = Utils.CreateCommonDialog(scene);
		Utils.UseCaption(popup, "popup_cancel_authorize_play_date_caption");
		Utils.UseMessage(popup, "popup_cancel_authorize_play_date_body");
		Utils.UsePositiveButton(popup, "button_ok", null);
		popup.Open();
	}

	/// <summary>
	/// デートの終了を受信する
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnEndOfDate(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketEndOfDate res = GetDateSocketAPI<VIPNetworkAPI.SocketEndOfDate>(e, n => n.fromMemberId);
		if (res == null)
		{
			return;
		}

		dateSelectPopup.popupCustom.Close();

		// A continuable end switches to Continuable, which makes RestoreDateAskPopup open the
		// continue question. Otherwise the date ends with the end-of-date dialog.
		if (res.continuable)
		{
			// 継続確認へ
			UpdateDateState(DateStateContinuable);
		}
		else
		{
			// 通常状態に戻す
			UpdateDateState(DateStateNormal);

			// ポップアップ表示
			cPopup popup = Utils.CreateCommonDialog(scene);
			Utils.UseCaption(popup, "popup_end_of_date_caption");
			Utils.UseMessage(popup, "popup_end_of_date_body");
			Utils.UsePositiveButton(popup, "button_ok", null);
			popup.Open();
		}
	}

	/// <summary>
	/// デートの継続確認のキャンセルを受信する
	/// </summary>
	/// <param name="e">イベント情報</param>
	private void OnCancelContinuableDate(SocketIO.SocketIOEvent e)
	{
		VIPNetworkAPI.SocketCancelContinuableDate res = GetDateSocketAPI<VIPNetworkAPI.SocketCancelContinuableDate>(e, n => n.fromMemberId);
		if (res == null)
		{
			return;
		}

		// Same pattern as OnRejectRequestDate, for a cancelled continue question.
		dateSelectPopup.popupCustom.Close();
		UpdateDateState(DateStateNormal);

		// ポップアップ表示
		cPopup popup = Utils.CreateCommonDialog(scene);
		Utils.UseCaption(popup, "popup_cancel_continuable_date_caption");
		Utils.UseMessage(popup, "popup_cancel_continuable_date_body");
		Utils.UsePositiveButton(popup, "button_ok", null);
		popup.Open();
	}

	/// <summary>
	/// デートの継続確認のポップアップを表示する
	/// </summary>
	private void ShowAskContinueDate()
	{
		// リセット
		if (!ResetDatePopup())
		{
			return;
		}

		// The LOV check below passes true as the second CanDate argument, unlike the start and
		// request popups.
		VIPNetworkAPI.ResGetGameMaster master = cSystem.VIPGameMgr.GetGameMaster();
		string dialog = Localize.S("popup_continuable_date_body_format", master.dateTime / 60, master.dateLOV);

		VIP.DateInfo info = cSystem.VIPGameMgr.GetDateInfo();

		cPopup popup = dateSelectPopup.popupCustom.popup;

		Utils.UseCaption(popup, "popup_continuable_date_caption");
		Utils.UseMessage(popup, dialog, false);

		// LOVを持ってるかチェックする
		SetManualCloseForLov(()=> { return cSystem.VIPGameMgr.CanDate(info.inviteType, true); });

		// 左ボタン
		popup.SetLeftButtonEvent(() =>
		{
			// Left exits the date and right continues it; both answers come back through Notify.
			VIPNetworkAPI.ExitDate strJsonObj = new VIPNetworkAPI.ExitDate();
			strJsonObj.charMemberId = targetMemberId;
			cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
		});

		// 右ボタン
		popup.SetRightButtonEvent(() =>
		{
			VIPNetworkAPI.ContinueDate strJsonObj = new VIPNetworkAPI.ContinueDate();
			strJsonObj.charMemberId = targetMemberId;
			cSystem.VIPServerMgr.Post(this, strJsonObj, cVIPServerConnectManager.AutoIndicator.Full);
		});

		// 表示
		dateSelectPopup.popupCustom.OpenStatic();
	}

	/// <summary>
	/// デート系のソケットAPI取得
	/// </summary>
	/// <typeparam name="T">型</typeparam>
	/// <param name="e">ソケットイベント</param>
	/// <param name="getFromMemberId">送信元の memberId 取得</param>
	/// <returns>APIデータ</returns>
	private T GetDateSocketAPI<T>(SocketIO.SocketIOEvent e, System.Func<T, int> getFromMemberId) where T : class, VIPNetworkAPI.APIObject, new()
	{
		// A payload that cannot be parsed triggers a fresh state request. A payload from another
		// member is ignored with no refresh.
		T result = GetSocketAPI<T>(e, true);
		if (result == null)
		{
			// 壊れていたので状態を取り直させる
			RefreshDateState();

			return null;
		}
		else if (getFromMemberId(result) != targetMemberId)
		{
			// 該当の相手ではない
			return null;
		}
		return result;
	}
}
