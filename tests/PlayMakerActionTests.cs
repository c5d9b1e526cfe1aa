/*
 * Runs the game's PlayMaker actions inside one PlayMakerFSM, made in the constructor after the
 * Caution scene opens. Each test checks an action's effect on GameObjects, FSM variables, audio,
 * UI and the events sent. Every action comes from Made, which calls Reset before the test fills
 * fields, and Target, Object and Event wrap plain values in PlayMaker types. Sent counts an event
 * name over the whole of the FSM's SentEvents, so counts add up across a test. Calling SetState on
 * the FSM leaves the running state, which is where exit behaviour such as resetOnExit and
 * removeOnExit is checked.
 */
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Library.Common;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// The game's PlayMaker actions, run in an FSM as a state of a graph runs them (the fields a
// graph would fill are filled here after Reset).
public class PlayMakerActionTests : GameHost
{
	/// <summary>
	/// The FSM that runs every action in these tests. Its SentEvents list is what Sent reads.
	/// </summary>
	readonly PlayMakerFSM fsm;

	public PlayMakerActionTests()
	{
		Open<cSceneCaution>("Caution");
		fsm = new GameObject("graph").AddComponent<PlayMakerFSM>();
	}

	/// <summary>
	/// Reset runs before the caller assigns anything, so the defaults Reset puts in cannot
	/// overwrite the values a test sets afterwards.
	/// </summary>
	static T Made<T>() where T : FsmStateAction, new() { var action = new T(); action.Reset(); return action; }
	/// <summary>
	/// SpecifyGameObject points the owner at the given object instead of the FSM's own GameObject.
	/// </summary>
	static FsmOwnerDefault Target(GameObject go) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = Object(go) }; }
	static FsmGameObject Object(GameObject go) { return new FsmGameObject { Value = go }; }
	/// <summary>
	/// Looks the event up by name, so actions and Sent refer to the same named event.
	/// </summary>
	static FsmEvent Event(string name) { return FsmEvent.GetFsmEvent(name); }
	/// <summary>
	/// The count covers every event sent since the FSM was made, not just those sent since the last
	/// action.
	/// </summary>
	int Sent(string name) { return fsm.SentEvents.Count(e => e == name); }

	[Fact]
	public void ActivateActionsSetObjectsActiveAndSendTheirEvent()
	{
		var panel = new GameObject("panel");
		var child = new GameObject("child");
		child.transform.SetParent(panel.transform);
		child.SetActive(false);
		// Both objects start inactive, so the child can only become active through recursive and
		// not through the parent alone.
		panel.SetActive(false);

		// The object held in an FSM variable, with its children, only while the state is active.
		fsm.FsmVariables.GetFsmGameObject("panel").Value = panel;
		var byVariable = Made<DORRELOR_ActivateGameObject>();
		// The owner is left empty and the object comes from the panel variable, which the test has
		// set on this same fsm.
		byVariable.gameObject = new FsmOwnerDefault();
		byVariable.fsmName = "";
		byVariable.variableName = "panel";
		byVariable.recursive = true;
		byVariable.resetOnExit = true;
		fsm.RunAction(byVariable);
		Assert.True(panel.activeSelf && child.activeSelf);
		// Leaving the state undoes both activations, because resetOnExit is true.
		fsm.SetState("next");
		Assert.False(panel.activeSelf || child.activeSelf);

		var andSend = Made<DORRELOR_ActivateGameObjectAndSendEvent>();
		andSend.gameObject = Target(panel);
		andSend.sendEvent = Event("SHOWN");
		andSend.nonDuplicateEvent = true;
		fsm.RunAction(andSend);
		// The action runs a second time with nonDuplicateEvent set, and SHOWN is still counted
		// only once.
		fsm.RunAction(andSend);
		Assert.True(panel.activeSelf);
		Assert.Equal(1, Sent("SHOWN"));

		// Waits for another FSM to be in one of the states.
		var watched = new GameObject("watched").AddComponent<PlayMakerFSM>();
		// The watched FSM starts in C, which is not in the judged list, so the action waits.
		watched.SetState("C");
		var byState = Made<DORRELOR_ActivateGameObjectByFsmState>();
		byState.gameObject = Object(panel);
		byState.activate = false;
		byState.eventTarget = new FsmEventTarget { fsmComponent = watched };
		byState.checkType = DORRELOR_ActivateGameObjectByFsmState.eCheckType.Any;
		byState.judgeState = new FsmString[] { "A", "B" };
		fsm.RunAction(byState);
		// With no match for two frames, the panel stays active as andSend left it, because
		// activate = false is applied only on a match.
		Frames(2);
		Assert.True(panel.activeSelf);
		watched.SetState("B");
		// B matches Any of A and B, so within one frame the panel takes activate (false) and the
		// action finishes.
		Frames(1);
		Assert.False(panel.activeSelf);
		Assert.True(byState.Finished);

		var many = Made<DORRELOR_ActivateGameObjects>();
		many.gameObject = new[] { Object(panel), Object(child) };
		// The flags run parallel to gameObject, with one flag per entry in the same order.
		many.recursive = new FsmBool[] { false, false };
		fsm.RunAction(many);
		// byState left both objects inactive. Each one is activated on its own, since recursive is
		// false for both.
		Assert.True(panel.activeSelf && child.activeSelf);
	}

	[Fact]
	public void BoolActionsTestSetAndSwitchFsmBoolsAndCallMethods()
	{
		// A second FSM holds the variables, so these actions reach another FSM's variables through
		// their owner or through the variable objects.
		var holder = new GameObject("holder").AddComponent<PlayMakerFSM>();
		FsmVariables vars = holder.FsmVariables;
		var set = Made<DORRELOR_SetBoolValue>();
		set.gameObject = Target(holder.gameObject);
		set.variableName = "ready";
		set.boolValue = true;
		fsm.RunAction(set);
		Assert.True(vars.GetFsmBool("ready").Value);

		var allTrue = Made<DORRELOR_BoolAllTrue>();
		allTrue.gameObject = Target(holder.gameObject);
		allTrue.variableName = new FsmString[] { "ready", "loaded" };
		allTrue.sendEvent = Event("ALL");
		allTrue.storeResult = new FsmBool();
		// everyFrame keeps the check running, so a later change to loaded is picked up without
		// running the action again.
		allTrue.everyFrame = true;
		fsm.RunAction(allTrue);
		// loaded is still unset, so the result is false and ALL is not sent.
		Assert.False(allTrue.storeResult.Value);
		var setMany = Made<DORRELOR_SetBoolValues>();
		// Sets loaded, which makes ready and loaded both true. It also sets b, which SwitchFsmBool
		// reads later.
		setMany.boolVariable = new[] { vars.GetFsmBool("loaded"), vars.GetFsmBool("b") };
		setMany.boolValue = true;
		fsm.RunAction(setMany);
		Frames(1);
		Assert.True(allTrue.storeResult.Value);
		// ALL is counted once, from the frame in which both variables became true.
		Assert.Equal(1, Sent("ALL"));
		// Leaving the state stops the every-frame check.
		fsm.SetState("next");

		var test = Made<DORRELOR_TestFsmBool>();
		test.gameObject = Target(holder.gameObject);
		test.variableName = "ready";
		test.isTrue = Event("READY");
		fsm.RunAction(test);
		Assert.Equal(1, Sent("READY"));
		// READY is sent for the true variable, and the action then puts the variable back to
		// false.
		Assert.False(vars.GetFsmBool("ready").Value);

		// The first true one sends its event; all are put back to false.
		var choose = Made<DORRELOR_SwitchFsmBool>();
		choose.gameObject = Object(holder.gameObject);
		choose.fsmName = "";
		// a was never set, so it is false, while b and loaded are true from setMany. b comes first
		// in order, so B is sent and LOADED is not.
		choose.compareTo = new FsmString[] { "a", "b", "loaded" };
		choose.sendEvent = new[] { Event("A"), Event("B"), Event("LOADED") };
		fsm.RunAction(choose);
		Assert.Equal(1, Sent("B"));
		Assert.Equal(0, Sent("LOADED"));
		Assert.False(vars.GetFsmBool("b").Value || vars.GetFsmBool("loaded").Value);

		// MonoBehaviour.Invoke after the delay while the variable is true, which is then flipped.
		var indicator = new GameObject("indicator").AddComponent<Indicator>();
		indicator.target = new GameObject("ring");
		indicator.target.SetActive(false);
		// go is true, so the call is scheduled and the variable is flipped to false right away.
		vars.GetFsmBool("go").Value = true;
		var call = Made<DORRELOR_CallMethodByTestFsmBool>();
		call.gameObject = Target(holder.gameObject);
		call.variableName = "go";
		call.target = Target(indicator.gameObject);
		call.behaviour = "Indicator";
		call.methodName = "OnStartNonblock";
		// With a 0.05 s delay, the ring is still inactive right after RunAction and active four
		// frames later.
		call.delay = 0.05f;
		fsm.RunAction(call);
		Assert.False(vars.GetFsmBool("go").Value);
		Assert.False(indicator.target.activeSelf);
		Frames(4);
		Assert.True(indicator.target.activeSelf);

		indicator.target.SetActive(false);
		vars.GetFsmBool("go").Value = true;
		var callAll = Made<DORRELOR_CallMethodByTestFsmBoolAllTrue>();
		// One FSM target and one variable condition. isTrue means go must be true for the call to
		// happen.
		callAll.fsmTarget = new[] { new DORRELOR_CallMethodByTestFsmBoolAllTrue.FsmTarget { gameObject = Target(holder.gameObject), fsmName = "" } };
		callAll.variableName = new[] { new DORRELOR_CallMethodByTestFsmBoolAllTrue.Variable { isTrue = true, Name = "go" } };
		callAll.target = Target(indicator.gameObject);
		callAll.behaviour = "Indicator";
		callAll.methodName = "OnStartNonblock";
		// There is no delay, so a single frame is enough for the method to run and for CALLED to
		// be sent.
		callAll.delay = 0f;
		callAll.eventTarget = new FsmEventTarget();
		callAll.sendEvent = Event("CALLED");
		fsm.RunAction(callAll);
		Frames(1);
		Assert.True(indicator.target.activeSelf);
		Assert.Equal(1, Sent("CALLED"));
		// go is put back to false, as the single-variable action did.
		Assert.False(vars.GetFsmBool("go").Value);
	}

	[Fact]
	public void CameraActionsAnimateAndReadTheOrthographicSize()
	{
		var camera = new GameObject("camera").AddComponent<Camera>();
		var animate = Made<DORRELOR_CameraAnimateOrthographicSize>();
		animate.gameObject = Target(camera.gameObject);
		animate.fromValue = 5f;
		animate.toValue = 10f;
		// Animates from 5 to 10 over 0.5 s. The halfway value 7.5 is checked after 15 frames to
		// one decimal place, and the exact end value after 20 more frames.
		animate.time = 0.5f;
		animate.finishEvent = Event("ZOOMED");
		fsm.RunAction(animate);
		Frames(15);
		Assert.Equal(7.5f, camera.orthographicSize, 1);
		Frames(20);
		Assert.Equal(10f, camera.orthographicSize);
		Assert.Equal(1, Sent("ZOOMED"));

		var read = Made<DORRELOR_GetCameraOrthographicSize>();
		read.gameObject = Target(camera.gameObject);
		read.value = new FsmFloat();
		fsm.RunAction(read);
		// Reads back the size the animation left, which is 10.
		Assert.Equal(10f, read.value.Value);
	}

	[Fact]
	public void SoundActionsPlayPauseResumeStopAndSetVolumes()
	{
		var source = new GameObject("voice").AddComponent<AudioSource>();
		source.playOnAwake = false;
		// A mono clip of 1000 samples at 1000 Hz, so one second long. loop keeps it playing past
		// that second.
		source.clip = AudioClip.Create("voice", 1000, 1, 1000, false);
		var play = Made<DORRELOR_PlaySound>();
		play.gameObject = Object(source.gameObject);
		play.volume = 0.5f;
		play.loop = true;
		play.storeResult = new FsmInt();
		fsm.RunAction(play);
		// storeResult receives the id that AudioMgr uses for this sound. Pause, resume and stop
		// all take that id.
		int id = play.storeResult.Value;
		Assert.True(cSystem.AudioMgr.IsPlaying(id));
		Assert.Equal(0.5f, cSystem.AudioMgr.GetVolume(id));

		var pause = Made<DORRELOR_PauseSound>();
		pause.soundID = id;
		fsm.RunAction(pause);
		Frames(3);
		Assert.False(cSystem.AudioMgr.IsPlaying(id));
		var resume = Made<DORRELOR_ResumeSound>();
		resume.soundID = id;
		fsm.RunAction(resume);
		Assert.True(cSystem.AudioMgr.IsPlaying(id));
		var stop = Made<DORRELOR_StopSound>();
		stop.soundID = id;
		fsm.RunAction(stop);
		Frames(1);
		// After the stop and one frame, no AudioSource is left anywhere under AudioMgr.
		Assert.Empty(cSystem.AudioMgr.GetComponentsInChildren<AudioSource>());

		// Group volumes reach the mixer (v*80-80 dB) and the saved preferences.
		var mixer = Resources.Load<AudioMixer>("Audio/Master");
		fsm.FsmVariables.GetFsmFloat("bgm").Value = 0.25f;
		var change = Made<DORRELOR_ChangeVolume>();
		change.gameObject = Object(fsm.gameObject);
		change.fsmName = "";
		// volume names an FSM float variable, here bgm on this fsm, rather than holding the value
		// itself.
		change.volume = "bgm";
		change.soundType = cAudioManager.eSoundType.BGM;
		fsm.RunAction(change);
		// Traced: 0.25 × 80 − 80 = −60 dB on the BGM mixer parameter. The same 0.25 is also saved
		// as VolumeBGM.
		Assert.True(mixer.GetFloat("BGM", out float db) && db == -60f);
		Assert.Equal(0.25f, cSystem.PrefMgr.SaveData.VolumeBGM);
		var direct = Made<DORRELOR_ChangeVolumeDirect>();
		direct.soundType = cAudioManager.eSoundType.SE;
		direct.volume = 0.5f;
		fsm.RunAction(direct);
		Assert.Equal(0.5f, cSystem.AudioMgr.GetVolume(cAudioManager.eSoundType.SE));
		Assert.Equal(0.5f, cSystem.PrefMgr.SaveData.VolumeSE);
		var mute = Made<DORRELOR_MuteVolume>();
		mute.soundType = cAudioManager.eSoundType.SE;
		fsm.RunAction(mute);
		Assert.Equal(0f, cSystem.AudioMgr.GetVolume(cAudioManager.eSoundType.SE));
		mute.mute = false;
		// With mute set false, SE returns to 0.5, the volume it had before muting, not to a
		// default.
		fsm.RunAction(mute);
		Assert.Equal(0.5f, cSystem.AudioMgr.GetVolume(cAudioManager.eSoundType.SE));
	}

	[Fact]
	public void FadeAndTweenActionsSendTheirEventWhenFinished()
	{
		var cover = new GameObject("cover", typeof(RectTransform));
		var image = cover.AddComponent<Image>();
		cover.AddComponent<cFade>();
		var fadeIn = Made<DORRELOR_FadeIn>();
		fadeIn.gameObject = Object(cover);
		fadeIn.fadeColor = new FsmColor { Value = Color.black };
		fadeIn.time = 0.2f;
		fadeIn.finishEvent = Event("FADED_IN");
		fsm.RunAction(fadeIn);
		// Waits until FADED_IN has been counted once.
		Assert.True(Until(() => Sent("FADED_IN") == 1, 30));
		Frames(1);
		// One frame after the event, the fade in has left the cover fully transparent.
		Assert.Equal(0f, image.color.a);
		var fadeOut = Made<DORRELOR_FadeOut>();
		fadeOut.gameObject = Object(cover);
		fadeOut.fadeColor = new FsmColor { Value = Color.white };
		fadeOut.time = 0.2f;
		fadeOut.finishEvent = Event("FADED_OUT");
		fsm.RunAction(fadeOut);
		Assert.True(Until(() => Sent("FADED_OUT") == 1, 30));
		Frames(1);
		// The fade out ends on the fade colour itself, white at full alpha.
		Assert.Equal(Color.white, image.color);

		// The event comes once every tween of the group has finished, each time the state runs.
		var panel = new GameObject("panel", typeof(RectTransform));
		panel.AddComponent<Image>();
		cTweenAlpha fast = cTweenAlpha.Begin(panel, 0.05f, 0f);
		// Two tweens of different lengths run on one panel, so the group's event has to wait for
		// the slower one.
		cTweenColor slow = cTweenColor.Begin(panel, 0.25f, Color.black);
		var tween = Made<DORRELOR_PlayTween>();
		tween.targetObject = Object(panel);
		tween.playCheck = DORRELOR_PlayTween.eResetOnPlay.Restart;
		tween.sendEvent = Event("TWEENED");
		// The panel is disabled when the tweens end. On the next round, EnableThenPlay enables it
		// again before playing.
		tween.disableWhenFinished = cnxDefine.eDisableCondition.DisableWhenFinished;
		tween.ifDisabledOnPlay = cnxDefine.eEnableCondition.EnableThenPlay;
		for (int round = 1; round <= 2; round++)
		{
			fsm.RunAction(tween);
			Assert.True(Until(() => !fast.enabled, 5000, true));
			// Once the short tween has stopped, TWEENED still holds only the count from earlier
			// rounds.
			Assert.Equal(round - 1, Sent("TWEENED"));
			Assert.True(Until(() => !slow.enabled, 5000, true));
			Assert.Equal(round, Sent("TWEENED"));
			Frames(1);
			// DisableWhenFinished has left the panel inactive, and Restart lets the second round
			// play the same tweens again.
			Assert.False(panel.activeSelf);
			Assert.True(tween.Finished);
		}
		// With no tweener on the target, no tween calls back: the event is sent at once, and once.
		var none = Made<DORRELOR_PlayTween>();
		none.targetObject = Object(new GameObject("bare", typeof(RectTransform)));
		none.sendEvent = Event("NOTHING");
		fsm.RunAction(none);
		Frames(2);
		Assert.Equal(1, Sent("NOTHING"));
	}

	[Fact]
	public void ObjectPopupParticleAndKeyActions()
	{
		var source = new GameObject("card", typeof(RectTransform));
		var parent = new GameObject("list", typeof(RectTransform));
		var copy = Made<DORRELOR_InstantiateGameObjct>();
		copy.gameObject = Object(source);
		copy.parent = parent;
		copy.anchoredPosition = new FsmVector2 { Value = new Vector2(10f, 20f) };
		copy.scale = new FsmVector3 { Value = new Vector3(2f, 2f, 1f) };
		// removeOnExit destroys the copy when the state is left. made == null relies on Unity's
		// equality for destroyed objects.
		copy.removeOnExit = true;
		fsm.RunAction(copy);
		// The action stores the new copy in storeObject.
		GameObject made = copy.storeObject.Value;
		Assert.Same(parent.transform, made.transform.parent);
		Assert.Equal(new Vector2(10f, 20f), ((RectTransform)made.transform).anchoredPosition);
		Assert.Equal(new Vector3(2f, 2f, 1f), made.transform.localScale);
		fsm.SetState("next");
		Frames(1);
		Assert.True(made == null);

		var open = Made<DORRELOR_OpenPopup>();
		open.caption = "Title";
		open.body = "Body";
		open.leftButtonEvent = Event("YES");
		fsm.RunAction(open);
		cPopup popup = SceneData.OpenPopups().Single();
		Assert.Equal("Title", SceneData.Text(popup, "m_Caption"));
		// The test sets no label for the left button, yet it reads Yes!.
		Assert.Equal("Yes!", SceneData.Text(popup, "m_LeftButton"));
		SceneData.Click(popup, "m_LeftButton");
		// Clicking the left button sends leftButtonEvent into this fsm.
		Assert.Equal(1, Sent("YES"));

		var particle = new GameObject("sparkle").AddComponent<ParticleSystem>();
		particle.Play();
		var stopParticle = Made<DORRELOR_StopParticleSystem>();
		stopParticle.particle = Object(particle.gameObject);
		fsm.RunAction(stopParticle);
		// The particle system stops within the same frame as RunAction.
		Assert.False(particle.isPlaying);

		// The device's back key, held by the person, while the state runs.
		var back = Made<DORRELOR_SendEventByMobileKey>();
		back.sendEvent = Event("BACK");
		back.storeResult = new FsmBool();
		var keys = Made<DORRELOR_SendEventByMobileKeys>();
		keys.sendEventMenu = Event("MENU");
		keys.storeResultBack = new FsmBool();
		keys.storeResultHome = new FsmBool();
		keys.storeResultMenu = new FsmBool();
		fsm.RunAction(back);
		fsm.RunAction(keys);
		try
		{
			Frames(1);
			Assert.Equal(0, Sent("BACK"));
			// Holding Escape stands for the device's back key.
			Input.HeldKeys.Add(KeyCode.Escape);
			Frames(1);
			Assert.Equal(1, Sent("BACK"));
			Assert.True(back.storeResult.Value && keys.storeResultBack.Value);
			Frames(1);
			// Holding the key for another frame sends no second BACK.
			Assert.Equal(1, Sent("BACK"));
			Input.HeldKeys.Clear();
			// Only Menu is held, so MENU comes from keys, and back's storeResult turns false now
			// that Escape is up.
			Input.HeldKeys.Add(KeyCode.Menu);
			Frames(1);
			Assert.Equal(1, Sent("MENU"));
			Assert.False(back.storeResult.Value);
		}
		finally { Input.HeldKeys.Clear(); }
	}
}
