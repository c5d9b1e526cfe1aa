// Stand-in for the HyphenationJpn script (written fresh from its documented behaviour): nothing is laid out here, so no line breaks are inserted; the text goes to the Text beside it as it is.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HyphenationJpn : UIBehaviour
{
	[SerializeField] string m_Text = "";

	// Turns the line breaking off (it is never done here).
	public bool disableHyphenation;

	// The text shown; setting it sets the Text's text.
	public string text
	{
		get { return m_Text; }
		set
		{
			m_Text = value ?? "";
			Text t = GetComponent<Text>();
			t.text = GetFormatedText(m_Text, t);
		}
	}

	// The text with line breaks for the Text's width: here the text as it is.
	public static string GetFormatedText(string text, Text textComp) { return text; }
}
