using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VIPNetworkAPI;
using Xunit;

// Job 19: the Profile scene, its edit panels, the closeness graph and the item list.
public class ProfileTests : GameHost
{
	// The Profile scene as the game opens it: the eight fields, the edit panels (hidden until the
	// graph opens them; their onEditEnd wired to the scene), the closeness and item panels.
	static cSceneProfile OpenProfile()
	{
		var opened = Load<cSceneProfile>("Profile", profile =>
		{
			SceneData.GeneralPurposePopup(profile);
			profile.titleBar = Parts.TitleBar(profile);
			profile.editName = TextItem(profile, "name");
			profile.editBirthday = Item(profile, "birthday");
			profile.editPrefecture = Item(profile, "prefecture");
			profile.editPersonality = Item(profile, "personality");
			profile.editFavoriteFood = TextItem(profile, "food");
			profile.editHobby = TextItem(profile, "hobby");
			profile.editFavoriteColor = TextItem(profile, "color");
			profile.editTypeOfPreference = TextItem(profile, "preference");

			var birthday = Panel<cBirthday>(profile, "editBirthday");
			foreach (string field in new[] { "yearDropdown", "monthDropdown", "dayDropdown" })
			{
				var dropdown = SceneData.Child<Dropdown>(birthday, field);
				dropdown.captionText = SceneData.Child<Text>(dropdown, "caption");
				SceneData.Set(birthday, field, dropdown);
			}
			var editBirthday = birthday.gameObject.AddComponent<cEditBirthday>();
			SceneData.Set(editBirthday, "titleBar", profile.titleBar);
			editBirthday.onEditEnd.AddListener(profile.OnBirthdayEditEnd);
			List<cEditPrefecture>(profile, "editPrefecture").onEditEnd.AddListener(profile.OnPrefectureEditEnd);
			List<cEditPersonality>(profile, "editPersonality").onEditEnd.AddListener(profile.OnPersonalityEditEnd);

			var closeness = Panel<cShowCloseness>(profile, "showCloseness");
			var tabs = SceneData.Child<cTabBar>(closeness, "tabs");
			var tab = SceneData.Child<Button>(tabs, "tab").gameObject.AddComponent<cShowClosenessTabItem>();
			SceneData.Set(tab, "activeImage", SceneData.Child<Image>(tab, "active"));
			SceneData.Set(tab, "charIcon", SceneData.Child<Image>(tab, "icon"));
			SceneData.Set(closeness, "tabBar", tabs);
			SceneData.Set(closeness, "graphView", Graph(closeness));

			var items = Panel<cShowItems>(profile, "showItems");
			items.entryPane = Parts.Scroll(items, "entries");
			var pane = SceneData.Child<cShowItemsPane>(items.entryPane.content, "pane");
			pane.buttonComp = pane.gameObject.AddComponent<Button>();
			pane.iconComp = SceneData.Child<Image>(pane, "icon");
			pane.countComp = SceneData.Child<cLiteNumber>(pane, "count");
			items.noItem = SceneData.Child<cText>(items, "noItem");
			items.popup = SceneData.CustomPopup<cShowItemsPopup>(profile, "itemPopup");
			items.popup.iconComp = SceneData.Child<Image>(items.popup, "icon");
			items.popup.descriptionComp = SceneData.Child<cText>(items.popup, "description");
			items.popup.countComp = SceneData.Child<cLiteNumber>(items.popup, "count");
			items.popup.gameObject.SetActive(false);

			// The tab bar at the bottom: one tab per scene, named like it.
			var tabBar = SceneData.Child<PlayMakerFSM>(profile, "tabBar");
			foreach (string scene in new[] { "Home", "Profile" })
			{
				var sceneTab = SceneData.Child<Button>(tabBar, scene);
				SceneData.Child<RectTransform>(sceneTab, "Active");
				SceneData.Child<RectTransform>(sceneTab, "Inactive");
				sceneTab.gameObject.AddComponent<cTabItem>();
			}
			tabBar.gameObject.AddComponent<cSceneTabBar>();
		});
		Frames(2);
		return opened;
	}

	static cProfileTextItem TextItem(Component parent, string name)
	{
		var item = SceneData.Child<cProfileTextItem>(parent, name);
		SceneData.Child<InputField>(item, "input").gameObject.AddComponent<Image>();
		return item;
	}

	static cProfileItem Item(Component parent, string name)
	{
		var item = SceneData.Child<cProfileItem>(parent, name);
		SceneData.Set(item, "textComp", SceneData.Child<Text>(item, "text"));
		return item;
	}

	// A sub-panel: it slides (RectTransform, CanvasGroup), shows its title in the scene's title bar.
	static T Panel<T>(cSceneProfile profile, string name) where T : Component
	{
		var panel = SceneData.Child<RectTransform>(profile, name);
		panel.gameObject.AddComponent<CanvasGroup>();
		panel.gameObject.SetActive(false);
		var component = panel.gameObject.AddComponent<T>();
		if (component is cSubPanelBase) SceneData.Set(component, "titleBar", profile.titleBar);
		return component;
	}

	// A list panel: a list box of toggles (one template row).
	static T List<T>(cSceneProfile profile, string name) where T : cEditProfileList
	{
		var panel = Panel<T>(profile, name);
		var listbox = SceneData.Child<cListbox>(panel, "list");
		listbox.GetComponent<ScrollRect>().content = SceneData.Child<RectTransform>(listbox, "content");
		SceneData.Child<Text>(SceneData.Child<Toggle>(listbox.GetComponent<ScrollRect>().content, "row"), "label");
		return panel;
	}

	// The graph and its prefabs (each marked with cMark, as the graph finds what it placed).
	static cGraphView Graph(Component parent)
	{
		var graph = SceneData.Child<RectTransform>(parent, "graph").gameObject.AddComponent<cGraphView>();
		((RectTransform)graph.transform).sizeDelta = new Vector2(500, 840);
		GameObject Prefab<TPart>(string name) where TPart : Component
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.AddComponent<TPart>();
			go.AddComponent<cMark>();
			return go;
		}
		SceneData.Set(graph, "datePrefab", Prefab<cText>("date"));
		SceneData.Set(graph, "pointPrefab", Prefab<Image>("point"));
		SceneData.Set(graph, "linePrefab", Prefab<cGraphLine>("line"));
		SceneData.Set(graph, "referenceValue1", SceneData.Child<cLiteNumber>(graph, "top"));
		SceneData.Set(graph, "referenceValue2", SceneData.Child<cLiteNumber>(graph, "middle"));
		return graph;
	}

	// A panel's open and close as the scene's graph runs them (its slide takes 0.3 s).
	static void OpenPanel(cSubPanelBase panel) { panel.OnOpen(); Frames(30); panel.OnOpened(); }
	static void ClosePanel(cSubPanelBase panel) { panel.OnClose(); Frames(30); }

	static Toggle Row(cEditProfileList panel, string label)
	{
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
			var profile = OpenProfile();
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
			Assert.Equal("明るく活発, クール", profile.editPersonality.text);
			OpenPanel(personality);
			foreach (var toggle in personality.GetComponentsInChildren<Toggle>()) toggle.isOn = false;
			ClosePanel(personality);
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
			Assert.Empty(tabFsm.SentEvents);
			Assert.True(Until(() => tabFsm.SentEvents.Contains("TRANSITION"), 3000, true));
			var saved = cSystem.VIPGameMgr.playerProfile;
			Assert.Equal(new[] { "ゆうき", "大阪府", "明るく活発, クール", "読書", "YMD" }, new[] { saved.name, saved.prefecture, saved.personality, saved.hobby, saved.birthdayMask });
			Assert.Equal(new DateTime(2000, 12, 5), saved.birthday);

			// The server holds it too.
			var server = SceneData.Call(SceneData.GameData("profile")).GetAPI<ResGetGameData>().profile;
			Assert.Equal(new[] { "ゆうき", "大阪府", "読書" }, new[] { server.name, server.prefecture, server.hobby });

			// Nothing changed: the tab switches at once.
			bool switched = false;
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
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "closeness" }, closeness = { new Closeness { charMemberId = 10003, closeness = new List<int> { 50, 30, 10, 0 } } } });
			var profile = OpenProfile();
			profile.ShowCloseness();
			Assert.Equal("TO_SHOW_CLOSENESS", profile.GetComponent<PlayMakerFSM>().SentEvents.Last());
			var panel = profile.GetComponentInChildren<cShowCloseness>(true);
			OpenPanel(panel);
			Assert.Equal("親密度", Title(profile));
			var tabs = panel.GetComponentsInChildren<cShowClosenessTabItem>();
			Assert.Equal(new[] { 2, 3 }, tabs.Select(t => t.charId));

			var graph = panel.GetComponentInChildren<cGraphView>();
			Parts.Press(tabs[1].GetButton());
			Frames(1);
			var points = graph.GetComponentsInChildren<Image>().Where(i => i.name == "point(Clone)").ToList();
			Assert.Equal(new[] { -200f, -110f, -20f, 70f }, points.Select(p => ((RectTransform)p.transform).anchoredPosition.x));
			Assert.Equal(-382f + 733f * 50 / 60, ((RectTransform)points[3].transform).anchoredPosition.y, 3);
			Assert.Equal(-382f, ((RectTransform)points[0].transform).anchoredPosition.y, 3);
			Assert.Equal(3, graph.GetComponentsInChildren<cGraphLine>().Length);
			Assert.Equal("60", ((cLiteNumber)SceneData.Get(graph, "referenceValue1")).GetComponent<Text>().text);
			Assert.Equal("30", ((cLiteNumber)SceneData.Get(graph, "referenceValue2")).GetComponent<Text>().text);
			Assert.Equal(DateTime.Now.ToString("MM/dd"), graph.GetComponentsInChildren<cText>().Last(t => t.name == "date(Clone)").Data.text);

			// None for Asakura yet: the graph is cleared.
			Parts.Press(tabs[0].GetButton());
			Frames(1);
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
			var profile = OpenProfile();
			var panel = profile.GetComponentInChildren<cShowCloseness>(true);
			var errors = new List<string>();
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
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "itemList" }, itemList = { new ItemStock { itemId = 4, count = 1 }, new ItemStock { itemId = 1, count = 3 }, new ItemStock { itemId = 2, count = 0 } } });
			var profile = OpenProfile();
			profile.ShowItems();
			Assert.Equal("TO_SHOW_ITEMS", profile.GetComponent<PlayMakerFSM>().SentEvents.Last());
			var panel = profile.GetComponentInChildren<cShowItems>(true);
			OpenPanel(panel);
			Assert.False(panel.noItem.gameObject.activeSelf);
			var panes = panel.entryPane.content.GetComponentsInChildren<cShowItemsPane>();
			Assert.Equal(new[] { "3", "1" }, panes.Select(p => p.countComp.GetComponent<Text>().text));

			Parts.Press(panes[1].buttonComp);
			var popup = panel.popup.GetComponent<cPopupCustom>().popup;
			Assert.True(popup.IsOpen);
			Assert.Equal("特別な手紙。", panel.popup.descriptionComp.Data.text);
			Assert.Equal("1", panel.popup.countComp.GetComponent<Text>().text);
		}
	}
}
