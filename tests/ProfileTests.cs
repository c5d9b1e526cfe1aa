/*
 * Drives the Profile scene against a local ServerHost after login. Checks what its panels show,
 * what they write to the player profile and what the server then holds. OpenPanel and ClosePanel
 * call a panel's open and close steps with 30 frames between, as the scene's graph would. The
 * profile text fields are checked after each close. Row finds a list toggle by its label text, and
 * Title reads the title bar. Data the scene needs is seeded through cSystem.VIPGameMgr before Load
 * opens the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VIPNetworkAPI;
using Xunit;

// The Profile scene, its edit panels, the closeness graph and the item list.
public class ProfileTests : GameHost
{
	// A panel's open and close as the scene's graph runs them (its slide takes 0.3 s).
	static void OpenPanel(cSubPanelBase panel) { panel.OnOpen(); Frames(30); panel.OnOpened(); }
	/// <summary>
	/// OnClosed is not called. The checks that follow see the panel already inactive.
	/// </summary>
	static void ClosePanel(cSubPanelBase panel) { panel.OnClose(); Frames(30); }

	static Toggle Row(cEditProfileList panel, string label)
	{
		// Single throws when no row, or more than one row, has the label, which fails the test.
		return panel.GetComponentsInChildren<Toggle>().Single(t => t.GetComponentInChildren<Text>().text == label);
	}

	static string Title(cSceneProfile profile) { return ((Text)SceneData.Get(profile.titleBar, "title")).text; }

	[Fact]
	public void EditsAreSavedOnTheServerWhenTheTabChanges()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// As the prologue leaves it.
			cSystem.VIPGameMgr.SetPlayerProfile(new VIP.PlayerProfile { name = "ゆう", birthday = new DateTime(2000, 4, 5), birthdayMask = "YMD", prefecture = "東京都", personality = "明るく活発" });
			var profile = Load<cSceneProfile>("Profile", 2);
			var fsm = profile.GetComponent<PlayMakerFSM>();
			Assert.Equal("ゆう", profile.editName.text);
			Assert.Equal("2000年4月5日", profile.editBirthday.text);
			Assert.Equal("東京都", profile.editPrefecture.text);
			Assert.Equal("明るく活発", profile.editPersonality.text);

			// Birthday: the month becomes December.
			profile.EditBirthday();
			Assert.Equal("TO_EDIT_BIRTHDAY", fsm.SentEvents.Last());
			var birthday = profile.GetComponentInChildren<cEditBirthday>(true);
			OpenPanel(birthday);
			Assert.Equal("誕生日", Title(profile));
			var month = (Dropdown)SceneData.Get(birthday.GetComponent<cBirthday>(), "monthDropdown");
			// The dropdown value is the month number here: 4 for the seeded month, and 12 is set
			// for December.
			Assert.Equal(4, month.value);
			month.value = 12;
			ClosePanel(birthday);
			Assert.False(birthday.gameObject.activeSelf);
			Assert.Equal("2000年12月5日", profile.editBirthday.text);

			// Prefecture: one of the list.
			profile.EditPrefecture();
			var prefecture = profile.GetComponentInChildren<cEditPrefecture>(true);
			OpenPanel(prefecture);
			Frames(1);
			Assert.True(Row(prefecture, "東京都").isOn);
			Row(prefecture, "大阪府").isOn = true;
			ClosePanel(prefecture);
			Assert.Equal("大阪府", profile.editPrefecture.text);

			// Personality: one more chosen; none chosen keeps the last.
			profile.EditPersonality();
			var personality = profile.GetComponentInChildren<cEditPersonality>(true);
			OpenPanel(personality);
			Frames(1);
			Row(personality, "クール").isOn = true;
			ClosePanel(personality);
			// A newly chosen personality is appended after the kept one, joined by a comma and a
			// space.
			Assert.Equal("明るく活発, クール", profile.editPersonality.text);
			OpenPanel(personality);
			foreach (var toggle in personality.GetComponentsInChildren<Toggle>()) toggle.isOn = false;
			ClosePanel(personality);
			// Clearing every toggle leaves the text as it was, so an empty choice is not taken.
			Assert.Equal("明るく活発, クール", profile.editPersonality.text);

			// Free text is trimmed when the edit ends.
			profile.editName.EditValue();
			profile.editName.text = "  ゆうき ";
			profile.editName.OnEndEdit();
			Assert.Equal("ゆうき", profile.editName.text);
			profile.editHobby.text = "読書";

			// The Home tab: the profile is saved first, then the tab bar leaves for Home.
			var tabBar = profile.GetComponentInChildren<cSceneTabBar>();
			var tabFsm = tabBar.GetComponent<PlayMakerFSM>();
			Parts.Press(tabBar.transform.Find("Home").GetComponent<Button>());
			// Nothing is sent at the press itself. TRANSITION only comes later, once the save has
			// happened.
			Assert.Empty(tabFsm.SentEvents);
			Assert.True(Until(() => tabFsm.SentEvents.Contains("TRANSITION"), 3000, true));
			var saved = cSystem.VIPGameMgr.playerProfile;
			// birthdayMask was never edited, so it keeps the seeded value.
			Assert.Equal(new[] { "ゆうき", "大阪府", "明るく活発, クール", "読書", "YMD" }, new[] { saved.name, saved.prefecture, saved.personality, saved.hobby, saved.birthdayMask });
			Assert.Equal(new DateTime(2000, 12, 5), saved.birthday);

			// The server holds it too.
			var server = SceneData.Call(SceneData.GameData("profile")).GetAPI<ResGetGameData>().profile;
			Assert.Equal(new[] { "ゆうき", "大阪府", "読書" }, new[] { server.name, server.prefecture, server.hobby });

			// Nothing changed: the tab switches at once.
			bool switched = false;
			// With no edits since the save, the callback runs before OnWillTabChange returns.
			profile.OnWillTabChange(() => switched = true);
			Assert.True(switched);
		}
	}

	[Fact]
	public void TheClosenessGraphHasAPointPerDayForEachContactableCharacter()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// Asakura and Mochizuki can be contacted; Mochizuki's last four days.
			cSystem.VIPGameMgr.SetScriptVariable("@contactStep", new NovelEngine.VarEntry((int)cVIPPrologue.eContactStep.CompleteMochizuki));
			// One character gets four values. The points below show the list drawn in reverse: the
			// first value, 50, is the rightmost point and the last value, 0, is the leftmost.
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "closeness" }, closeness = { new Closeness { charMemberId = 10003, closeness = new List<int> { 50, 30, 10, 0 } } } });
			var profile = Load<cSceneProfile>("Profile", 2);
			profile.ShowCloseness();
			Assert.Equal("TO_SHOW_CLOSENESS", profile.GetComponent<PlayMakerFSM>().SentEvents.Last());
			var panel = profile.GetComponentInChildren<cShowCloseness>(true);
			OpenPanel(panel);
			Assert.Equal("親密度", Title(profile));
			var tabs = panel.GetComponentsInChildren<cShowClosenessTabItem>();
			// Character ids 2 and 3 get tabs. Only the second tab has data.
			Assert.Equal(new[] { 2, 3 }, tabs.Select(t => t.charId));

			var graph = panel.GetComponentInChildren<cGraphView>();
			Parts.Press(tabs[1].GetButton());
			Frames(1);
			var points = graph.GetComponentsInChildren<Image>().Where(i => i.name == "point(Clone)").ToList();
			// The points are 90 apart, starting from x = −200.
			Assert.Equal(new[] { -200f, -110f, -20f, 70f }, points.Select(p => ((RectTransform)p.transform).anchoredPosition.x));
			// Traced: y = −382 + 733 × value / 60, with 60 as the top reference. 50 gives about
			// 228.8, and 0 gives the baseline of −382.
			Assert.Equal(-382f + 733f * 50 / 60, ((RectTransform)points[3].transform).anchoredPosition.y, 3);
			Assert.Equal(-382f, ((RectTransform)points[0].transform).anchoredPosition.y, 3);
			// Four points are joined by three lines.
			Assert.Equal(3, graph.GetComponentsInChildren<cGraphLine>().Length);
			Assert.Equal("60", ((cLiteNumber)SceneData.Get(graph, "referenceValue1")).GetComponent<Text>().text);
			Assert.Equal("30", ((cLiteNumber)SceneData.Get(graph, "referenceValue2")).GetComponent<Text>().text);
			// The rightmost date label is today's, in month/day form.
			Assert.Equal(DateTime.Now.ToString("MM/dd"), graph.GetComponentsInChildren<cText>().Last(t => t.name == "date(Clone)").Data.text);

			// None for Asakura yet: the graph is cleared.
			Parts.Press(tabs[0].GetButton());
			Frames(1);
			// Switching to a character with no values removes every point.
			Assert.DoesNotContain(graph.GetComponentsInChildren<Image>(), i => i.name == "point(Clone)");
		}
	}

	[Fact]
	public void TheClosenessPanelOpensEmptyWhileNoCharacterCanBeContacted()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var profile = Load<cSceneProfile>("Profile", 2);
			var panel = profile.GetComponentInChildren<cShowCloseness>(true);
			var errors = new List<string>();
			// Records only the exceptions logged while the panel opens.
			Application.LogCallback record = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
			Application.logMessageReceived += record;
			OpenPanel(panel);
			Application.logMessageReceived -= record;
			Assert.Empty(errors);
			Assert.Empty(panel.GetComponentsInChildren<cShowClosenessTabItem>());
		}
	}

	[Fact]
	public void TheItemsHeldAreListedWithTheirDetail()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// Three stocks are seeded. The one with count 0 gets no pane, and the panes are shown
			// in the order item 1 (count 3), then item 4 (count 1).
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "itemList" }, itemList = { new ItemStock { itemId = 4, count = 1 }, new ItemStock { itemId = 1, count = 3 }, new ItemStock { itemId = 2, count = 0 } } });
			var profile = Load<cSceneProfile>("Profile", 2);
			profile.ShowItems();
			Assert.Equal("TO_SHOW_ITEMS", profile.GetComponent<PlayMakerFSM>().SentEvents.Last());
			var panel = profile.GetComponentInChildren<cShowItems>(true);
			OpenPanel(panel);
			Assert.False(panel.noItem.gameObject.activeSelf);
			var panes = panel.entryPane.content.GetComponentsInChildren<cShowItemsPane>();
			Assert.Equal(new[] { "3", "1" }, panes.Select(p => p.countComp.GetComponent<Text>().text));

			// panes[1] is item 4, which has count 1.
			Parts.Press(panes[1].buttonComp);
			var popup = panel.popup.GetComponent<cPopupCustom>().popup;
			Assert.True(popup.IsOpen);
			Assert.Equal("特別な手紙。", panel.popup.descriptionComp.Data.text);
			Assert.Equal("1", panel.popup.countComp.GetComponent<Text>().text);
		}
	}
}
