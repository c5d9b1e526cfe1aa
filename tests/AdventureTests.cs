using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VIPNetworkAPI;
using NovelEngine;
using Xunit;

// The novel engine on the ADV controller (scripts from the server stand-in's
// bundles), the Adventure scene, and the talk screen's stage actions.
public class AdventureTests : GameHost
{
	/// The ADV object as the scene data holds it: loader, controller and engine, with the parts the
	/// controller's fields name (text windows, choice panel, sprites, fade, wipe, backlog).
	static cADVController BuildAdv(GameObject parent, System.Type loader = null)
	{
		var adv = new GameObject("ADV");
		adv.transform.SetParent(parent.transform, false);
		adv.AddComponent(loader ?? typeof(cADVGameResourceLoader));
		var c = adv.AddComponent<cADVController>();
		adv.AddComponent<cADVNovelEngine>();
		c.shakeRoot = SceneData.Child<RectTransform>(c, "Shake");
		c.fade = SceneData.Child<Image>(c, "Fade").gameObject.AddComponent<cFade>();
		c.upDownWipe = SceneData.Child<cUpDownWipe>(c, "Wipe");
		c.upDownWipe.top = SceneData.Child<RectTransform>(c.upDownWipe, "Top");
		c.upDownWipe.bottom = SceneData.Child<RectTransform>(c.upDownWipe, "Bottom");
		c.textWindows = new[] { Window(c, "AdventureWindow"), Window(c, "NovelWindow") };
		c.novelSelect = SceneData.Child<cNovelSelect>(c, "Select");
		var item = SceneData.Child<Button>(c.novelSelect, "Item").gameObject;
		item.AddComponent<CanvasGroup>();
		item.AddComponent<Text>();
		c.novelSelect.gameObject.SetActive(false);
		c.spriteController = SceneData.Child<cNovelSpriteController>(c, "Sprites");
		// Prefabs: kept under an inactive holder, as assets are outside the scene.
		var prefabs = SceneData.Child<RectTransform>(c, "Prefabs");
		prefabs.gameObject.SetActive(false);
		c.spriteController.backgroundPrefab = SceneData.Child<Image>(prefabs, "Background").gameObject;
		c.spriteController.backgroundPrefab.AddComponent<cNovelSprite>();
		c.spriteController.objectPrefab = SceneData.Child<Image>(prefabs, "Object").gameObject;
		c.spriteController.objectPrefab.AddComponent<cNovelSprite>();
		c.backLog = SceneData.Child<cNovelBackLog>(c, "BackLog");
		c.backLog.view = Parts.Scroll(c.backLog, "View");
		c.backLog.textTemplate = SceneData.Child<HyphenationJpn>(prefabs, "Line");
		return c;
	}

	static cNovelTextWindow Window(Component parent, string name)
	{
		var w = SceneData.Child<cNovelTextWindow>(parent, name);
		w.namePane = SceneData.Child<RectTransform>(w, "Name").gameObject;
		SceneData.Child<Text>(w.namePane.transform, "Label");
		w.novelText = SceneData.Child<cNovelText>(w, "Text");
		w.touchSuggestion = SceneData.Child<RectTransform>(w, "Touch").gameObject;
		return w;
	}

	static string Shown(cADVController c) { return c.GetActivateMessageWindow().novelText.GetComponent<Text>().text; }
	static bool WaitsForTouch(cADVController c) { return c.GetActivateMessageWindow() != null && c.GetActivateMessageWindow().touchSuggestion.activeSelf; }

	static bool Playing(string clip) { return Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip); }

	/// Touches, and the given choice at every choice, until the script ends.
	static void PlayToEnd(cADVController c, PlayMakerFSM fsm, int choice)
	{
		Assert.True(Until(() =>
		{
			if (WaitsForTouch(c)) c.OnClick();
			else if (c.novelSelect.gameObject.activeSelf) Choose(c, choice);
			return fsm.SentEvents.Contains("TO_FINISH");
		}, 3000, true));
	}

	/// A click on a choice, then the close the choice panel's graph runs (OnClosed).
	static void Choose(cADVController c, int index)
	{
		Parts.Press(c.novelSelect.transform.GetChild(index).GetComponent<Button>());
		c.novelSelect.OnClosed();
	}

	[Fact]
	public void APrologueAdventurePlaysItsScriptAndReportsTheEndToTheServer()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			cSystem.VIPGameMgr.playerProfile.name = "タロウ";
			// The first voice-mail: prologue:prologue_asakura.vipscript.bytes from the "prologue" bundle.
			Assert.True(cVIPPrologue.OnStartHome(null));
			Assert.True(Until(() => Object.FindObjectOfType<cSceneAdventure>() != null, 10));
			var scene = Object.FindObjectOfType<cSceneAdventure>();
			var fsm = scene.GetComponent<PlayMakerFSM>();
			var c = scene.GetComponentInChildren<cADVController>();

			Assert.True(Until(() => WaitsForTouch(c), 3000, true));
			// In the window the setting names (the adventure one), with the profile's name.
			Assert.Same(c.textWindows[0], c.GetActivateMessageWindow());
			Assert.Equal("もしもし、タロウさん？　浅倉彩花です。", Shown(c));
			Assert.Equal("浅倉彩花", SceneData.Text(c.GetActivateMessageWindow().namePane.transform, "Label"));
			var chara = c.spriteController.GetCharacter(ADV.StandPosition.Center);
			Assert.Equal("adv:character/asakura", chara.sourceName);
			Assert.Equal("adv:background/bg_cafe", c.spriteController.GetBackground().sourceName);
			Assert.True(Playing("bgm_prologue"));
			c.OnClick();

			Assert.True(Until(() => c.novelSelect.GetComponent<PlayMakerFSM>().SentEvents.Contains("OPEN"), 60));
			Assert.Equal(new[] { "返事をする", "また今度" }, Enumerable.Range(0, 2).Select(i => c.novelSelect.transform.GetChild(i).GetComponent<Text>().text));
			Choose(c, 1);
			// The second choice does not jump: the other branch's text and face.
			Assert.True(Until(() => WaitsForTouch(c), 600));
			Assert.EndsWith("……また、かけるね。", Shown(c));
			Assert.Equal(2, chara.faceNumber);
			Assert.Equal(1, cSystem.VIPGameMgr.GetScriptVariable("@prologue_asakura_answer").IntValue);
			// The backlog (hidden until opened) holds the speaker, the pages as shown and the choice.
			var log = string.Concat(c.backLog.view.content.GetComponentsInChildren<Text>(true).Select(t => t.text));
			Assert.Contains("浅倉彩花\nもしもし、タロウさん？", log);
			Assert.Contains(">> また今度", log);
			c.OnClick();

			Assert.True(Until(() => fsm.SentEvents.Contains("TO_FINISH"), 60));
			scene.OnFinish();
			Assert.False(Playing("bgm_prologue"));
			Assert.True(Until(() => fsm.SentEvents.Count(e => e == "TRANSITION") == 2, 3000, true));
			Assert.Empty(cSystem.PrefMgr.SaveData.GetUncompleteAPIs());
			scene.OnChangeToNextScene();
			Assert.True(Until(() => cSystem.SceneCtrl.Scene is cSceneHome, 10));

			// The server holds the script's variables and the step the prologue moved to.
			var variables = SceneData.Call(SceneData.GameData("variables")).GetAPI<ResGetGameData>().variables;
			Assert.Equal(1, variables.Single(v => v.name == "@prologue_asakura_answer").intValue);
			Assert.Equal(10, variables.Single(v => v.name == "@contactStep").intValue);
		}

		// A page that overflows the window is typed out too, not shown at once.
		var text = new GameObject("novel").AddComponent<cNovelText>();
		Frames(1);
		bool added;
		Assert.Equal("e", text.AddText("aaaa\nbbbb\ncccc\ndddd\ne", out added));
		Frames(1);
		Assert.False(text.EndOfText());
	}

	static void Run(cTalkEventController talk, string command, params object[] pairs)
	{
		var dict = new Dictionary<string, object> { ["command"] = command };
		for (int i = 0; i < pairs.Length; i += 2) dict[(string)pairs[i]] = pairs[i + 1];
		new SocketActionCommand(dict).Run(talk);
	}

	[Fact]
	public void StageStateAndActionsSetTheTalkScreensStageAndAScenarioReturnsToTalk()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var c = BuildAdv(new GameObject("Stage"));
			var talk = c.gameObject.AddComponent<cTalkEventController>();
			Frames(2);
			var state = new ResGetEventTalkState { background = "adv:background/bg_park", character = "adv:character/asakura", face = 1, bgm = "adv:sound/bgm_sample" };
			state.effects.Add("splashHeart");
			state.objects.Add(new EventTalkObject { filename = "adv:object/letter", x = 310, y = 590, rotation = 30, scale = 1, priority = 10 });
			talk.SetState(state);
			Assert.True(Until(() => c.spriteController.GetCharacter(ADV.StandPosition.Center) != null && c.spriteController.GetAllObjects().Count == 1, 3000, true));
			var chara = c.spriteController.GetCharacter(ADV.StandPosition.Center);
			var background = c.spriteController.GetBackground();
			var letter = c.spriteController.GetAllObjects()[0];
			Assert.Equal(1, chara.faceNumber);
			Assert.Equal(30f, letter.transform.localEulerAngles.z, 3);
			Assert.True(Playing("bgm_sample"));

			// The same state again (a poll): the effect joins the character; nothing is shown anew.
			talk.SetState(state);
			Frames(30);
			Assert.Equal(ADV.Effect.SplashHeart, Assert.Single(chara.GetEffects()));
			Assert.Same(chara, c.spriteController.GetCharacter(ADV.StandPosition.Center));
			Assert.Same(background, c.spriteController.GetBackground());
			Assert.Equal(new[] { letter }, c.spriteController.GetAllObjects());

			Run(talk, "setFace", "faceNumber", 2);
			Run(talk, "scaleObjectTo", "filename", "adv:object/letter", "scale", 2.0, "time", 0.1);
			Run(talk, "removeEffect", "type", "splashHeart");
			Run(talk, "playSe", "filename", "adv:sound/se_chime");
			Assert.True(Until(() => Playing("se_chime"), 3000, true));
			Frames(30);
			Assert.Equal(2, chara.faceNumber);
			Assert.Equal(new Vector3(2, 2, 1), letter.transform.localScale);
			Assert.Equal(30f, letter.transform.localEulerAngles.z, 3);
			Assert.Empty(chara.GetEffects());

			// A reset stage plays the same state's music again.
			talk.ResetScene();
			Assert.True(Until(() => !Playing("bgm_sample"), 60));
			talk.SetState(state);
			Assert.True(Until(() => Playing("bgm_sample"), 3000, true));

			// startScenario plays an adventure that goes back to Talk (here the debug menu's sample:
			// fades, effects, objects, shake, wipes, waits).
			cSystem.VIPSystemMgr.talkCharId = 2;
			Run(talk, "startScenario", "filename", "adv:adv_sample2");
			Assert.True(Until(() => Object.FindObjectOfType<cSceneAdventure>() != null, 10));
			var scene = Object.FindObjectOfType<cSceneAdventure>();
			var fsm = scene.GetComponent<PlayMakerFSM>();
			PlayToEnd(scene.GetComponentInChildren<cADVController>(), fsm, 1);
			Assert.Equal(1, cSystem.VIPGameMgr.GetScriptVariable("@sample_answer").IntValue);
			scene.OnFinish();
			Assert.True(Until(() => fsm.SentEvents.Count(e => e == "TRANSITION") == 2, 3000, true));
			scene.OnChangeToNextScene();
			Assert.True(Until(() => cSystem.SceneCtrl.Scene is cSceneTalk, 10));
		}
	}

	/// A script file as the engine reads it: code words and constant strings, no variables or labels.
	static byte[] Script(uint signature, uint[] code, params string[] strings)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms);
		w.Write(signature);
		w.Write((uint)code.Length * 4);
		foreach (uint word in code) w.Write(word);
		w.Write((uint)strings.Length);
		foreach (string s in strings) { byte[] b = System.Text.Encoding.Unicode.GetBytes(s); w.Write((uint)b.Length); w.Write(b); }
		w.Write(0u);
		w.Write(0u);
		return ms.ToArray();
	}

	[Fact]
	public void TheStandalonePlayerPlaysAScriptFileAndBadOrMissingScriptsFail()
	{
		Open<cSceneCaution>("Caution");
		var platform = Application.platform;
		Application.platform = RuntimePlatform.WindowsPlayer;
		try
		{
			// The script folder ../script/ beside the data folder: SE, text, touch, the same SE again.
			string dir = cStandalonePlayerSupport.GetScriptDataDirectory();
			Directory.CreateDirectory(Path.Combine(dir, "sound"));
			var se = new uint[] { 0x81802063, 0x80000000 };
			File.WriteAllBytes(Path.Combine(dir, "play.vipscript.bytes"), Script(0x3030534E, se.Concat(new uint[] { 0x81802101, 0x80000001, 0x80802003 }).Concat(se).ToArray(), "sound/se_x.wav", "hi"));
			File.WriteAllBytes(Path.Combine(dir, "bad.vipscript.bytes"), Script(0x3130534E, new uint[0]));
			// A silent WAV of 0.2 s: the game's click sound beside the tests.
			File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Resources", "Audio", "SE", "se_click.wav"), Path.Combine(dir, "sound", "se_x.wav"));

			var c = BuildAdv(new GameObject("Player"), typeof(cADVPlayerResourceLoader));
			c.GetComponent<cADVPlayerResourceLoader>().sePrefab = new GameObject("se").AddComponent<AudioSource>().gameObject;
			var engine = c.GetComponent<cADVNovelEngine>();
			bool failed = false;
			// Played at once, as a scene's start would, before the loader's own Start.
			engine.PlayNovel("play.vipscript.bytes", () => failed = true);
			Assert.False(failed);
			Assert.True(Until(() => WaitsForTouch(c), 600, true));
			Assert.Equal("hi", Shown(c));
			System.Func<bool> sePlaying = () => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.name.Contains("se_x"));
			Assert.True(sePlaying());
			Assert.True(Until(() => !sePlaying(), 60));
			// The second SE plays the source registered by the first, under the loader's key.
			c.OnClick();
			Assert.True(Until(sePlaying, 60));
			Assert.True(cSystem.AudioMgr.IsRegister("se_x.wav"));
			Assert.True(Until(() => engine.EndOfNovel(), 600, true));

			engine.PlayNovel("missing.vipscript.bytes", () => failed = true);
			Assert.True(failed);
			Assert.Throws<NovelEngineException>(() => engine.PlayNovel("bad.vipscript.bytes", () => { }));
		}
		finally { Application.platform = platform; }

		// In the game, a script that is not there ends at the load error dialog.
		cSystem.VIPSystemMgr.StartAdventure("missing");
		Assert.True(Until(() => SceneData.OpenPopups().Count > 0, 30));
		Assert.Equal(Localize.S("popup_adv_load_error_body"), SceneData.Text(SceneData.OpenPopups().Single(), "m_Message"));
	}
}
