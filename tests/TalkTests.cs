using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VIPNetworkAPI;
using Xunit;

// The Talk scene against the game server stand-in: chat over socket.io, history,
// unread messages, dates.
public class TalkTests : GameHost
{
	// The character answers after 300 ms; a date lasts 3 s.
	static readonly string[] Quick = { "--reply-delay-ms", "300", "--date-time-seconds", "3" };
	const int Asakura = 2, AsakuraMember = 10002, Sera = 4;

	cSceneTalk scene;
	cTalkAgent agent;
	cTalkViewNormal normal;
	cTalkViewDate date;
	cTalkInputArea input;

	// A member logged in by Loading; the Talk scene opened with the character as Home opens it,
	// until its socket is open.
	void OpenTalk(int charId, bool login = true)
	{
		if (login)
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
		}
		cSystem.VIPSystemMgr.talkCharId = charId;
		scene = Load<cSceneTalk>("Talk");
		agent = scene.GetComponent<cTalkAgent>();
		normal = scene.GetComponentInChildren<cTalkViewNormal>(true);
		date = scene.GetComponentInChildren<cTalkViewDate>(true);
		input = scene.GetComponentInChildren<cTalkInputArea>(true);
		Assert.True(Soon(() => agent.emitable), "the socket did not open");
	}

	List<cTalkPane> Panes() { return normal.GetComponent<ScrollRect>().content.GetComponentsInChildren<cTalkPane>().ToList(); }
	static string Body(cTalkPane pane) { return ((HyphenationJpn)SceneData.Get(pane, "textNode")).text; }
	List<StoredMessage> Stored(int charId) { return ((DatabaseService)SceneData.Get(agent, "database")).GetMessages(charId, 100).ToList(); }
	static int Lov { get { return cSystem.VIPGameMgr.lovCount.totalCount; } }
	static int DateState { get { return cSystem.VIPGameMgr.GetDateInfo().state; } }
	static cPopup DatePopup(cTalkAgent agent) { return agent.dateSelectPopup.popupCustom.popup; }

	// Until the condition holds, for up to about 5 s of real time (the server and the socket work
	// in the background).
	static bool Soon(Func<bool> condition) { return Until(condition, 5000, true); }

	static void Wait(int ms)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Until(() => clock.ElapsedMilliseconds >= ms, 100000, true);
	}

	// Asks the server again until the condition holds (for up to 5 s).
	static bool Polled(Func<bool> condition)
	{
		for (int i = 0; i < 20; i++, Wait(250)) if (condition()) return true;
		return false;
	}

	static int Unread(int charMemberId) { return Call(SceneData.GameData("talkList")).GetAPI<ResGetGameData>().talkList.Single(t => t.charMemberId == charMemberId).unreadCount; }

	void Type(string text)
	{
		input.textInputField.text = text;
		scene.SendText();
	}

	// A list's item clicked, as a person taps it.
	static void Tap(GameObject picker, int index)
	{
		Parts.Press(picker.GetComponent<ScrollRect>().content.GetChild(index).GetComponent<Button>());
	}

	// The history pulled down past its top, then let go.
	void Pull()
	{
		RectTransform content = normal.GetComponent<ScrollRect>().content;
		content.anchoredPosition = new Vector2(0, -20);
		Frames(1);
		content.anchoredPosition = Vector2.zero;
		Frames(1);
	}

	// The server's replies to calls made outside the Talk scene's own (the shop, the debug menu),
	// with the game data they bring kept, as the scene that made them would keep it.
	static List<APIObject> Call(params APIObject[] apis)
	{
		var res = SceneData.Call(apis);
		var data = res.GetAPI<ResGetGameData>();
		if (data != null) cSystem.VIPGameMgr.SetGameData(data);
		return res;
	}

	//=================================
	// Talk
	//=================================

	[Fact]
	public void ATextIsPaidAnsweredStoredAndLeavingWaitsForTheQueuedVariables()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			Type("こんにちは");
			cTalkPane sent = Panes().Single();
			Assert.Equal("こんにちは", Body(sent));
			Assert.Equal(90, Lov);
			Assert.Equal("", input.textInputField.text);

			Assert.True(Soon(() => Panes().Count == 2));
			Assert.True(sent.messageId > 0);
			Assert.Equal(-1, sent.token);
			Assert.Equal("「こんにちは」って送ってくれたね。", Body(Panes()[1]));
			Assert.Equal(new[] { StoredMessage.Speaker.Character, StoredMessage.Speaker.Player }, Stored(Asakura).Select(m => m.speaker).ToArray());
			Assert.Equal(sent.messageId, Stored(Asakura)[1].messageId);
			// Answered as read over the socket.
			Assert.True(Polled(() => Unread(AsakuraMember) == 0));

			// A paid send in the prologue's talk step changes its variables, which go out through
			// the serial queue; leaving for Home waits for them.
			Assert.Contains("BACK", scene.GetComponent<PlayMakerFSM>().SentEvents);
			Type("またね");
			var serial = scene.GetComponent<cTalkSerialNetwork>();
			Assert.True(Soon(() => Panes()[2].token == -1));
			Assert.True(serial.HasItem());
			scene.OnChangeToHomeScene();
			Frames(1);
			Assert.Same(scene, cSystem.SceneCtrl.Scene);
			Assert.True(Soon(() => cSystem.SceneCtrl.Scene is cSceneHome));
			Assert.False(serial.HasItem());
		}
	}

	[Fact]
	public void LeavingRightAfterASendStoresTheMessageAndALateReplyThrowsNothing()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			var errors = new List<string>();
			Application.LogCallback record = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text + trace); };
			Application.logMessageReceived += record;
			// Leaving for Home waits for the reply, which stores the message.
			Type("さようなら");
			scene.OnChangeToHomeScene();
			Assert.True(Soon(() => cSystem.SceneCtrl.Scene is cSceneHome));
			var database = new DatabaseService();
			database.SetupDB(false);
			Assert.Contains(database.GetMessages(Asakura, 20), m => m.body == "さようなら");
			database.Close();

			// A scene loaded at once leaves her answer queued for the agent that is gone: skipped.
			OpenTalk(Asakura, false);
			Type("またね");
			System.Threading.Thread.Sleep(1000);
			Utils.FastLoadScene(cSystem.SceneCtrl, "Home");
			Frames(5);
			Application.logMessageReceived -= record;
			Assert.Empty(errors);
		}
	}

	[Fact]
	public void AStampAndAPresentAreSentFromTheirPickersAndAnswered()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			scene.OpenStampSelect();
			Tap(scene.stampSelectPane, 0);
			Assert.True(Soon(() => Panes().Count == 2));
			Assert.Equal(90, Lov);
			// The character sends the same stamp back, in her own picture.
			Assert.Equal(new[] { StoredMessage.Type.Stamp, StoredMessage.Type.Stamp }, Stored(Asakura).Select(m => m.type).ToArray());
			Assert.Equal(1, Stored(Asakura)[0].stampId);
			Assert.NotNull(((Image)SceneData.Get(Panes()[1], "imageNode")).sprite);

			// A rose bought in the shop shows in the present picker; giving it spends it.
			Call(new BuyItem { itemId = 1, requestPrice = 30 }, SceneData.GameData("lov", "itemList"));
			scene.OpenPresentSelect();
			Tap(scene.presentSelectPane, 0);
			Assert.True(scene.presentConfirmPopup.popup.IsOpen);
			scene.OnPresentItem();
			Assert.Equal(0, cSystem.VIPGameMgr.GetItemStockCount(1));
			Assert.True(Soon(() => Panes().Count == 4));
			Assert.Equal("バラの花をありがとう！", Body(Panes()[3]));
			Assert.Equal(StoredMessage.Type.Present, Stored(Asakura)[1].type);
			Assert.Equal(60, Lov);
		}
	}

	[Fact]
	public void MessagesThatCameWhileTheSocketWasClosedAreFetchedShownAndRead()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			Type("おやすみ");
			Assert.True(Soon(() => Panes()[0].token == -1));
			// The app goes to the background before the answer: the socket closes.
			Engine.Broadcast("OnApplicationPause", true);
			Assert.True(Polled(() => Unread(AsakuraMember) == 1));
			Assert.Single(Panes());

			// Back in front: the handshake runs again and brings the unread answer, which is
			// stored, shown and marked read.
			Engine.Broadcast("OnApplicationPause", false);
			Assert.True(Soon(() => Panes().Count == 2 && agent.emitable));
			Assert.Equal(StoredMessage.Speaker.Character, Stored(Asakura)[0].speaker);
			Assert.True(Polled(() => Unread(AsakuraMember) == 0));
		}
	}

	[Fact]
	public void AMessageFromAnotherCharacterOnTheSharedSocketIsIgnored()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			// The same member talks to Sera on another socket; Sera's answer reaches both.
			var key = (ResGetSocketKey)SceneData.Get(agent, "socketKey");
			var other = new GameObject("other").AddComponent<SocketIO.SocketIOComponent>();
			other.url = "ws://127.0.0.1:" + new Uri(key.socketDomain).Port + "/socket.io/?EIO=4&transport=websocket&sessionId=" + cSystem.VIPServerMgr.GetSessionId() + "&connectKey=" + key.connectKey + "&toMemberId=10004";
			other.Connect();
			var msg = new SocketMessage { token = 1, postKey = key.socketPostKey, fromMemberId = cSystem.PrefMgr.AccountData.MemberId, toMemberId = 10004, mode = 1, body = "やあ" };
			other.Emit(msg.GetName(), JsonWrap.Create(msg.PackValue()));
			// Handled after the Talk scene's own handler.
			bool arrived = false;
			cSystem.VIPSocketMgr.On("messageTo", e => arrived = true);
			Assert.True(Soon(() => arrived));
			Assert.Empty(Panes());
			Assert.Empty(Stored(Sera));
			// Not answered as read by the Talk scene either.
			Assert.Equal(1, Unread(10004));
		}
	}

	[Fact]
	public void OlderMessagesComeFromTheLocalStoreThenFromTheServer()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			Call(new DebugSetFreeLOV { freeLov = 1000 }, SceneData.GameData("lov"));
			for (int i = 0; i < 11; i++) Type("message " + i);
			Assert.True(Soon(() => Panes().Count == 22 && Stored(Asakura).Count == 22));

			// Opened again: the unsent text is back; the newest 20 from the store; pulling down adds
			// the 2 older ones from it.
			input.textInputField.text = "下書き";
			OpenTalk(Asakura, false);
			Assert.Equal("下書き", input.textInputField.text);
			Assert.Equal(20, Panes().Count);
			Pull();
			Assert.Equal(22, Panes().Count);
			Assert.Equal("message 0", Body(Panes()[0]));

			// With the store emptied, the pages come from the server (getMessage), 20 then 2.
			((DatabaseService)SceneData.Get(agent, "database")).DeleteMessageByCharId(Asakura);
			OpenTalk(Asakura, false);
			Assert.Empty(Panes());
			Pull();
			Assert.True(Soon(() => Panes().Count == 20));
			Pull();
			Assert.True(Soon(() => Panes().Count == 22));
			Assert.Equal(22, Stored(Asakura).Count);
		}
	}

	//=================================
	// Dates
	//=================================

	static cTalkPane DatePane(cTalkViewDate view, string field) { return (cTalkPane)SceneData.Get(view, field); }
	static string Caption(cPopup popup) { return SceneData.Text(popup, "m_Caption"); }
	static bool Shows(string messageKey) { return SceneData.OpenPopups().Any(p => SceneData.Text(p, "m_Message") == Localize.S(messageKey)); }

	// The date button, and the date popup's answer.
	void RequestDate()
	{
		scene.DateRequestButtonClicked();
		Assert.True(agent.dateSelectPopup.areaSelect.activeSelf);
		SceneData.Click(DatePopup(agent), "m_RightButton");
		Assert.True(Soon(() => DateState == 2));
	}

	void Answer(string button, int state)
	{
		SceneData.Click(DatePopup(agent), button);
		Assert.True(Soon(() => DateState == state));
	}

	[Fact]
	public void ADateRunsFromRequestToItsEnd()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			RequestDate();
			// The character agrees: the start question.
			Assert.True(Soon(() => DateState == 3 && DatePopup(agent).IsOpen));
			Assert.Equal(Localize.S("popup_authorize_play_date_caption"), Caption(DatePopup(agent)));
			Answer("m_RightButton", 4);
			Assert.False(normal.gameObject.activeSelf);
			Assert.True(date.gameObject.activeSelf);
			Assert.False(scene.titleBar.gameObject.activeSelf);
			Assert.Equal(32, input.textInputField.characterLimit);
			var stage = scene.GetComponent<cADVController>().spriteController;
			Assert.True(Soon(() => stage.GetBackground() != null));
			Assert.Equal("adv:background/bg_park", stage.GetBackground().sourceName);

			// Talk in a date is free and goes to the date view's two panes; ending the edit sends.
			input.textInputField.text = "楽しいね";
			input.textInputField.onEndEdit.Invoke(input.textInputField.text);
			Assert.Equal("楽しいね", Body(DatePane(date, "playerPane")));
			Assert.True(Soon(() => Body(DatePane(date, "characterPane")) == "「楽しいね」って送ってくれたね。"));
			// Its reply brings the LOV the date took.
			Assert.Equal(0, Lov);
			// Neither side of the date's talk is kept in the local store.
			Assert.DoesNotContain(Stored(Asakura), m => m.body == "楽しいね");

			// The date time runs out; with no LOV for another round the date ends.
			Assert.True(Soon(() => DateState == 1));
			Assert.True(Shows("popup_end_of_date_body"));
			Assert.True(normal.gameObject.activeSelf);
			Assert.False(date.gameObject.activeSelf);
			Assert.Equal(128, input.textInputField.characterLimit);
		}
	}

	[Fact]
	public void TheCharactersStageActionsArePushedDuringADateAndComeBackWithTalkAndTheServersRestart()
	{
		string state = System.IO.Path.Combine(RunDirectory, "server-state.json");
		int port;
		Func<bool> shown = () =>
		{
			var stage = scene.GetComponent<cADVController>().spriteController;
			return stage.GetAllObjects().Any(o => o.sourceName == "adv:object/heart")
				&& UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == "bgm_date");
		};
		using (var server = new ServerHost("--reply-delay-ms", "300", "--state", state))
		{
			port = server.Port;
			OpenTalk(Asakura);
			RequestDate();
			Assert.True(Soon(() => DateState == 3));
			Answer("m_RightButton", 4);
			// Her answer to a message in the date brings the stage's first step (an "actions" push).
			input.textInputField.text = "楽しいね";
			input.textInputField.onEndEdit.Invoke(input.textInputField.text);
			Assert.True(Soon(() => shown() && scene.GetComponent<cADVController>().spriteController.GetCharacter(ADV.StandPosition.Center, false)?.GetEffects().Contains(ADV.Effect.SplashHeart) == true));

			// Talk opened again: the stage comes back from getEventTalkState (the effect is in it; the
			// client puts effects only on a character already shown).
			OpenTalk(Asakura, false);
			Assert.True(Soon(shown));
			Assert.Equal(new[] { "splashHeart" }, Call(new GetEventTalkState { charMemberId = AsakuraMember }).GetAPI<ResGetEventTalkState>().effects);
		}
		// The server started again on its state file keeps the stage (and the date).
		using (new ServerHost("--state", state, "--port", port.ToString()))
		{
			SceneData.LoggedIn();
			OpenTalk(Asakura, false);
			Assert.True(Soon(shown));
		}
	}

	[Fact]
	public void ThePlayerCancelsRefusesContinuesAndExits()
	{
		using (new ServerHost("--reply-delay-ms", "1000", "--date-time-seconds", "1"))
		{
			OpenTalk(Asakura);
			Call(new DebugSetFreeLOV { freeLov = 1000 }, SceneData.GameData("lov"));
			RequestDate();
			scene.DateRequestButtonClicked();
			Assert.Equal(Localize.S("popup_cancel_request_date_caption"), Caption(DatePopup(agent)));
			Answer("m_RightButton", 1);
			Wait(1200);
			Assert.Equal(1, DateState);

			RequestDate();
			Assert.True(Soon(() => DateState == 3));
			Answer("m_LeftButton", 1);

			RequestDate();
			Assert.True(Soon(() => DateState == 3));
			Answer("m_RightButton", 4);
			// Another round is offered while LOV lasts; taking it pays again.
			Assert.True(Soon(() => DateState == 5 && DatePopup(agent).IsOpen));
			Assert.Equal(Localize.S("popup_continuable_date_caption"), Caption(DatePopup(agent)));
			Assert.True(date.gameObject.activeSelf);
			Answer("m_RightButton", 4);
			Assert.True(Soon(() => DateState == 5 && DatePopup(agent).IsOpen));
			Answer("m_LeftButton", 1);
			Assert.True(normal.gameObject.activeSelf);
		}
	}

	[Fact]
	public void TheCharacterRejectsAndWithdrawsHerQuestions()
	{
		using (new ServerHost("--reply-delay-ms", "500", "--date-time-seconds", "1", "--date-answer-seconds", "1"))
		{
			OpenTalk(Asakura);
			// LOV spent after the request leaves too little for the date: she says no.
			RequestDate();
			Type("ごめんね");
			Assert.True(Soon(() => Shows("popup_reject_request_date_body")));
			Assert.Equal(1, DateState);

			// Unanswered questions are withdrawn.
			Call(new DebugSetFreeLOV { freeLov = 1000 }, SceneData.GameData("lov"));
			RequestDate();
			Assert.True(Soon(() => Shows("popup_cancel_authorize_play_date_body")));
			Assert.Equal(1, DateState);
			Assert.False(DatePopup(agent).IsOpen);

			RequestDate();
			Assert.True(Soon(() => DateState == 3));
			Answer("m_RightButton", 4);
			Assert.True(Soon(() => Shows("popup_cancel_continuable_date_body")));
			Assert.Equal(1, DateState);
			Assert.True(normal.gameObject.activeSelf);
		}
	}

	//=================================
	// Errors
	//=================================

	[Fact]
	public void LackOfLovStopsTheSendOrTheServerRefusesIt()
	{
		using (new ServerHost(Quick))
		{
			OpenTalk(Asakura);
			Call(new DebugSetFreeLOV { freeLov = 5 }, SceneData.GameData("lov"));
			Type("ねえ");
			Assert.True(scene.lackLOVPopup.popup.IsOpen);
			Assert.Empty(Panes());
			Assert.Equal("ねえ", input.textInputField.text);

			// A client still counting LOV the server no longer has: the server refuses, the socket
			// is closed and the error popup leads Home.
			Call(new DebugSetFreeLOV { freeLov = 50 }, SceneData.GameData("lov"));
			Call(new DebugSetFreeLOV { freeLov = 0 });
			scene.SendText();
			Assert.True(Soon(() => !agent.emitable));
			cPopup error = SceneData.OpenPopups().Single(p => p.Level == cPopup.eLevel.Error);
			Assert.Equal(Localize.S("button_home"), SceneData.Text(error, "m_RightButton"));
			Assert.Empty(Stored(Asakura));
		}
	}

	[Fact]
	public void ALostServerClosesTheTalkWithANetworkErrorAndLeavingDoesNotWaitForTheLostSend()
	{
		var server = new ServerHost(Quick);
		using (server)
		{
			OpenTalk(Asakura);
			cSystem.ConnectMgr.AutoRetryCount = 0;
			Type("もしもし");
			var serial = scene.GetComponent<cTalkSerialNetwork>();
			Assert.True(Soon(() => Panes()[0].token == -1));
			Assert.True(serial.HasItem());
			server.Dispose();

			Assert.True(Soon(() => !agent.emitable));
			Assert.True(Soon(() => SceneData.OpenPopups().Any(p => SceneData.Text(p, "m_Message") == Localize.S("popup_network_error_body"))));
			Type("もしもし");
			Assert.Single(Panes());
			// The variables' request failed too; closing the popups drops it (the save data keeps it
			// for the next start), and leaving no longer waits for it.
			foreach (cPopup p in SceneData.OpenPopups()) SceneData.Click(p, "m_LeftButton");
			scene.OnChangeToHomeScene();
			Assert.True(Soon(() => cSystem.SceneCtrl.Scene is cSceneHome));
		}
	}
}
