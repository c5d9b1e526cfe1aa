/*
 * Drives the Home scene against a server started by ServerHost. Each test opens Caution first so
 * System exists, logs in through SceneData, sets the contact step, and often seeds game data
 * through SetGameData the way a reply would apply it. It then loads Home with two extra frames so
 * its Start has run. Assertions read the entry panes, badges, popups and the PlayMaker events the
 * scene sent. Wherever an answer from the server is awaited, the tests use Until with real time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VIPNetworkAPI;
using Xunit;

// The Home scene against the game server stand-in.
public class HomeTests : GameHost
{
	/// <summary>
	/// Collects the panes in hierarchy order, which is the order the tests check for newest-first
	/// sorting.
	/// </summary>
	static List<cHomeEntryPane> Entries(cSceneHome home)
	{
		return home.entryContent.GetComponentsInChildren<cHomeEntryPane>().ToList();
	}

	// What a reply of getGameData would bring, applied as the network layer applies it.
	static void GameData(ResGetGameData data) { cSystem.VIPGameMgr.SetGameData(data); }

	/// <summary>
	/// Builds a talk head whose last message goes from the character to the logged-in account. The
	/// message id is the date's ticks, so two talks dated the same moment share an id.
	/// </summary>
	static TalkHead Talk(int charMemberId, string body, DateTime date, int unread)
	{
		var message = new Message { messageId = date.Ticks, fromMemberId = charMemberId, toMemberId = cSystem.PrefMgr.AccountData.MemberId, type = 1, body = body, date = date };
		return new TalkHead { charMemberId = charMemberId, unreadCount = unread, lastMessage = message };
	}

	/// <summary>
	/// Stores the step as an int script variable. Home reads it to choose which characters are
	/// listed and whether the tutorial runs, and it sets the modified flag that a later refresh
	/// clears.
	/// </summary>
	static void SetContactStep(cVIPPrologue.eContactStep step)
	{
		cSystem.VIPGameMgr.SetScriptVariable("@contactStep", new NovelEngine.VarEntry((int)step));
	}

	/// <summary>
	/// The three talks are for member 10002 (yesterday, nothing unread), 10003 (today, two unread,
	/// three lines) and 10004 (today, one unread).
	/// </summary>
	[Fact]
	public void HomeListsTheContactableCharactersNewestFirstAndRefreshesTheGameData()
	{
		// The server lives for the whole test, so every request the scene makes, including those
		// from its Start, reaches it.
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// Past Mochizuki's voice-mail: Asakura and Mochizuki can be contacted, the others not yet.
			SetContactStep(cVIPPrologue.eContactStep.CompleteMochizuki);
			// Nine o'clock today, so the newest pane's time reads 9:00.
			var today = DateTime.Now.Date.AddHours(9);
			GameData(new ResGetGameData
			{
				keys = { "talkList", "giftCount" },
				talkList = { Talk(10002, "おはよう", today.AddDays(-1), 0), Talk(10003, "一行目\n二行目\n三行目", today, 2), Talk(10004, "まだ", today, 1) },
				giftCount = 0,
			});

			// Two extra frames let Start run: it lists the seeded talks and sends the refresh
			// awaited further down.
			var home = Load<cSceneHome>("Home", 2);
			var fsm = home.GetComponent<PlayMakerFSM>();
			Assert.Contains("TRANSITION", fsm.SentEvents);
			Assert.Contains("screen:home", cSystem.VIPSystemMgr.GetGoogleAnalytics().DispatchedHits);
			Assert.True(home.startLogo.gameObject.activeSelf);
			var panes = Entries(home);
			// A pane's charId is the member id less 10000, so 10003 becomes 3. Character 3 comes
			// first because its last message is newer than character 2's.
			Assert.Equal(new[] { 3, 2 }, panes.Select(p => p.charId));
			Assert.Equal("望月りんね", panes[0].charName.text);
			Assert.Equal("一行目\n二行...", panes[0].lastMessage.Data.text);
			Assert.Equal("9:00", panes[0].lastTime.text);
			// Two unread messages show as text, while the zero count of the second pane hides its
			// badge.
			Assert.Equal("2", panes[0].unreadCount.GetComponent<Text>().text);
			Assert.Equal("おはよう", panes[1].lastMessage.Data.text);
			Assert.False(panes[1].unreadCount.gameObject.activeSelf);
			Assert.False(home.presentCount.gameObject.activeSelf);

			// RefreshGameData: the server's data (no messages yet, three gifts, four unread news)
			// replaces it, and the changed contact step went up with it.
			Assert.True(Until(() => home.presentCount.gameObject.activeSelf, 3000, true));
			// These values come from the server's reply, not from the seeded data: the seeded gift
			// count of 0 kept the badge hidden.
			Assert.Equal("3", home.presentCount.GetComponent<Text>().text);
			Assert.Equal("4", home.newsCount.GetComponent<Text>().text);
			// The reply's talk list is empty, so any pane still listed shows an empty preview.
			Assert.All(Entries(home), p => Assert.Equal("", p.lastMessage.Data.text));
			// False here means the flag raised by SetContactStep was cleared once the upload
			// finished.
			Assert.False(cSystem.VIPGameMgr.IsScriptVariableModified());

			// A push received at Home asks for the game data again.
			GameData(new ResGetGameData { keys = { "giftCount" }, giftCount = 0 });
			// Zeroing the gifts hides the badge again, so its return below can only come from the
			// refetch that the push starts.
			Assert.False(home.presentCount.gameObject.activeSelf);
			// The list holds character ids. The refetch it starts brings the server's three gifts
			// back.
			home.OnReceivedMessageByPushNotification(new List<int> { 3 });
			Assert.True(Until(() => home.presentCount.gameObject.activeSelf, 3000, true));

			// A click on an entry starts the talk with that character.
			Parts.Press(Entries(home).First(p => p.charId == 2).GetComponent<Button>());
			// Pressing an entry records the character and sends TO_TALK. The scene only changes
			// when OnChangeToTalkScene is called, as the test does next.
			Assert.Equal("TO_TALK", fsm.SentEvents.Last());
			Assert.Equal(2, cSystem.VIPSystemMgr.talkCharId);
			home.OnChangeToTalkScene();
			Frames(2);
			Assert.IsType<cSceneTalk>(cSystem.SceneCtrl.Scene);
		}
	}

	/// <summary>
	/// With the Finished step every character can be opened. The card's profile loads from the core
	/// bundle, so the bundle's reference count is sampled before opening and compared after
	/// closing.
	/// </summary>
	[Fact]
	public void TheCharacterCardShowsTheProfileAndPlaysAnEpisode()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			SetContactStep(cVIPPrologue.eContactStep.Finished);
			var home = Load<cSceneHome>("Home", 2);
			int coreRefs = cSystem.AssetBundleMgr.GetReferenceCount("core");
			var info = home.charInfo;

			Parts.Press(Entries(home).First(p => p.charId == 2).showInfoBtn);
			Assert.True(info.gameObject.activeSelf);
			Assert.Equal(new Color(0.35f, 0.55f, 0.9f, 1f), info.titleBarBackground.color);
			// Child 0 is the profile cloned from the bundle. The other child belongs to the
			// content itself, which is why one child remains after closing.
			Assert.True(Until(() => info.scrollRect.content.childCount == 2, 3000, true));
			Assert.Equal("profile_asakura(Clone)", info.scrollRect.content.GetChild(0).name);
			// The server turns the follow link off; only the first episode is open.
			Assert.False(info.twitterButton.gameObject.activeSelf);
			var episodes = info.episodeList.GetComponentsInChildren<Button>();
			Assert.Equal(new[] { "はじめまして" }, episodes.Select(b => b.GetComponentInChildren<Text>().text));

			// Closing drops the profile and gives back the bundle it was loaded from.
			info.GetComponent<cLargePopup>().Close();
			// Thirty frames give the popup time to finish closing before it is inactive and the
			// profile is gone.
			Frames(30);
			Assert.False(info.gameObject.activeSelf);
			Assert.Equal(1, info.scrollRect.content.childCount);
			Assert.Equal(coreRefs, cSystem.AssetBundleMgr.GetReferenceCount("core"));

			// An unknown character opens nothing.
			home.ShowCharInfo(99);
			Assert.False(info.gameObject.activeSelf);

			// With the follow link on, its button opens the character's follow page.
			cSystem.VIPGameMgr.GetCoreMaster().TwitterDisabled = false;
			var log = new List<string>();
			// OpenURL is observed through the log. The handler collects every message so the
			// follow link can be matched by its text.
			Application.LogCallback record = (text, trace, type) => log.Add(text);
			Application.logMessageReceived += record;
			home.ShowCharInfo(2);
			Parts.Press(info.twitterButton);
			// The handler is removed before asserting, so later messages do not reach this list.
			Application.logMessageReceived -= record;
			Assert.Contains("Application.OpenURL: https://twitter.com/intent/follow?screen_name=", log);

			// An episode replays its script in the adventure.
			Parts.Press(info.episodeList.GetComponentInChildren<Button>());
			// The episode's script path is set on the adventure setting before the scene changes,
			// and two frames bring the Adventure scene in.
			Assert.Equal("adv:episode/ep_asakura_01.vipscript.bytes", cSystem.VIPSystemMgr.adventureSetting.scriptPath);
			Frames(2);
			Assert.IsType<cSceneAdventure>(cSystem.SceneCtrl.Scene);
		}
	}

	/// <summary>
	/// The server's gift box holds three gifts; the middle row is three of item 1.
	/// </summary>
	[Fact]
	public void GiftsAreListedAndReceivedUpToTheCaps()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			SetContactStep(cVIPPrologue.eContactStep.Finished);
			var home = Load<cSceneHome>("Home", 2);
			var gift = home.giftPopup.GetComponent<cGiftPopup>();
			home.OpenGift();
			Assert.True(Until(() => gift.giftEntryPane.gameObject.activeSelf, 3000, true));
			var rows = gift.giftEntryPane.content.GetComponentsInChildren<cGiftPopupItem>();
			Assert.Equal(new[] { "手紙", "バラの花 ×3", "LOV ×300" }, rows.Select(r => r.contentText.Data.text));

			// Holding 97 roses, three more would pass the cap of 99: nothing is sent for them.
			GameData(new ResGetGameData { keys = { "itemList" }, itemList = { new ItemStock { itemId = 1, count = 97 } } });
			// Receiving checks the held count against the cap first: 97 + 3 = 100, which is above
			// 99, so a warning opens and no request goes out.
			Parts.Press(rows[1].receiveButton);
			// The gift popup itself stays open, so the warning is the only other open popup.
			var dialog = SceneData.OpenPopups().Single(p => p != home.giftPopup.popup);
			Assert.Equal(Localize.S("popup_had_many_body"), SceneData.Text(dialog, "m_Message"));
			SceneData.Click(dialog, "m_RightButton");

			// An item list with no entries empties the stock, so receiving everything now stays
			// under every cap.
			GameData(new ResGetGameData { keys = { "itemList" } });
			gift.PullAllGifts();
			Assert.True(Until(() => gift.noGift.gameObject.activeSelf, 3000, true));
			// 400 is the free LOV after the gift's 300 are added. The other two gifts land in the
			// stock as three of item 1 and one of item 4.
			Assert.Equal(400, cSystem.VIPGameMgr.lovCount.freeCount);
			Assert.Equal(3, cSystem.VIPGameMgr.GetItemStockCount(1));
			Assert.Equal(1, cSystem.VIPGameMgr.GetItemStockCount(4));
			Assert.False(gift.allReceiveButton.gameObject.activeSelf);
			Assert.Equal(0, cSystem.VIPGameMgr.giftCount);
		}
	}

	/// <summary>
	/// The unfinished EndOfScenario is saved before Home loads, so Start stops at a network error
	/// dialog. Only TRANSITION is sent and no screen hit is dispatched.
	/// </summary>
	[Fact]
	public void ARequestLeftUnsentSendsHomeBackToTheTitle()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			cSystem.PrefMgr.SaveData.AddUncompleteAPI(new EndOfScenario());
			var home = Load<cSceneHome>("Home", 2);
			var fsm = home.GetComponent<PlayMakerFSM>();
			Assert.Equal(new[] { "TRANSITION" }, fsm.SentEvents);
			Assert.Empty(cSystem.VIPSystemMgr.GetGoogleAnalytics().DispatchedHits);
			var dialog = SceneData.OpenPopups().Single();
			Assert.Equal(Localize.S("popup_network_error_body"), SceneData.Text(dialog, "m_Message"));
			SceneData.Click(dialog, "m_RightButton");
			Assert.Equal("ERROR_TO_TITLE", fsm.SentEvents.Last());
		}
	}

	[Fact]
	public void TheHomeTutorialPagesOnThenTakesThePlayerToTheTalk()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// Back from Asakura's voice-mail: the tutorial runs before the first talk.
			SetContactStep(cVIPPrologue.eContactStep.CompleteAsakura);
			var home = Load<cSceneHome>("Home", 2);
			var fsm = home.GetComponent<PlayMakerFSM>();
			// beforeTalk is read by reflection; its pages show one at a time.
			var pages = (GameObject[])SceneData.Get(home.tutorial, "beforeTalk");
			Assert.True(home.tutorial.gameObject.activeSelf);
			Assert.Equal(new[] { true, false }, pages.Select(p => p.activeSelf));
			Assert.False(home.CanDirectTalk(2));

			// Each tap, given no event data, moves on one page. After the last page the tutorial
			// closes and the talk with character 2 begins.
			home.tutorial.OnPointerClick(null);
			Assert.Equal(new[] { false, true }, pages.Select(p => p.activeSelf));
			Assert.DoesNotContain("TO_TALK", fsm.SentEvents);
			home.tutorial.OnPointerClick(null);
			Assert.False(home.tutorial.gameObject.activeSelf);
			Assert.Equal("TO_TALK", fsm.SentEvents.Last());
			Assert.Equal(2, cSystem.VIPSystemMgr.talkCharId);
		}
	}
}
