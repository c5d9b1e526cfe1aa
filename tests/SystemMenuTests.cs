/*
 * Each test starts a ServerHost, logs a member in through Caution and Loading, loads SystemMenu at
 * 2, then drives the menu's popups by calling their handlers directly. Private fields of the
 * popups and rows are reached through SceneData.Get. Server replies are awaited with Until for up
 * to 3000 ms. Closing is done by calling OnClose and OnClosed in the order the popup's graph uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UTNotifications;
using VIPNetworkAPI;
using Xunit;

// The system menu's popups against the game server stand-in.
public class SystemMenuTests : GameHost
{
	/// <summary>
	/// Unity's GetComponentsInChildren skips inactive objects by default, so only rows shown are
	/// counted.
	/// </summary>
	static List<cContactPopupItem> Rows(cContactPopup contact) { return contact.GetComponentsInChildren<cContactPopupItem>().ToList(); }

	static string Subject(cContactPopupItem row) { return ((cText)SceneData.Get(row, "subjectText")).Data.text; }

	[Fact]
	public void TheTransferCodeIsShownAndRenewed()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var menu = Load<cSceneSystemMenu>("SystemMenu", 2);
			var transfer = menu.transferCodePopup.GetComponent<cTransferCodePopup>();
			menu.OpenTransferSetting();
			// The code is filled in after the server replies, so the wait is on its 10-character
			// length.
			Assert.True(Until(() => transfer.transferCodeText.Data.text.Length == 10, 3000, true));
			string code = transfer.transferCodeText.Data.text;
			Assert.False(transfer.refreshedComp.gameObject.activeSelf);

			transfer.OnRenew();
			// The transfer popup is itself an open cPopup, so it is excluded to find the confirm
			// dialog.
			var dialog = SceneData.OpenPopups().Single(p => p != menu.transferCodePopup.popup);
			Assert.Equal("引き継ぎコードを再発行しますか？", SceneData.Text(dialog, "m_Message"));
			SceneData.Click(dialog, "m_RightButton");
			Assert.True(Until(() => transfer.refreshedComp.gameObject.activeSelf, 3000, true));
			// A renewed code must differ from the first one and keep the same length.
			Assert.NotEqual(code, transfer.transferCodeText.Data.text);
			Assert.Equal(10, transfer.transferCodeText.Data.text.Length);
		}
	}

	[Fact]
	public void SoundAndNotificationSettingsAreSavedAndAppliedOnClose()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var menu = Load<cSceneSystemMenu>("SystemMenu", 2);
			var setting = menu.systemSettingPopup.GetComponent<cSystemSettingPopup>();
			menu.OpenSystemSetting();
			Assert.True(setting.soundToggle.isOn);
			Assert.True(setting.notificationToggle.isOn);
			setting.soundToggle.isOn = false;
			setting.notificationToggle.isOn = false;
			// Close, then OnClose and OnClosed, make the full closing sequence, after which the
			// choices are expected to be saved and applied.
			menu.systemSettingPopup.Close();
			menu.systemSettingPopup.popup.OnClose();
			menu.systemSettingPopup.popup.OnClosed();
			Assert.False(menu.systemSettingPopup.gameObject.activeSelf);

			// Reloading from the saved prefs checks the stored values rather than the ones in
			// memory.
			cSystem.PrefMgr.LoadSystem();
			Assert.False(cSystem.PrefMgr.SaveData.IsSound);
			Assert.False(cSystem.PrefMgr.SaveData.IsNotification);
			Assert.False(Manager.Instance.NotificationsEnabled());
			// Sound off mutes the listener, leaving its volume at 0.
			Assert.Equal(0f, AudioListener.volume);

			menu.OpenSystemSetting();
			Assert.False(setting.soundToggle.isOn);
			Assert.False(setting.notificationToggle.isOn);
		}
	}

	[Fact]
	public void ContactsArePostedListedPagedAndRead()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// An earlier refresh saw two unread answers.
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "unreadContactCount" }, unreadContactCount = 2 });
			var menu = Load<cSceneSystemMenu>("SystemMenu", 2);
			// The badge shows the count from the game data set before the scene loaded.
			Assert.Equal("2", menu.unreadCount.GetComponent<Text>().text);
			var contact = menu.contactPopup.GetComponent<cContactPopup>();
			var form = contact.GetComponentInChildren<cContactPopupNew>(true);
			var body = (InputField)SceneData.Get(form, "bodyInput");
			var confirm = (cPopupCustom)SceneData.Get(form, "confirmPopup");

			// No contact yet: the list opens on the new-message form, and the count is refreshed.
			menu.OpenContact();
			// The form's input area is active once the empty list has come back from the server.
			Assert.True(Until(() => ((GameObject)SceneData.Get(form, "inputField")).activeSelf, 3000, true));
			Assert.Empty(Rows(contact));
			// With no contacts, the refreshed count hides the badge.
			Assert.False(menu.unreadCount.gameObject.activeSelf);

			// An empty body is refused.
			body.text = "   ";
			form.OnSubmit();
			// A blank body tints the input red and opens no confirm.
			Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f), body.GetComponent<Image>().color);
			Assert.False(confirm.popup.IsOpen);

			// A message: confirmed, posted with its first 20 characters as the subject, listed.
			string message = "アプリが起動しません。再起動しても同じ画面で止まってしまいます。";
			body.text = message;
			form.OnSubmit();
			Assert.True(confirm.popup.IsOpen);
			Assert.Equal(message, confirm.scrollableText.Data.text);
			// The right button, then the close sequence, posts the message.
			confirm.popup.OnClick_RightButton();
			confirm.popup.OnClose();
			confirm.popup.OnClosed();
			Assert.True(Until(() => Rows(contact).Count == 1, 3000, true));
			// The subject is cut short and ends in "..." when the message is longer than the
			// limit.
			Assert.Equal("アプリが起動しません。再起動しても同じ...", Subject(Rows(contact)[0]));
			// A successful post clears the form.
			Assert.Equal("", body.text);

			// A row opened shows the body the server holds.
			var row = Rows(contact)[0];
			((cButtonToggle)SceneData.Get(row, "openToggle")).OnPointerClick(null);
			var bodyText = (cText)SceneData.Get(row, "bodyText");
			// The body appears only after it has been fetched for the opened row.
			Assert.True(Until(() => bodyText.gameObject.activeSelf, 3000, true));
			Assert.Equal(message, bodyText.Data.text);

			// Ten a page: on a later visit, with eleven contacts more, a second page, then no more.
			var r = SceneData.Receiver.Make();
			// Posting through a Receiver bypasses the scene, so the menu loaded afterwards fetches
			// a fresh list.
			for (int i = 1; i <= 11; i++) cSystem.VIPServerMgr.Post(r, new PostContact { subject = "件名" + i, body = "本文" + i }, cVIPServerConnectManager.AutoIndicator.None);
			// One notice arrives per reply, so 11 means all posts were answered.
			Assert.True(Until(() => r.Notices.Count == 11, 3000, true));
			menu = Load<cSceneSystemMenu>("SystemMenu", 2);
			contact = menu.contactPopup.GetComponent<cContactPopup>();
			menu.OpenContact();
			// With 12 contacts, the first page holds 10.
			Assert.True(Until(() => Rows(contact).Count == 10, 3000, true));
			contact.OnMore();
			Assert.True(Until(() => Rows(contact).Count == 12, 3000, true));
			var more = (Button)SceneData.Get(contact, "moreButton");
			// The button stays usable after a short page; it is disabled only once a further
			// request returns nothing.
			Assert.True(more.interactable);
			contact.OnMore();
			Assert.True(Until(() => !more.interactable, 3000, true));
			// 12 distinct subjects means no row was listed twice across pages.
			Assert.Equal(12, Rows(contact).Select(Subject).Distinct().Count());
			// Opened again, the list starts over and can page again.
			contact.OnOpenPopup();
			// Reopening resets the list to its first page and enables the more button again.
			Assert.True(Until(() => Rows(contact).Count == 10, 3000, true));
			Assert.True(more.interactable);
		}
	}

	[Fact]
	public void TermsHelpAndLicenceAreShownAndTheMenuLeadsToTitleAndDebug()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var menu = Load<cSceneSystemMenu>("SystemMenu", 2);
			var fsm = menu.GetComponent<PlayMakerFSM>();
			Assert.Contains("TRANSITION", fsm.SentEvents);

			menu.OpenTerm();
			Assert.True(menu.termPopup.popup.IsOpen);
			Assert.Equal(cSystem.VIPGameMgr.GetTermText(), menu.termPopup.scrollableText.Data.text);

			var web = menu.webViewPopup.GetComponent<WebViewObject>();
			menu.OpenHelp();
			// The frames give the web view time to load and show before its state is read.
			Frames(30);
			Assert.Equal("ヘルプ", menu.webViewPopup.GetComponent<cLargePopup>().titleText.Data.text);
			Assert.Equal(cSystem.AssetBundleMgr.BaseURL + "help/index.html", web.Url);
			Assert.True(web.GetVisibility());
			menu.webViewPopup.GetComponent<cLargePopup>().Close();
			Frames(30);
			Assert.False(web.GetVisibility());
			menu.OpenLicense();
			Frames(30);
			Assert.Equal(cSystem.AssetBundleMgr.BaseURL + "license.html", web.Url);

			menu.ToTitle();
			// Only the event is checked; the scene change that follows it is not waited for.
			Assert.Equal("TO_TITLE", fsm.SentEvents.Last());
			Assert.True(menu.debugBtn.gameObject.activeSelf);
			menu.ToDebug();
			Frames(2);
			// Two frames are enough for the scene controller to switch to the debug scene.
			Assert.IsType<cSceneDebug>(cSystem.SceneCtrl.Scene);
		}
	}
}
