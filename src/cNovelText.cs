/*
 * Typewriter text. AddText appends word-replaced, hyphenated text to a buffer, and Update reveals
 * it one character per textSpeed seconds by advancing activePosition and redrawing the prefix.
 * Text beyond MaxLine lines is cut off and handed back to the caller. ShowFullText jumps to the
 * end, and ClearText resets the buffer, position, timer and recorded line feeds.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(cText))]
[DisallowMultipleComponent]
public class cNovelText : cMonoBehaviourEx
{
	private cText textComp;
	private string text;
	private int activePosition;
	private float nextTime;
	private Dictionary<string, string> wordMap = new Dictionary<string, string>();
	private float textSpeed = 0.01f;
	public int MaxLine = 4;
	private List<int> lineFeeds = new List<int>();

	protected override void Awake()
	{
		base.Awake();
		textComp = GetComponent<cText>();
	}

	protected override void Start()
	{
		base.Start();
		ClearText();
	}

	protected override void Update()
	{
		var redraw = false;
		var curTime = Time.time;
		while (!EndOfText() && curTime >= nextTime) {
			// Newlines inserted by hyphenation cost no time, while those from AddLineFeed,
			// recorded in lineFeeds, wait one step like characters. If a frame is late, several
			// characters are revealed in that one frame.
			var newLine = text[activePosition] == '\n' && lineFeeds.IndexOf(activePosition) < 0;
			activePosition++;
			redraw = true;
			if (!newLine) {
				nextTime += textSpeed;
			}
		}
		if (redraw) {
			textComp.SetMessage(text.Substring(0, activePosition), true);
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus) {
			// On resume the timer restarts from now, so time spent paused is not revealed all at
			// once.
			nextTime = Time.time + textSpeed;
		}
	}

	public string AddText(string newText, out bool added)
	{
		newText = ReplaceWords(newText);

		var old = text;

		text += newText;
		text = HyphenationJpn.GetFormatedText(text, textComp.Data);

		var textLength = text.Length;
		var lineCount = 0;
		for (int i = 0; i < textLength; i++) {
			if (text[i] == '\n') {
				lineCount++;
				// On the MaxLine-th newline, the text before it is kept and everything after it is
				// returned; with MaxLine 4, four lines are kept.
				if (lineCount >= MaxLine) {
					var rest = text.Substring(i + 1, text.Length - (i + 1));
					text = text.Substring(0, i);

					// added is false when the kept text is no longer than the old text without its
					// trailing newlines, meaning none of the new text fit.
					added = text.Length > old.TrimEnd('\n').Length;
					nextTime = Time.time + textSpeed;
					return rest;
				}
			}
		}

		nextTime = Time.time + textSpeed;
		added = true;
		return null;
	}

	public void AddLineFeed()
	{
		// The index of this newline is recorded so that Update treats it as a timed character.
		lineFeeds.Add(text.Length);
		text += '\n';
	}

	public void ClearText()
	{
		text = string.Empty;
		textComp.SetMessage(string.Empty, true);
		activePosition = 0;
		nextTime = 0;
		lineFeeds.Clear();
	}

	public void SetTextSpeed(float speed)
	{
		textSpeed = speed;
	}

	public void RegisterWordMap(string from, string to)
	{
		wordMap[from] = to;
	}

	public string ReplaceWords(string value)
	{
		foreach (var n in wordMap) {
			value = value.Replace(n.Key, n.Value);
		}
		return value;
	}

	public bool EndOfText()
	{
		return activePosition >= text.Length;
	}

	public void ShowFullText()
	{
		if (!EndOfText()) {
			textComp.SetMessage(text, true);
			activePosition = text.Length;
			nextTime = 0;
		}
	}
}
