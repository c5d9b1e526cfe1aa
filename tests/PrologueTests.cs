/*
 * Checks the Prologue scene's routing and profile form, the Debug scene's commands, and the debug
 * overlay's toggles, each starting from the Caution scene. All but the overlay test run against a
 * ServerHost after login. cScenePrologue.GotoThisScene chooses the next scene from the saved
 * FirstStep and the player profile, so it is called three times as that state advances. Each Debug
 * command is confirmed through the right button of a popup before its effect is checked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Prologue scene and the Debug scene.
public class PrologueTests : GameHost
{
	[Fact]
	public void TheFirstStepChoosesTheAdventureThePrologueOrHome()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			cScenePrologue.GotoThisScene();
			Frames(2);
			Assert.Equal("prologue:prologue.vipscript.bytes", cSystem.VIPSystemMgr.adventureSetting.scriptPath);
			// The first call runs the prologue script in the adventure scene, with Prologue as the
			// scene that follows it.
			Assert.Equal("Prologue", cSystem.VIPSystemMgr.adventureSetting.nextScene);
			Assert.IsType<cSceneAdventure>(cSystem.SceneCtrl.Scene);
			// Running endAction by hand records that the prologue was played.
			cSystem.VIPSystemMgr.adventureSetting.endAction();
			Assert.Equal(cVIPPrologue.eFirstStep.PlayedPrologue, cSystem.PrefMgr.SaveData.FirstStep);

			cScenePrologue.GotoThisScene();
			Frames(2);
			// The prologue has been played but no name is set, so the Prologue scene itself opens.
			Assert.IsType<cScenePrologue>(cSystem.SceneCtrl.Scene);

			cSystem.VIPGameMgr.playerProfile.name = "Hana";
			cScenePrologue.GotoThisScene();
			Frames(1);
			// Once a name is set, Home opens and FirstStep becomes Finished.
			Assert.IsType<cSceneHome>(cSystem.SceneCtrl.Scene);
			Assert.Equal(cVIPPrologue.eFirstStep.Finished, cSystem.PrefMgr.SaveData.FirstStep);
		}
	}

	[Fact]
	public void TheProfileIsSentAfterConfirmingAndSavedOnlyOnTheServersYes()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var scene = Load<cScenePrologue>("Prologue", 2);
			var pane = scene.profilePane;
			Assert.False(pane.gameObject.activeSelf);
			// The graph reaches MainLoop after the entry transition; then the form is shown.
			scene.GetComponent<PlayMakerFSM>().SetState("MainLoop");
			Assert.True(Until(() => pane.gameObject.activeSelf));
			Frames(1);

			// An empty name and no personality are marked and nothing is asked.
			scene.OnSubmit();
			Assert.Empty(SceneData.OpenPopups());
			// The empty name field is marked by an Image colour of (1, 0.5, 0.5, 1).
			Assert.Equal(new Color(1f, 0.5f, 0.5f, 1f), pane.nameInput.GetComponent<Image>().color);

			// A name the server refuses (another one is set) leaves the form for another try.
			SceneData.Call(new VIPNetworkAPI.UpdateProfile { name = "Mika" });
			pane.nameInput.text = "Hana";
			// Personality index 2 is checked later against VIP.PersonalityList[2] on the server.
			pane.personalityList.GetComponentsInChildren<Toggle>()[2].isOn = true;
			scene.OnSubmit();
			SceneData.Click(SceneData.Opened(SceneData.OpenPopups().Single()), "m_RightButton");
			Frames(60);
			Assert.True(pane.gameObject.activeSelf);
			// After the refusal, FirstStep stays at RegisteredMember and the form stays shown.
			Assert.Equal(cVIPPrologue.eFirstStep.RegisteredMember, cSystem.PrefMgr.SaveData.FirstStep);

			pane.nameInput.text = "Mika";
			scene.OnSubmit();
			var confirm = SceneData.Opened(SceneData.OpenPopups().Single());
			// The confirmation message includes the name being sent.
			Assert.Contains("Mika", SceneData.Text(confirm, "m_Message"));
			SceneData.Click(confirm, "m_RightButton");
			Assert.True(Until(() => scene.GetComponent<PlayMakerFSM>().SentEvents.Contains("TO_NEXT"), 3000, true));
			Assert.Equal(cVIPPrologue.eFirstStep.Finished, cSystem.PrefMgr.SaveData.FirstStep);
			// The game keeps it too (the first voice-mail calls the player by this name).
			Assert.Equal("Mika", cSystem.VIPGameMgr.playerProfile.name);

			// The server holds what was sent.
			var profile = SceneData.Call(SceneData.GameData("profile")).GetAPI<VIPNetworkAPI.ResGetGameData>().profile;
			Assert.Equal("Mika", profile.name);
			Assert.Equal(VIP.PersonalityList[2], profile.personality);
		}
	}

	[Fact]
	public void DebugSetsFreeLovSkipsThePrologueAndResetsAll()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var debug = Load<cSceneDebug>("Debug");
			var view = (cDebugDataView)SceneData.Get(debug, "dataView");
			Frames(2);
			Assert.Equal(cSystem.PrefMgr.AccountData.MemberId.ToString(), ((Text)SceneData.Get(debug, "memberIdText")).text);

			debug.OnSetFreeLovTo10k();
			SceneData.Click(SceneData.OpenPopups().Single(), "m_RightButton");
			// Waits until the free lov count reaches 10000.
			Assert.True(Until(() => cSystem.VIPGameMgr.lovCount.freeCount == 10000, 3000, true));

			debug.OnSkipPrologue();
			SceneData.Click(SceneData.OpenPopups().Single(), "m_RightButton");
			Assert.True(Until(() => !cSystem.VIPGameMgr.IsScriptVariableModified(), 3000, true));
			debug.OnShowData();
			// After the skip, the data view lists @contactStep.
			Assert.Contains("@contactStep: ", ((Text)SceneData.Get(view, "textComp")).text);

			debug.OnAllReset();
			SceneData.Click(SceneData.OpenPopups().Single(), "m_RightButton");
			Frames(2);
			// All reset returns the game to Title with no account left.
			Assert.IsType<cSceneTitle>(cSystem.SceneCtrl.Scene);
			Assert.False(cSystem.PrefMgr.AccountData.HasAccount());
		}
	}

	[Fact]
	public void TheDebugOverlaysTogglesHideAndShowItsPartsAndItsSaveKeepsThem()
	{
		// No ServerHost is used here, only the local preferences.
		Open<cSceneCaution>("Caution");
		// The overlay's parts, as its prefab holds them.
		var debug = cSystem.DebugMgr;
		var window = SceneData.Get(debug, "m_WindowSetting");
		var allocator = SceneData.Child<RectTransform>(debug, "allocator").gameObject;
		var log = SceneData.Child<RectTransform>(debug, "log");
		var info = SceneData.Child<RectTransform>(debug, "info").gameObject;
		var id = SceneData.Child<Text>(debug, "id");
		// The window settings are given the overlay's children by hand before the toggles run.
		SceneData.Set(window, "m_Allocator", allocator);
		SceneData.Set(window, "m_DebugLog", log);
		SceneData.Set(window, "m_ManagerInfo", info);
		SceneData.Set(window, "m_UserInfo", SceneData.Child<RectTransform>(debug, "user").gameObject);
		SceneData.Set(window, "m_UserUserID", id);

		debug.OnWindowShowAllocator_OnChanged(false);
		debug.OnWindowShowDebugLog_OnChanged(false);
		debug.OnWindowShowManagerInfo_OnChanged(false);
		Assert.False(allocator.activeSelf || log.gameObject.activeSelf || info.activeSelf);
		debug.OnWindowShowAllocator_OnChanged(true);
		Assert.True(allocator.activeSelf);
		Frames(1);
		// One frame later, the user id text shows the member id.
		Assert.Equal(cSystem.PrefMgr.AccountData.MemberId.ToString(), id.text);

		// The save button writes the choices to the preference file.
		debug.OnSaveSaveData_Clicked();
		// The flag is changed in memory after saving. LoadSystem then reads the file back and
		// restores true, which shows the save wrote it.
		cSystem.PrefMgr.SaveData.IsShowAllocator = false;
		cSystem.PrefMgr.LoadSystem();
		Assert.True(cSystem.PrefMgr.SaveData.IsShowAllocator);
	}
}
