/*
 * Tests that drive the Title scene and the shared dialogs by calling their UI handlers directly.
 * Each test opens the Caution scene first, then loads Title or Shop, and asserts on popup state,
 * the PlayMaker events sent and the saved preferences. Tests that reach the server run inside a
 * ServerHost and wait for replies with Until and a 3000 limit. Popup close sequences are advanced
 * by hand or with Frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Library.Common;
using Xunit;

// The Title scene and the dialogs every scene uses (cPopup, cPopupCustom, Utils' common dialogs).
public class TitleTests : GameHost
{
	[Fact]
	public void TermsAreShownUntilAgreedThenTheStartGoesOn()
	{
		Open<cSceneCaution>("Caution");
		var title = Load<cSceneTitle>("Title", 2);
		Assert.StartsWith("app: com.example.game\nenv: Localhost\nversion: 1.0.0(10000)", title.debugInfo.text);
		Assert.True(title.transferButton.gameObject.activeSelf);
		var fsm = title.GetComponent<PlayMakerFSM>();
		// Clearing here means only events sent by the steps below are counted, not any sent while
		// the scene loaded.
		fsm.SentEvents.Clear();

		title.OnTouchToGameStart();
		Assert.True(title.termPopup.popup.IsOpen);
		Assert.Equal(cSystem.VIPGameMgr.GetTermText(), title.termPopup.scrollableText.Data.text);
		// Before the terms are agreed, starting only opens the terms popup and sends no
		// transition.
		Assert.Empty(fsm.SentEvents);

		title.OnTermAgreed();
		Assert.Equal(new[] { "TRANSITION" }, fsm.SentEvents);
		// Reloading the system save from storage checks that the agreement was written out, not
		// just held in memory.
		cSystem.PrefMgr.LoadSystem();
		Assert.Equal(cVIPPrologue.eFirstStep.MadeTerms, cSystem.PrefMgr.SaveData.FirstStep);

		// Its button's action runs after the close transition; a static popup is then hidden.
		title.termPopup.Close();
		// OnClose and OnClosed are called by hand, so the close finishes without waiting for
		// frames.
		title.termPopup.popup.OnClose();
		title.termPopup.popup.OnClosed();
		Assert.False(title.termPopup.gameObject.activeSelf);
		title.OnTouchToGameStart();
		Assert.False(title.termPopup.popup.IsOpen);
		// The second start skips the terms, so there are now two TRANSITION events in all.
		Assert.Equal(2, fsm.SentEvents.Count(e => e == "TRANSITION"));
		title.OnChangeNextScene();
		// Two frames give the scene controller time to switch scenes.
		Frames(2);
		Assert.IsType<cSceneLoading>(cSystem.SceneCtrl.Scene);
	}

	[Fact]
	public void NewsAreListedAndADetailIsRead()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			var title = Load<cSceneTitle>("Title", 2);
			var news = title.newsPopup.GetComponent<cNewsPopup>();
			title.OpenNews();
			// The entry pane only shows once the server's list has arrived.
			Assert.True(Until(() => news.newsEntryPane.gameObject.activeSelf, 3000, true));
			var rows = news.newsEntryPane.content.GetComponentsInChildren<cNewsPopupItem>();
			// The server host is expected to hold exactly three news entries.
			Assert.Equal(3, rows.Length);
			Assert.All(rows, r => Assert.False(string.IsNullOrEmpty(r.subjectText.Data.text)));

			rows[0].OnClick(true);
			Assert.True(Until(() => rows[0].bodyText.gameObject.activeSelf, 3000, true));
			Assert.False(string.IsNullOrEmpty(rows[0].bodyText.Data.text));
			// Paging on asks for the next ten; there are none, so the more button is disabled.
			news.OnMore();
			Assert.True(Until(() => !news.moreButton.interactable, 3000, true));
		}
	}

	[Fact]
	public void ATransferCodeReplacesTheAccount()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			int original = cSystem.PrefMgr.AccountData.MemberId;
			// The code is fetched while still logged in as the original member.
			string code = SceneData.Call(new VIPNetworkAPI.GetTransferCode()).GetAPI<VIPNetworkAPI.ResGetTransferCode>().transferCode;

			// Another install of the game: a new member, then the transfer.
			cSystem.PrefMgr.ResetAllPreferenceFile();
			// The backup is removed as well, so the next login makes a new member, as the
			// following assertion checks.
			AccountKeeper.RemoveBackup();
			SceneData.LoggedIn();
			Assert.NotEqual(original, cSystem.PrefMgr.AccountData.MemberId);
			// Setting up the database gives the later file check something that the transfer must
			// delete.
			new DatabaseService().SetupDB();
			var title = Load<cSceneTitle>("Title", 2);
			Assert.False(title.transferButton.gameObject.activeSelf);
			var transfer = title.transferMemberPopup.GetComponent<cTransferMemberPopup>();
			title.OpenTransfer();

			transfer.OnSubmit();
			// An empty code is rejected by tinting the input red.
			Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f), transfer.codeInput.GetComponent<Image>().color);
			transfer.codeInput.text = "no-such-code";
			transfer.OnSubmit();
			// An unknown code reaches the server and is answered with the bad-code text.
			Assert.True(Until(() => transfer.badText.gameObject.activeSelf, 3000, true));

			transfer.codeInput.text = code;
			transfer.OnSubmit();
			Assert.True(Until(() => transfer.resultPane.activeSelf, 3000, true));
			// After the transfer, the original member is restored, the first step is Finished and
			// the database file is gone.
			Assert.Equal(original, cSystem.PrefMgr.AccountData.MemberId);
			Assert.Equal(cVIPPrologue.eFirstStep.Finished, cSystem.PrefMgr.SaveData.FirstStep);
			Assert.False(System.IO.File.Exists(cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent) + cPreferenceManager.GetFilename("database")));
		}
	}

	[Fact]
	public void ADialogsButtonRunsItsActionAfterClosingAndTheDebugMenuResets()
	{
		Open<cSceneCaution>("Caution");
		var title = Load<cSceneTitle>("Title", 2);
		// Member 5 is saved so the test can see whether a reset erases it.
		Utils.SaveAccountTransaction((save, account) => { account.MemberId = 5; account.MemberRandKey = "k"; });

		var menu = title.debugPopup.GetComponent<cTitleDebugMenuPopup>();
		menu.ResetAll();
		var dialog = SceneData.Opened(SceneData.OpenPopups().Single());
		Assert.Equal("全てのデータをリセットします。よろしいですか？", SceneData.Text(dialog, "m_Message"));
		Assert.False(SceneData.Part(dialog, "m_CloseButton").activeSelf);
		SceneData.Click(dialog, "m_LeftButton");
		Frames(1);
		// Unity's equality makes a destroyed object compare equal to null, so this proves the
		// dialog is gone.
		Assert.True(dialog == null);
		Assert.Equal(5, cSystem.PrefMgr.AccountData.MemberId);

		menu.ResetAll();
		SceneData.Click(SceneData.OpenPopups().Single(), "m_RightButton");
		// The right button confirms the reset, and the account is cleared.
		Assert.False(cSystem.PrefMgr.AccountData.HasAccount());
	}

	[Fact]
	public void NetworkErrorsOfferRetryAndServerErrorsLeadToTitle()
	{
		// With 1000 failures, every request sent to the fail path in this test fails.
		using (var listener = new Listener { Failures = 1000 })
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			var shop = Open<cSceneShop>("Shop");
			string url = cNetworkMasterSetting.Instance.Items[0].url;
			cNetworkMasterSetting.Instance.Items[0].url = listener.Url + "fail/";
			// With no automatic retries, the first failure shows the error dialog at once.
			cSystem.ConnectMgr.AutoRetryCount = 0;
			cSystem.VIPServerMgr.Post(shop, new VIPNetworkAPI.CheckVersion());
			Assert.True(Until(() => SceneData.OpenPopups().Count > 0, 3000, true));
			var popup = SceneData.Opened(SceneData.OpenPopups().Single());
			Assert.Equal(Localize.S("popup_network_error_caption"), SceneData.Text(popup, "m_Caption"));
			Assert.Equal(Localize.S("button_retry"), SceneData.Text(popup, "m_RightButton"));
			Assert.Equal(Localize.S("button_close"), SceneData.Text(popup, "m_LeftButton"));
			// The count taken before Retry proves that the click sends a new request.
			int sent = listener.Count;
			SceneData.Click(popup, "m_RightButton");
			Assert.True(Until(() => listener.Count > sent && SceneData.OpenPopups().Count > 0, 3000, true));
			SceneData.Click(SceneData.Opened(SceneData.OpenPopups().Single()), "m_LeftButton");

			// A server error that sends the player back: the only button leads to title.
			cNetworkMasterSetting.Instance.Items[0].url = url;
			// A wrong randKey makes the server reject the login.
			cSystem.VIPServerMgr.Post(shop, new VIPNetworkAPI.Login { memberId = 1, randKey = "wrong" });
			Assert.True(Until(() => SceneData.OpenPopups().Count > 0, 3000, true));
			popup = SceneData.Opened(SceneData.OpenPopups().Single());
			Assert.False(SceneData.Part(popup, "m_LeftButton").activeSelf);
			Assert.Equal(Localize.S("button_title"), SceneData.Text(popup, "m_RightButton"));
			SceneData.Click(popup, "m_RightButton");
			Assert.Contains(cnxDefine.cPlayMaker.ERROR_TO_TITLE, shop.GetComponent<PlayMakerFSM>().SentEvents);
		}
	}
}
