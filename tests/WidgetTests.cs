/*
 * Tests for the game's UI widgets. Each test builds its widgets in code, sets their private
 * serialized fields through `Set`/`Get`, and advances time with `Frames` or `Until`. It then
 * checks the values the widgets produce. Objects are usually kept inactive while they are set up,
 * so `Awake` and `Start` only see the finished setup once the object is switched on. `Wait`
 * measures wall-clock time, for widgets that run on real time rather than on frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Library.Common;
using Xunit;
using static SceneData;

// The UI widgets, driven over frames as the game drives them.
public class WidgetTests : GameHost
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts with the Caution scene open;
	/// the indicator test reads `cSystem.SceneCtrl.Scene`, which needs a loaded scene.
	/// </summary>
	public WidgetTests() { Open<cSceneCaution>("Caution"); }

	/// <summary>
	/// A bare object with a `RectTransform`, so UI components can be added to it. With `false`,
	/// `SetParent` keeps the local position and size it already has under the new parent; with no
	/// parent the object stays at the root.
	/// </summary>
	static GameObject Ui(string name, Transform parent = null)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// All sprites are cut from one shared 4x4 texture and named `s0` up to `s(count-1)`, so a test
	/// can tell which frame is shown from the name alone; `Sprites(4)` gives `s0`–`s3`.
	/// </summary>
	static Sprite[] Sprites(int count)
	{
		var texture = new Texture2D(4, 4);
		return Enumerable.Range(0, count).Select(i => { var s = Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero); s.name = "s" + i; return s; }).ToArray();
	}

	// Tweeners run on cRealTime (the wall clock), so these waits give real time.
	static bool Wait(Func<bool> condition) { return Until(condition, 5000, true); }

	[Fact]
	public void TweenersMoveTheirValueOverFramesForwardBackLoopAndPingPong()
	{
		// A new `Image` is opaque white, so the tween runs alpha from 1 down to 0 over 0.2 s.
		var image = Ui("image").AddComponent<Image>();
		int started = 0, finished = 0;
		cTweenAlpha alpha = cTweenAlpha.Begin(image.gameObject, 0.2f, 0f);
		alpha.AddOnStarted(() => started++);
		alpha.AddOnFinished(() => finished++);
		float seen = -1f;
		// Samples every step and keeps any alpha strictly between 0 and 1, which proves the value
		// passed through the middle rather than jumping; the tweener switching itself off marks
		// the end.
		Assert.True(Wait(() => { if (image.color.a > 0f && image.color.a < 1f) seen = image.color.a; return !alpha.enabled; }));
		Assert.True(seen > 0f && seen < 1f);
		Assert.Equal(0f, image.color.a);
		Assert.Equal(1, finished);

		// Playing in reverse takes the alpha back to 1 and counts as a second start and a second
		// finish.
		alpha.ReversePlay();
		Assert.Equal(cnxDefine.eDirection.Reverse, alpha.Direction);
		Assert.True(Wait(() => !alpha.enabled));
		Assert.Equal(1f, image.color.a);
		Assert.Equal(2, finished);
		Assert.Equal(2, started);

		// A delay holds the start; the curve shapes the factor (here: at the end from the start).
		var frames = Ui("frames");
		frames.AddComponent<cTweenAnime>().SetSpriteData(Sprites(4));
		var atEnd = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
		// The flat curve keeps the factor at 1 from the first step, so the frame shown is `s3`,
		// the last of the four. The 0.08 s check below leaves slack under the 0.1 s delay for
		// timer resolution.
		cTweenAnime anime = cTweenAnime.Begin(frames, 0.4f, 3, iTween.LoopType.none, atEnd);
		anime.Delay = 0.1f;
		Image shown = frames.GetComponent<Image>();
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Assert.True(Wait(() => shown.sprite != null));
		Assert.True(clock.Elapsed.TotalSeconds > 0.08);
		Assert.Equal("s3", shown.sprite.name);

		// loop wraps to the first frame and keeps running; pingPong turns back at the end.
		cTweenAnime looping = cTweenAnime.Begin(frames, 0.4f, 3, iTween.LoopType.loop);
		// Seeing `s3` and then `s0` shows the loop wrapped around; the tweener stays enabled
		// because a loop never finishes.
		Assert.True(Wait(() => shown.sprite.name == "s3"));
		Assert.True(Wait(() => shown.sprite.name == "s0"));
		Assert.True(looping.enabled);
		// A ping-pong flips `Direction` to `Reverse` at the end, then back to `Forward`, and keeps
		// running.
		cTweenAlpha pingPong = cUiTweener.Begin<cTweenAlpha>(image.gameObject, 0.1f, iTween.LoopType.pingPong);
		Assert.True(Wait(() => pingPong.Direction == cnxDefine.eDirection.Reverse));
		Assert.True(Wait(() => pingPong.Direction == cnxDefine.eDirection.Forward));
		Assert.True(pingPong.enabled);
	}

	[Fact]
	public void PresetTweensStepSpriteAndUvFramesThroughITween()
	{
		var frames = Ui("frames");
		// Kept inactive so that `Start`, which plays a preset tween, runs only after the fields
		// below are set.
		frames.SetActive(false);
		var anime = frames.AddComponent<cTweenAnime>();
		anime.SetSpriteData(Sprites(4));
		Set(anime, "m_bPreset", true);
		Set(anime, "m_fDuration", 0.4f);
		var sheet = Ui("sheet");
		sheet.SetActive(false);
		var uv = sheet.AddComponent<cTweenAnimeUV>();
		// A 2x2 partition gives four cells, numbered 0 to 3 in `value`.
		Set(uv, "m_Partition", new Point(2, 2));
		Set(uv, "m_ReverseReferenceX", true);
		Set(uv, "m_bPreset", true);
		Set(uv, "m_fDuration", 0.4f);
		int finished = 0;
		anime.AddOnFinished(() => finished++);
		// Preset tweens start by themselves (Start plays them).
		frames.SetActive(true);
		// Both tweens run at the same time; the loop below records every sprite name and cell
		// index seen until both have switched themselves off.
		sheet.SetActive(true);

		Image shown = frames.GetComponent<Image>();
		RawImage raw = sheet.GetComponent<RawImage>();
		var sprites = new HashSet<string>();
		var cells = new HashSet<int>();
		Assert.True(Until(() => { if (shown.sprite) sprites.Add(shown.sprite.name); cells.Add(uv.value); return !anime.enabled && !uv.enabled; }, 60));
		Assert.Equal(new[] { "s0", "s1", "s2", "s3" }, sprites.OrderBy(n => n));
		Assert.Equal(new[] { 0, 1, 2, 3 }, cells.OrderBy(n => n));
		// A preset play reports its finish once.
		Assert.Equal(1, finished);
		// The last cell of a 2x2 sheet: column 1 counted from the right, row 1 from the top (uv origin
		// at the bottom left).
		Assert.Equal(new Rect(0f, 0f, 0.5f, 0.5f), raw.uvRect);

		// Begin goes on from the cell shown to the last one.
		var strip = Ui("strip").AddComponent<cTweenAnimeUV>();
		// `value` is set to 2 before `Begin`, so the run starts from cell 2.
		Set(strip, "m_Partition", new Point(2, 2));
		strip.value = 2;
		cells.Clear();
		cTweenAnimeUV.Begin(strip.gameObject, 0.2f, 0);
		Assert.True(Wait(() => { cells.Add(strip.value); return !strip.enabled; }));
		// Cells 0 and 1 never appear, so `Begin` does not rewind to the first cell.
		Assert.Equal(new[] { 2, 3 }, cells.OrderBy(n => n));
	}

	[Fact]
	public void PlayTweenPlaysOnItsTriggerAndReportsTheEndOnceAllHaveFinished()
	{
		var panel = Ui("panel");
		panel.AddComponent<Image>();
		// Two tweeners of different length (0.05 s and 0.25 s) are run once to their end, so both
		// exist and are idle before `cPlayTween` drives them.
		cTweenAlpha fast = cTweenAlpha.Begin(panel, 0.05f, 0f);
		cTweenColor slow = cTweenColor.Begin(panel, 0.25f, Color.black);
		Assert.True(Wait(() => !fast.enabled && !slow.enabled));
		var play = Ui("button").AddComponent<cPlayTween>();
		// Target the panel, reset the tweeners on each play, activate the panel if it is off, and
		// deactivate it once everything has finished.
		Set(play, "m_pTarget", panel);
		Set(play, "m_bResetOnPlay", true);
		Set(play, "m_eIfDisabledOnPlay", cnxDefine.eEnableCondition.EnableThenPlay);
		Set(play, "m_eDisableWhenFinished", cnxDefine.eDisableCondition.DisableWhenFinished);
		int ends = 0;
		((UnityEngine.Events.UnityEvent)Get(play, "m_pOnFinished")).AddListener(() => ends++);

		// A pointer down on its own starts nothing; only the click below plays.
		play.OnPointerDown(null);
		Assert.False(fast.enabled);
		// Two rounds check that reset-on-play lets the same tweeners run again and that the finish
		// event fires once per round.
		for (int round = 1; round <= 2; round++)
		{
			play.OnPointerClick(null);
			Assert.True(panel.activeSelf);
			Assert.True(Wait(() => !fast.enabled));
			Assert.True(slow.enabled);
			// The fast tween is done but the slow one still runs, and the finish event has not
			// fired yet: it waits for every tweener.
			Assert.Equal(round - 1, ends);
			Assert.True(Wait(() => !slow.enabled));
			Assert.Equal(round, ends);
			// The panel is switched off one frame after the finish; the next round's click
			// switches it back on.
			Frames(1);
			Assert.False(panel.activeSelf);
		}
	}

	[Fact]
	public void FadesMoveAlphaOverFramesAndReportTheirEnd()
	{
		var cover = Ui("cover");
		var image = cover.AddComponent<Image>();
		var fade = cover.AddComponent<cFade>();
		fade._fTime = 0.2f;
		fade.FadeColor = Color.black;
		int faded = 0;
		fade.AttachFadeInCompleteEvent(() => faded++);
		fade.FadeIn();
		// About halfway through the 0.2 s fade-in from opaque, the alpha lies between 0.4 and 0.6.
		Frames(7);
		Assert.InRange(image.color.a, 0.4f, 0.6f);
		Assert.True(Until(() => fade.IsFadeInFinish, 30));
		Frames(1);
		// A finished fade-in leaves the cover fully transparent and stops it catching raycasts. A
		// finished fade-out below makes it opaque and catching them again.
		Assert.Equal(new Color(0f, 0f, 0f, 0f), image.color);
		Assert.False(image.raycastTarget);
		Assert.Equal(1, faded);
		fade.FadeOut();
		Assert.True(Until(() => fade.IsFadeOutFinish, 30));
		Frames(1);
		Assert.Equal(1f, image.color.a);
		Assert.True(image.raycastTarget);
		// A negative amount picks fade-in mode and fades only part of the way: from 1 it stops at
		// 1 − 0.25 = 0.75.
		fade.Fade(-0.25f);
		Assert.Equal(cFade.eFadeMode.FadeIn, fade.FadeMode);
		Assert.True(Until(() => fade.IsFadeInFinish, 30));
		Frames(1);
		Assert.Equal(0.75f, image.color.a);

		var panel = Ui("panel");
		var group = panel.AddComponent<CanvasGroup>();
		var canvasFade = panel.AddComponent<cCanvasFade>();
		canvasFade.timeSecond = 0.2f;
		int done = 0;
		canvasFade.onCompleteListeners.AddListener(() => done++);
		canvasFade.Fade(cCanvasFade.Mode.Out);
		Frames(6);
		// The same request while it runs is left to go on.
		canvasFade.Fade(cCanvasFade.Mode.Out);
		// The repeated `Out` call did not restart the fade. Seven frames into 0.2 s the alpha is
		// already between 0.3 and 0.5, and the completion listener fires only once.
		Frames(1);
		Assert.InRange(group.alpha, 0.3f, 0.5f);
		Assert.True(Until(() => done == 1, 30));
		Assert.Equal(0f, group.alpha);
		// `FadeImmediate` sets the alpha at once, with no frames in between.
		canvasFade.FadeImmediate(cCanvasFade.Mode.In);
		Assert.Equal(1f, group.alpha);
	}

	[Fact]
	public void SmallAnimatorsAndTheIndicatorFollowTime()
	{
		var opener = Ui("opener").AddComponent<cOpener>();
		opener.time = 0.2f;
		var opened = new List<float>();
		opener.onUpdate.AddListener(opened.Add);
		// Calling `Open` twice still gives one run. Over 20 frames the reported value passes
		// through values between 0 and 1 and ends on 1, with only 10 to 14 updates for 0.2 s, so
		// nothing is reported after the end.
		opener.Open();
		opener.Open();
		Frames(20);
		Assert.Equal(1f, opened.Last());
		Assert.Contains(opened, v => v > 0f && v < 1f);
		Assert.InRange(opened.Count, 10, 14);

		var wipeRoot = Ui("wipe");
		var wipe = wipeRoot.AddComponent<cUpDownWipe>();
		wipe.top = Ui("top", wipeRoot.transform).GetComponent<RectTransform>();
		wipe.bottom = Ui("bottom", wipeRoot.transform).GetComponent<RectTransform>();
		// The top half is 200 high. The bottom keeps the default 100, so an open ends with the
		// bottom at −100 and the root switched off; closing switches the root on and brings the
		// top back to 0.
		wipe.top.sizeDelta = new Vector2(0f, 200f);
		wipe.WipeOpen(0.2f);
		Frames(6);
		Assert.Equal(50f, wipe.top.anchoredPosition.y, 0);
		Frames(8);
		Assert.False(wipeRoot.activeSelf);
		Assert.Equal(-100f, wipe.bottom.anchoredPosition.y);
		wipe.WipeClose(0.2f);
		Frames(14);
		Assert.True(wipeRoot.activeSelf);
		Assert.Equal(0f, wipe.top.anchoredPosition.y);

		var pulse = Ui("pulse").AddComponent<cFadeCycle>();
		pulse.second = 0.1f;
		var pulseGroup = pulse.GetComponent<CanvasGroup>();
		// The group's alpha climbs above 0.9 and falls below 0.1 again, so the cycle keeps
		// running.
		Assert.True(Wait(() => pulseGroup.alpha > 0.9f));
		Assert.True(Wait(() => pulseGroup.alpha < 0.1f));

		var loading = Ui("loading").AddComponent<cLoadingAnimation>();
		Shadow shadow = loading.GetComponent<Shadow>();
		Frames(90);
		Assert.Equal(0f, shadow.effectDistance.x, 0);
		Assert.Equal(0.2f, shadow.effectColor.a, 2);
		var spinner = Ui("spinner").AddComponent<IndicatorAnimation>();
		Frames(1);
		// The expected angle is one full turn per second of `Time.time`, clockwise. C#'s `%` keeps
		// the sign of the left side, so −90 % 360 is −90; adding 360 and taking % 360 again maps
		// it to 270.
		Assert.Equal((Time.time * -360f % 360f + 360f) % 360f, spinner.transform.eulerAngles.z, 1);

		var indicator = Ui("indicator").AddComponent<Indicator>();
		indicator.target = Ui("ring");
		var blocker = Ui("blocker").AddComponent<Canvas>();
		// The scene's touch blocker is replaced by a fresh canvas. A blocking start shows the ring
		// and the blocker, `OnReady` hides both, and a non-blocking start shows the ring alone.
		Set(cSystem.SceneCtrl.Scene, "m_IgnoreTouchArea", blocker);
		indicator.OnStartBlock();
		Assert.True(indicator.target.activeSelf && blocker.gameObject.activeSelf);
		indicator.OnReady();
		Assert.False(indicator.target.activeSelf || blocker.gameObject.activeSelf);
		indicator.OnStartNonblock();
		Assert.True(indicator.target.activeSelf && !blocker.gameObject.activeSelf);
	}

	/// <summary>
	/// A pointer event at a screen position, with no event system, for calling the drag handlers
	/// directly.
	/// </summary>
	static UnityEngine.EventSystems.PointerEventData Pointer(float x, float y) { return new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(x, y) }; }

	[Fact]
	public void SnapScrollPagesByTimeAndSnapsADragToTheNearestPage()
	{
		// The viewport is 100 wide and the content 300 wide with its pivot on the left, giving
		// three pages. The object stays inactive until pages and auto-paging are set.
		var view = Ui("snap");
		view.SetActive(false);
		((RectTransform)view.transform).sizeDelta = new Vector2(100f, 100f);
		var snap = view.AddComponent<cScrollRectSnap>();
		var content = Ui("content", view.transform).GetComponent<RectTransform>();
		content.sizeDelta = new Vector2(300f, 100f);
		content.pivot = new Vector2(0f, 0.5f);
		content.anchoredPosition = new Vector2(-50f, 0f);
		snap.content = content;
		snap.vertical = false;
		Set(snap, "m_Pages", new Point(3, 1));
		Set(snap, "m_AutoPagingTime", new Vector2(0.1f, 0f));
		view.SetActive(true);
		var pages = new List<int>();
		snap.AddIndexChangedCallBack(index => pages.Add(index.x));

		// With auto-paging every 0.1 s the index goes 1, 2 and then wraps to 0. Auto-paging is
		// then switched off, and page 0 settles at the left end.
		Assert.True(Wait(() => pages.Count == 3));
		Set(snap, "m_AutoPagingTime", Vector2.zero);
		Assert.Equal(new[] { 1, 2, 0 }, pages);
		Assert.True(Until(() => snap.normalizedPosition.x == 0f, 60));

		// A slow drag past the last page snaps back onto the last page.
		Set(snap, "m_SwipeTime", -1f);
		// Dragging 400 to the left goes past the last page; the end of the drag snaps to page 2,
		// reports it, and settles at the right end (normalized 1).
		snap.OnBeginDrag(Pointer(0f, 0f));
		snap.OnDrag(Pointer(-400f, 0f));
		snap.OnEndDrag(Pointer(-400f, 0f));
		Assert.Equal(2, snap.Index.x);
		Assert.Equal(2, pages.Last());
		Assert.True(Until(() => snap.normalizedPosition.x == 1f, 120));
	}

	[Fact]
	public void FixedScrollPagesByOneItemAndTheInfiniteListRecyclesItems()
	{
		var view = Ui("fixed");
		((RectTransform)view.transform).sizeDelta = new Vector2(100f, 100f);
		var scroll = view.AddComponent<cScrollRectFixed>();
		scroll.movementType = ScrollRect.MovementType.Unrestricted;
		// The list stays inactive until the template and item count are set. Once active, five
		// 50-high items stand at 0, −50 … −200, the template is hidden, and the list is the
		// scroll's vertical-only content.
		var list = Ui("list", view.transform);
		list.SetActive(false);
		var infinite = list.AddComponent<cInfiniteScroll>();
		var template = Ui("item", list.transform).GetComponent<RectTransform>();
		template.sizeDelta = new Vector2(100f, 50f);
		Set(infinite, "m_ItemBase", template);
		Set(infinite, "m_InstantateItemCount", 5);
		var updated = new List<int>();
		infinite.OnUpdateItem.AddListener((index, item) => updated.Add(index));
		list.SetActive(true);
		Assert.Equal(new[] { 0f, -50f, -100f, -150f, -200f }, infinite.m_ItemList.Select(i => i.anchoredPosition.y));
		Assert.False(template.gameObject.activeSelf);
		Assert.Same(list.transform, scroll.content);
		Assert.False(scroll.horizontal);

		// One page is one item; the list puts its last item in front (data index -1).
		scroll.PagingForward();
		// One page moves the content by one item height, 50. The list fills the slot in front with
		// data index −1 and moves item 0 up to y = 50.
		Frames(35);
		Assert.Equal(-50f, ((RectTransform)list.transform).anchoredPosition.y);
		Assert.Equal(new[] { -1 }, updated);
		Assert.Equal(4, scroll.Index);
		Assert.Equal(50f, infinite.GetItem(0).anchoredPosition.y);

		// Scrolled on past two items, the front items go to the back with the next data indices.
		((RectTransform)list.transform).anchoredPosition = new Vector2(0f, 120f);
		// At y = 120 two whole items (2 × 50) have passed, so two front items move to the back as
		// data indices 4 and 5; item 4 lands at −200 − 50 = −250.
		Frames(1);
		Assert.Equal(new[] { -1, 4, 5 }, updated);
		Assert.Equal(1, infinite.Index);
		Assert.Equal(-250f, infinite.GetItem(4).anchoredPosition.y);

		// A tap during a page stops it; the content snaps onto an item and paging goes on.
		((RectTransform)list.transform).anchoredPosition = Vector2.zero;
		// A tap three frames into a page stops it, and the content settles on a multiple of 50. A
		// reverse page after that moves it exactly 50 up.
		scroll.PagingForward();
		Frames(3);
		scroll.OnPointerDown(null);
		scroll.OnPointerUp(null);
		Frames(40);
		Assert.Equal(0f, ((RectTransform)list.transform).anchoredPosition.y % 50f);
		scroll.PagingReverse();
		float from = ((RectTransform)list.transform).anchoredPosition.y;
		Frames(40);
		Assert.Equal(from + 50f, ((RectTransform)list.transform).anchoredPosition.y);
		// Reverse from between items goes back to an item boundary at least one item away.
		((RectTransform)list.transform).anchoredPosition = new Vector2(0f, 220f);
		// From 220 a reverse goes to 300, not 250, because 250 is only 30 away. From −220 it goes
		// to −150, since −200 is only 20 away.
		scroll.PagingReverse();
		Frames(40);
		Assert.Equal(300f, ((RectTransform)list.transform).anchoredPosition.y);
		((RectTransform)list.transform).anchoredPosition = new Vector2(0f, -220f);
		scroll.PagingReverse();
		Frames(40);
		Assert.Equal(-150f, ((RectTransform)list.transform).anchoredPosition.y);
	}

	// The click sound of System (CommonResource.PlayClick) starts again on each click.
	static void Clicks(Action click)
	{
		// Waits 13 frames and checks the click source is silent, so that `isPlaying` after the
		// click can only come from this click.
		AudioSource sound = cSystem.SystemSEMgr.GetComponentInChildren<AudioSource>();
		Frames(13);
		Assert.False(sound.isPlaying);
		click();
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void ChoiceWidgetsKeepTheChoiceAndClick()
	{
		// One row template with a toggle and a label. Setting three options fills rows labelled a,
		// b and c.
		var listbox = Ui("listbox").AddComponent<cListbox>();
		listbox.GetComponent<ScrollRect>().content = Ui("content", listbox.transform).GetComponent<RectTransform>();
		var row = Ui("row", listbox.GetComponent<ScrollRect>().content);
		row.AddComponent<Toggle>();
		Ui("label", row.transform).AddComponent<Text>();
		int chosen = -1;
		listbox.onValueChanged.AddListener(i => chosen = i);
		listbox.options = new[] { "a", "b", "c" };
		Transform rows = listbox.GetComponent<ScrollRect>().content;
		Assert.Equal(new[] { "a", "b", "c" }, rows.GetComponentsInChildren<Text>().Select(t => t.text));
		// Switching the third row on reports index 2 and plays the click sound.
		Clicks(() => rows.GetChild(2).GetComponent<Toggle>().isOn = true);
		Assert.Equal(2, chosen);
		Assert.Equal("c", listbox.GetSelected());
		// `SetValue` with 9 and `false` leaves the selection at [2]. `SetValue(0)` then adds 0
		// alongside it, so more than one row can be chosen.
		listbox.SetValue(9, false);
		Assert.Equal(new[] { 2 }, listbox.GetValues());
		listbox.SetValue(0);
		Assert.Equal(new[] { "a", "c" }, listbox.GetSelectedOptions());
		// Shrinking the options to one hides the extra rows and clears the selection.
		listbox.options = new[] { "x" };
		Assert.False(rows.GetChild(1).gameObject.activeSelf);
		Assert.Empty(listbox.GetValues());

		var toggle = Ui("toggle").AddComponent<cButtonToggle>();
		toggle.offView = Ui("off");
		toggle.onView = Ui("on");
		bool? state = null;
		toggle.onValueChanged.AddListener(s => state = s);
		Frames(1);
		Assert.False(toggle.onView.activeSelf);
		Clicks(() => toggle.OnPointerClick(null));
		Assert.True(state.Value && toggle.onView.activeSelf && !toggle.offView.activeSelf);
		// `SetState` with `false` as its second argument shows the off view, but the listener's
		// value stays true, so no change event is raised for this call.
		toggle.SetState(false, false);
		Assert.True(state.Value && toggle.offView.activeSelf);

		var dropdown = Ui("dropdown").AddComponent<cDropdownEx>();
		var template = Ui("template", dropdown.transform);
		var list = template.AddComponent<ScrollRect>();
		((RectTransform)template.transform).sizeDelta = new Vector2(100f, 100f);
		list.content = Ui("items", template.transform).GetComponent<RectTransform>();
		list.content.sizeDelta = new Vector2(100f, 1100f);
		Ui("item", list.content).AddComponent<Toggle>();
		dropdown.template = (RectTransform)template.transform;
		// Eleven options, 0 to 10, in a content 1100 high.
		dropdown.options = Enumerable.Range(0, 11).Select(i => new Dropdown.OptionData(i.ToString())).ToList();
		Frames(1);
		Clicks(() => dropdown.value = 5);
		Clicks(() => dropdown.OnPointerClick(null));
		Frames(2);
		ScrollRect shown = dropdown.GetComponentsInChildren<ScrollRect>().Single(r => r.name == "Dropdown List");
		// Opening the list scrolls it so the chosen item is centred: index 5 of 0–10 gives 5 / 10
		// = 0.5.
		Assert.Equal(0.5f, shown.verticalNormalizedPosition, 3);
	}

	[Fact]
	public void LongPressAndLongTouchFireAfterTheirHold()
	{
		var press = Ui("press").AddComponent<cLongPress>();
		// A 0.1 s hold. `Start` and `Complete` fire while the pointer is still down; `Release`
		// only fires on the up.
		Set(press, "m_Time", 0.1f);
		var events = new List<string>();
		var held = new List<float>();
		press.AddEvent(cLongPress.eCallBackType.Start, () => events.Add("start"));
		press.AddEvent(cLongPress.eCallBackType.Update, () => held.Add(press.DurationTime));
		press.AddEvent(cLongPress.eCallBackType.Complete, () => events.Add("complete"));
		press.AddEvent(cLongPress.eCallBackType.Release, () => events.Add("release"));
		Frames(1);
		press.OnPointerDown(null);
		Assert.True(Wait(() => events.Count == 2));
		Frames(3);
		press.OnPointerUp(null);
		Assert.Equal(new[] { "start", "complete", "release" }, events);
		// DurationTime is the time held, up to the press time.
		Assert.True(held.Count > 2);
		Assert.All(held, t => Assert.InRange(t, 0f, 0.1f));
		Assert.Equal(held.OrderBy(t => t), held);
		Assert.Equal(0.1f, held.Last());

		var touch = Ui("touch").AddComponent<cLongTouch>();
		touch.Interval = 5;
		touch.EventParam = "p";
		var touched = new List<object>();
		touch.AddEvent(touched.Add);
		Frames(1);
		touch.OnPointerDown(null);
		// Nothing has fired after 4 frames. After 15 frames in all it has fired once, with
		// `EventParam` as its argument, and without `IsLoop` it fires no more.
		Frames(4);
		Assert.Empty(touched);
		Frames(11);
		Assert.Equal(new object[] { "p" }, touched);
		touch.IsLoop = true;
		touch.IsReset = true;
		// With `IsLoop` and `IsReset`, 10 frames bring two more events at an `Interval` of 5,
		// three in all. After `OnPointerExit` no more arrive.
		Frames(10);
		Assert.Equal(3, touched.Count);
		touch.OnPointerExit(null);
		Frames(10);
		Assert.Equal(3, touched.Count);
	}

	[Fact]
	public void ImageNumberAndClosenessGraphShowTheirValues()
	{
		var number = Ui("number");
		number.SetActive(false);
		var digits = number.AddComponent<cImageNumber>();
		Set(digits, "m_Number", Sprites(10));
		Set(digits, "m_Footer", Sprites(1)[0]);
		number.SetActive(true);
		// The footer sprite is also named `s0`, so it is told apart by its object name `Footer`
		// and shown as `%`; every other image shows the digit after the `s`.
		Func<string> shown = () => string.Concat(number.GetComponentsInChildren<Image>().Select(i => i.sprite.name == "s0" && i.name == "Footer" ? "%" : i.sprite.name.Substring(1)));
		digits.SetValue(305, 0f);
		Frames(1);
		Assert.Equal("305%", shown());
		// Counting runs through iTween from the last value.
		digits.SetValue(1200, 0.2f);
		// The count from 305 to 1200 is still part way through after 6 frames of 0.2 s.
		Frames(6);
		Assert.InRange(digits.Value, 306, 1199);
		Frames(10);
		Assert.Equal(1200, digits.Value);
		Assert.Equal("1200%", shown());
		digits.SetValue(7, 0f);
		Frames(2);
		Assert.Equal("7%", shown());
		// A count that ends on one more digit adds that one digit only, also when the footer is set
		// after it.
		digits.SetValue(12, 0.01f);
		// 12 needs one digit more than 7. After the footer is reassigned there are three children,
		// two digits and the footer, so no digit or footer is duplicated.
		Frames(4);
		digits.Footer = Sprites(1)[0];
		Frames(1);
		Assert.Equal("12%", shown());
		Assert.Equal(3, number.transform.childCount);
		// A value set at once stops a count still running.
		digits.SetValue(900, 0.5f);
		// Setting 5 at once while the count to 900 runs leaves 5 shown, even after the count's
		// time is over.
		Frames(3);
		digits.SetValue(5, 0f);
		Frames(40);
		Assert.Equal(5, digits.Value);
		Assert.Equal("5%", shown());

		var master = ScriptableObject.CreateInstance<cCharMasterSetting>();
		var character = new cCharMasterSetting.CharMaster();
		Set(character, "charId", 3);
		Set(character, "charMemberId", 1003);
		Set(character, "frontColor", Color.red);
		master.Data.Add(character);
		cSystem.VIPGameMgr.SetCharacterMaster(master);
		var data = new VIPNetworkAPI.ResGetGameData();
		data.keys.Add("closeness");
		// Seven closeness values for member 1003, whose master data gives it a red front colour.
		data.closeness.Add(new VIPNetworkAPI.Closeness { charMemberId = 1003, closeness = { 41, 30, 20, 10, 5, 0, 99 } });
		cSystem.VIPGameMgr.SetGameData(data);

		var graph = Ui("graph").AddComponent<cGraphView>();
		((RectTransform)graph.transform).sizeDelta = new Vector2(500f, 420f);
		Ui("Background", graph.transform);
		Func<Type[], GameObject> prefab = types => { var go = Ui("prefab"); foreach (Type t in types) go.AddComponent(t); go.AddComponent<cMark>(); return go; };
		Set(graph, "pointPrefab", prefab(new[] { typeof(Image) }));
		Set(graph, "linePrefab", prefab(new[] { typeof(cGraphLine) }));
		Set(graph, "datePrefab", prefab(new[] { typeof(cText) }));
		var top = Ui("top").AddComponent<cLiteNumber>();
		top.format = "{0}%";
		Set(graph, "referenceValue1", top);
		var half = Ui("half").AddComponent<cLiteNumber>();
		Set(graph, "referenceValue2", half);
		// Drawing twice checks that a redraw replaces the points and lines rather than adding to
		// them: six points and five lines remain.
		for (int i = 0; i < 2; i++)
		{
			graph.SetData(3);
			Frames(1);
		}
		// The six newest values, oldest first, under a top border of 60 (41 rounded up to 20s).
		Assert.Equal("60%", top.GetComponent<Text>().text);
		// The list is read newest first: 99, the seventh, is dropped, and 41 is plotted last. The
		// second reference label is half the top border, 60 / 2 = 30.
		Assert.Equal("30", half.GetComponent<Text>().text);
		var points = graph.GetComponentsInChildren<Image>().Where(i => i.GetComponent<cMark>() && !i.GetComponent<cGraphLine>()).ToList();
		Assert.Equal(6, points.Count);
		// Points step 90 apart from −200 to 250.
		Assert.Equal(new[] { -200f, -110f, -20f, 70f, 160f, 250f }, points.Select(p => p.rectTransform.anchoredPosition.x));
		// Heights scale by the border: 41 / 60 of a 733 range above −382, about 118.9.
		Assert.Equal(-382f + 733f * 41f / 60f, points[5].rectTransform.anchoredPosition.y, 3);
		Assert.Equal(Color.red, points[0].color);
		Assert.Equal(5, graph.GetComponentsInChildren<cGraphLine>().Length);
		Assert.Equal(DateTime.Now.ToString("MM/dd"), graph.GetComponentsInChildren<cText>().Last().GetComponent<Text>().text);
		// The graph is squashed to half height and each point is scaled by 2, so 0.5 × 2 keeps the
		// points at their own size.
		Assert.Equal(0.5f, graph.transform.localScale.y);
		Assert.Equal(2f, points[0].transform.localScale.y);
	}

	[Fact]
	public void GradientTintsTheMeshAndTheInputFieldGrowsWithItsText()
	{
		var gradient = Ui("label").AddComponent<Image>().gameObject.AddComponent<cGradient>();
		gradient.From = Color.red;
		gradient.To = new Color(0f, 0f, 1f);
		gradient.Direction = cGradient.eDirectionType.BottomToTop;
		var mesh = new VertexHelper();
		// A 100x100 quad with white, half-transparent vertices, as two triangles (six vertices in
		// the stream).
		var corners = new[] { new Vector3(-50f, -50f), new Vector3(-50f, 50f), new Vector3(50f, 50f), new Vector3(50f, -50f) };
		foreach (Vector3 corner in corners) mesh.AddVert(corner, new Color32(255, 255, 255, 128), Vector2.zero);
		mesh.AddTriangle(0, 1, 2);
		mesh.AddTriangle(2, 3, 0);
		gradient.ModifyMesh(mesh);
		var vertices = new List<UIVertex>();
		mesh.GetUIVertexStream(vertices);
		// Bottom-to-top puts `From` (red) on the lower vertices and `To` (blue) on the upper ones,
		// and keeps the vertex alpha of 128.
		Assert.All(vertices, v => Assert.Equal(v.position.y < 0f ? new Color32(255, 0, 0, 128) : new Color32(0, 0, 255, 128), v.color));

		var field = Ui("field");
		field.SetActive(false);
		field.AddComponent<InputField>();
		((RectTransform)field.transform).sizeDelta = new Vector2(200f, 60f);
		// The child named `TextCalc` is the text the adjuster measures. It is 20 lower than the
		// 60-high field.
		var measure = Ui("TextCalc", field.transform).AddComponent<Text>();
		measure.rectTransform.sizeDelta = new Vector2(200f, 40f);
		var adjuster = field.AddComponent<cInputFieldAdjuster>();
		field.SetActive(true);
		field.GetComponent<InputField>().text = "1\n2\n3\n4\n5";
		adjuster.AdjustHeight();
		// Five lines make the field the measured text height plus that 20 (60 − 40), which is
		// taller than its 60. `ResetHeight` brings it back to 60.
		Assert.Equal(measure.preferredHeight + 20f, ((RectTransform)field.transform).sizeDelta.y);
		Assert.True(((RectTransform)field.transform).sizeDelta.y > 60f);
		adjuster.ResetHeight();
		Assert.Equal(60f, ((RectTransform)field.transform).sizeDelta.y);
	}
}
