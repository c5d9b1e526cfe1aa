/*
 * Drives the adventure presentation, including the text windows, characters, objects, background,
 * choices, fades, wipes and audio, and reports progress to the script through onEvent as an
 * ADV.Event with an int argument. Text flows from AddText into the active window's novelText, and
 * any part that does not fit is held in overflowText. Update watches for the end of the displayed
 * text, then either reports EndOfText or waits for a click that pages in the held text. OnClick's
 * behaviour depends on the current touch mode. Images, prefabs and audio are requested from the
 * iADVResourceLoader, and each callback reports CompleteResource or FailedResource.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

[DisallowMultipleComponent]
[RequireComponent(typeof(iADVResourceLoader))]
// Starts before the scenes that use it, so their ReadyToStart changes the defaults Start sets.
[DefaultExecutionOrder(-1)]
public class cADVController : cMonoBehaviourEx
{
	public enum MessageWindowType
	{
		Adventure = 0,
		Novel = 1,
	}

	/// <summary>
	/// None: a click only speeds up the text. Auto: a click shows the held overflow text. Manual: a
	/// click reports EndOfTouch.
	/// </summary>
	private enum NotifyForTouch
	{
		None = 0,
		Auto = 1,
		Manual = 2,
	}

	[Serializable]
	public class EventCallback : UnityEvent<ADV.Event, int> { }

	public RectTransform	shakeRoot;
	public cFade			fade;
	public cUpDownWipe		upDownWipe;
	public cNovelTextWindow[]	textWindows;
	public cNovelSelect		novelSelect;
	public cNovelSpriteController		spriteController;
	[SerializeField]
	public EventCallback onEvent;
	public cNovelBackLog	backLog;

	
	private iADVResourceLoader	resourceLoader;
	private NotifyForTouch						notifyForTouch;
	private bool						notifyForText;
	/// <summary>
	/// Text that did not fit on the page. It builds up across AddText calls and is null when
	/// nothing is held.
	/// </summary>
	private string						overflowText;
	/// <summary>
	/// Set by CallForTouch and cleared by the next AddText, which then starts on an empty page if
	/// the first attempt did not reach the end.
	/// </summary>
	private bool						usedCallForTouch;
	/// <summary>
	/// While true, Update forces the whole page out each frame. SetNotifyForTouch and ShowSelect
	/// clear it.
	/// </summary>
	private bool						fastTextOnPage;
	/// <summary>
	/// Port returned by the audio manager for the current BGM. The value is -1 when no BGM is set.
	/// </summary>
	private int							bgmPlayPort;
	
	private cNovelTextWindow	textWindow;

	/// <summary>
	/// These are null until a window is chosen. AddText, ClearText and most other text methods use
	/// them without a check, so SetActiveMessageWindow must have found windows first.
	/// </summary>
	private GameObject					namePane				{ get { return (textWindow != null) ? textWindow.namePane : null; } }
	private cNovelText					novelText				{ get { return (textWindow != null) ? textWindow.novelText : null; } }
	private GameObject					touchSuggestion			{ get { return (textWindow != null) ? textWindow.touchSuggestion : null; } }



	protected override void Awake()
	{
		base.Awake();
		this.resourceLoader = base.GetComponent<iADVResourceLoader>();
	}
	protected override void Start()
	{
		base.Start();
		this.notifyForTouch = NotifyForTouch.None;
		this.notifyForText = false;
		this.overflowText = null;
		this.fastTextOnPage = false;
		this.bgmPlayPort = -1;

		this.SetActiveMessageWindow(MessageWindowType.Novel);
	}
	protected override void Update()
	{
		base.Update();

		// Once a click has set fastTextOnPage, the page is completed here rather than typed out.
		if (this.fastTextOnPage && !this.novelText.EndOfText())
		{
			this.novelText.ShowFullText();
		}

		// notifyForText is armed by AddText and fires once. When nothing is held, the script gets
		// EndOfText. Otherwise the touch hint is shown, and the click handled in OnClick pages in
		// the rest.
		if (this.notifyForText && this.novelText.EndOfText())
		{
			this.notifyForText = false;

			if (string.IsNullOrEmpty(this.overflowText))
			{
				this.onEvent.Invoke(ADV.Event.EndOfText, 0);
			}
			else
			{
				this.SetNotifyForTouch(NotifyForTouch.Auto);
			}
		}
	}



	/// <summary>
	/// textWindows must be ordered as MessageWindowType, with Adventure at 0 and Novel at 1. Only
	/// the chosen window is activated, and its name pane, text and touch hint are reset. With no
	/// windows, textWindow keeps its earlier value.
	/// </summary>
	public void SetActiveMessageWindow(MessageWindowType type)
	{
		if (this.textWindows != null && this.textWindows.Length > 0)
		{
			this.textWindow = this.textWindows[(int)type];

			foreach (var window in this.textWindows)
			{
				window.SafeSetActivate((window == this.textWindow));
			}
		}

		if (this.namePane != null)
		{
			this.namePane.SafeSetActivate(false);
		}
		if (this.novelText != null)
		{
			this.novelText.ClearText();
		}
		if (this.touchSuggestion != null)
		{
			this.touchSuggestion.SafeSetActivate(false);
		}
	}
	public cNovelTextWindow GetActivateMessageWindow()
	{
		return this.textWindow;
	}


	public void OnClick()
	{
		switch (this.notifyForTouch)
		{
			case NotifyForTouch.None:
			{
				// In None mode a click during typing switches to fast text and plays a click
				// sound. A click after the text ends, or a second click, does nothing.
				if (!this.novelText.EndOfText() && !this.fastTextOnPage)
				{
					CommonResource.PlayClick();
					this.fastTextOnPage = true;
				}
				break;
			}
			case NotifyForTouch.Auto:
			{
				CommonResource.PlayClick();
				this.SetNotifyForTouch(NotifyForTouch.None);
				this.ClearText();
				// PullOverflowText runs before AddText's body and empties overflowText, so any
				// text that still does not fit is stored fresh instead of being appended to
				// itself.
				this.AddText(this.PullOverflowText());
				break;
			}
			case NotifyForTouch.Manual:
			{
				CommonResource.PlayClick();
				this.SetNotifyForTouch(NotifyForTouch.None);
				this.onEvent.Invoke(ADV.Event.EndOfTouch, 0);
				break;
			}
		}
	}
	public void AddText(string text)
	{				
		var endof = false;
		// Returns the part that did not fit, and endof is written by novelText.
		var overflow = this.novelText.AddText(text, out endof);
		// After CallForTouch, a first add that does not report endof is redone on a cleared page,
		// which also starts a new backlog page.
		if (!endof && this.usedCallForTouch)
		{
			this.ClearText();
			overflow = this.novelText.AddText(text, out endof);
		}
		this.usedCallForTouch = false;
		this.PutOverflowText(overflow);
		// Lets Update report the end of this text or switch to waiting for a page click.
		this.notifyForText = true;				

		this.textWindow.Show();


		if (this.backLog != null)
		{
			// The backlog always receives the whole string, even when part of it is held for the
			// next page, with its words replaced as on the page.
			this.backLog.AddText(this.novelText.ReplaceWords(text));
		}
	}
	public void AddLineFeed()
	{
		this.novelText.AddLineFeed();

		if (this.backLog != null)
		{
			this.backLog.AddNewLine();
		}
	}
	public void ClearText()
	{
		// Besides emptying the text, this hides the window and opens a new backlog page. Paging
		// from overflow therefore also pages the backlog.
		this.novelText.ClearText();
		this.textWindow.Hide();
	
		
		if (this.backLog != null)
		{
			this.backLog.AddNewPage();
		}
	}
	public void SetTextSpeed(float speed)
	{
		this.novelText.SetTextSpeed(speed);
	}
	public void SetNameTag(string name)
	{
		// The true argument also finds the Text while the name pane is hidden, so a name can be
		// set before it is shown.
		this.namePane.GetComponentInChildren<Text>(true).text = name;
	}
	public void SetNameVisible(bool s)
	{
		this.namePane.SafeSetActivate(s);

		if (this.backLog != null)
		{
			// A hidden name is logged as an empty string. When shown, the pane has just been
			// activated, so the plain lookup finds its Text.
			this.backLog.AddName(!s ? string.Empty : this.namePane.GetComponentInChildren<Text>().text);
		}
	}
	/// <summary>
	/// Manual mode shows the touch hint, and the next click reports EndOfTouch instead of changing
	/// the text.
	/// </summary>
	public void CallForTouch()
	{
		this.SetNotifyForTouch(NotifyForTouch.Manual);
		this.usedCallForTouch = true;
	}
	/// <summary>
	/// EndOfTime is sent through onEvent once the given number of seconds has passed. The coroutine
	/// runs on this component.
	/// </summary>
	public void CallForTime(float second)
	{
		StartCoroutine(Utils.DelayForSecond(second, () =>
		{
			this.onEvent.Invoke(ADV.Event.EndOfTime, 0);
		}));
	}

	

	/// <summary>
	/// The load is asynchronous. The character is placed with its face and effect only when the
	/// prefab arrives, and the script learns the outcome through the resource events.
	/// </summary>
	public void ShowCharacter(string filename, int faceNo, ADV.StandPosition position, ADV.CharEffect effect)
	{
		this.resourceLoader.LoadPrefab(filename, (prefab) =>
		{
			if (prefab != null)
			{
				var sprite = this.spriteController.SetCharacter(prefab, position, faceNo);
				sprite.sourceName = filename;
				sprite.SetCharEffect(effect);

				this.onEvent.Invoke(ADV.Event.CompleteResource, 0);
			}
			else
			{
				this.onEvent.Invoke(ADV.Event.FailedResource, 0);
			}
		});
	}
	public void RemoveCharacter(ADV.StandPosition position)
	{
		this.spriteController.RemoveCharacter(position);
	}
	/// <summary>
	/// A missing character only logs a warning, so scripts are not stopped by it.
	/// </summary>
	public void SetFace(int faceNo, ADV.StandPosition position)
	{
		var sprite = this.spriteController.GetCharacter(position, true);
		if (sprite == null)
		{
			Log.Warn("no character:" + position);
			return;
		}
		sprite.SetFace(faceNo);
	}

	

	/// <summary>
	/// position is given in virtual screen coordinates for the object's top-left corner and
	/// converted by ToGamePosition using the sprite's size. scale is applied to both axes.
	/// </summary>
	public void ShowObject(string filename, Vector2 position, float rotation, float scale, int priority)
	{
		this.resourceLoader.LoadImage(filename, (sprite) =>
		{
			if (sprite != null)
			{
				var ns = this.spriteController.AddObject(sprite, priority);
				ns.sourceName = filename;

				var trans = ns.gameObject.transform as RectTransform;
				trans.anchoredPosition	= ToGamePosition(position, ns.size);
				trans.SetLocalAngleZ(rotation);
				trans.SetLocalScaleX(scale);
				trans.SetLocalScaleY(scale);

				this.onEvent.Invoke(ADV.Event.CompleteResource, 0);
			}
			else
			{
				this.onEvent.Invoke(ADV.Event.FailedResource, 0);
			}
		});
	}
	public void RemoveObject(string filename)
	{
		this.spriteController.RemoveSprites(filename);
	}
	public void RemoveAllObject()
	{
		this.spriteController.RemoveAllObject();
	}
	/// <summary>
	/// Moves every sprite whose sourceName matches filename, converting each target with that
	/// sprite's own size.
	/// </summary>
	public void MoveObjectTo(string filename, Vector2 position, float second)
	{
		foreach (var sprite in this.spriteController.GetSprites(filename))
		{
			sprite.MoveTo(ToGamePosition(position, sprite.size), second);
		}
	}
	public void RotateObjectTo(string filename, float rotation, float second)
	{
		foreach (var sprite in this.spriteController.GetSprites(filename))
		{
			sprite.RotateTo(rotation, second);
		}
	}
	public void ScaleObjectTo(string filename, float scale, float second)
	{
		foreach (var sprite in this.spriteController.GetSprites(filename))
		{
			sprite.ScaleTo(scale, second);
		}
	}


	public void ShowBackground(string filename)
	{
		this.resourceLoader.LoadImage(filename, (sprite) =>
		{
			if (sprite != null)
			{
				var ns = this.spriteController.SetBackground(sprite, Color.white);
				ns.sourceName = filename;

				this.onEvent.Invoke(ADV.Event.CompleteResource, 0);
			}
			else
			{
				this.onEvent.Invoke(ADV.Event.FailedResource, 0);
			}
		});
	}
	/// <summary>
	/// Completes at once and sends no resource event. The colour's string form becomes the
	/// background's sourceName.
	/// </summary>
	public void ShowBackgroundColor(Color color)
	{
		var ns = this.spriteController.SetBackground(null, color);
		ns.sourceName = color.ToString();
	}
	public void RemoveBackground()
	{
		this.spriteController.RemoveBackground();
	}



	public void ShowSelect(string[] items)
	{
		// Fast text is cleared so a click meant for the choice does not carry over.
		this.fastTextOnPage = false;

		this.novelSelect.ShowSelect(items, (no) =>
		{
			// no is the index into items, and the same index picks the text recorded in the
			// backlog.
			this.onEvent.Invoke(ADV.Event.EndOfSelect, no);

			if (this.backLog != null)
			{
				this.backLog.AddSelected(items[no]);
			}
		});
	}
	public void FadeIn(Color color, float second)
	{
		this.fade.FadeColor = color;
		this.fade._fTime = second;
		this.fade.FadeIn();
	}
	public void FadeOut(Color color, float second)
	{
		this.fade.FadeColor = color;
		this.fade._fTime = second;
		this.fade.FadeOut();
	}
	/// <summary>
	/// Each update moves shakeRoot to a random offset of up to 10 units on each axis. The end
	/// callback returns it to (0, 0).
	/// </summary>
	public void ShakeScreen(float second)
	{
		StartCoroutine(Utils.UpdateForSecond(second, (f) =>
		{
			var dist = 10f;
			var x = cSystem.GetRandom(-dist, dist);
			var y = cSystem.GetRandom(-dist, dist);
			this.shakeRoot.anchoredPosition = new Vector2(x, y);
		},
		() =>
		{
			this.shakeRoot.anchoredPosition = new Vector2(0f, 0f);
		}));
	}
	public void UpDownWipeOpen(float second)
	{
		this.upDownWipe.WipeOpen(second);
	}
	public void UpDownWipeClose(float second)
	{
		this.upDownWipe.WipeClose(second);
	}

	
	public void ShowEffect(ADV.Effect effect, ADV.StandPosition position)
	{		
		var character = this.spriteController.GetCharacter(position, true);
		if (character == null)
		{
			Log.Warn("no character:" + position);
			return;
		}
		character.SetEffect(effect);
	}
	public void RemoveEffect(ADV.Effect effect, ADV.StandPosition position)
	{
		// With All, the effect is removed from every character. A single position that is empty is
		// skipped without a warning.
		if (position == ADV.StandPosition.All)
		{
			var characters = this.spriteController.GetAllCharacter();
			foreach (var c in characters)
			{
				c.RemoveEffect(effect);
			}
		}
		else
		{
			var character = this.spriteController.GetCharacter(position, false);
			if (character == null)
			{
				return;
			}
			character.RemoveEffect(effect);
		}
	}
	public void PlayBgm(string filename)
	{
		// The current BGM is stopped before the new one loads, so failed loads leave silence.
		this.StopBgm();

		this.resourceLoader.LoadAudio(filename, (name) =>
		{
			if (name != null)
			{
				this.bgmPlayPort = cSystem.AudioMgr.Play(name, 0f);
				this.onEvent.Invoke(ADV.Event.CompleteResource, 0);
			}
			else
			{
				this.onEvent.Invoke(ADV.Event.FailedResource, 0);
			}
		});
	}
	public void StopBgm()
	{
		cSystem.AudioMgr.Stop(this.bgmPlayPort);
		this.bgmPlayPort = -1;
	}
	/// <summary>
	/// The play port is not kept, so a sound effect cannot be stopped through this controller.
	/// </summary>
	public void PlaySe(string filename)
	{
		this.resourceLoader.LoadAudio(filename, (name) =>
		{
			if (name != null)
			{
				cSystem.AudioMgr.Play(name, 0f);
				this.onEvent.Invoke(ADV.Event.CompleteResource, 0);
			}
			else
			{
				this.onEvent.Invoke(ADV.Event.FailedResource, 0);
			}
		});
	}

	public void vibrate()
	{
		Handheld.Vibrate();
	}
	

	

	/// <summary>
	/// Turns a top-left-origin, y-down position of an object's corner into the position of its
	/// centre relative to the virtual screen's centre, with y pointing up. For example, from (0,0)
	/// with size (100,200): x = -360 + 0 + 50 = -310 and y = 1280 - 640 - 0 - 100 = 540.
	/// </summary>
	public static Vector2 ToGamePosition(Vector2 from, Vector2 size)
	{
		var screen = ADV.VirtualScreenSize;
		var x = -screen.x / 2f + from.x + size.x / 2f;
		var y = screen.y - screen.y / 2f - from.y - size.y / 2f;
		return new Vector2(x, y);
	}
	private void	SetNotifyForTouch(NotifyForTouch type)
	{
		this.notifyForTouch = type;
		// The touch hint is visible in both Auto and Manual modes, and every mode change also
		// drops fast text.
		this.touchSuggestion.SafeSetActivate(type != NotifyForTouch.None);
		this.fastTextOnPage = false;
	}
	private void	PutOverflowText(string s)
	{
		// With nothing held, the new value is stored as is, so a null overflow keeps the field
		// null.
		if (this.overflowText == null)
		{
			this.overflowText = s;
		}
		else
		{
			this.overflowText += s;
		}
	}
	private string	PullOverflowText()
	{
		var s = this.overflowText;
		this.overflowText = null;
		return s;
	}
}
