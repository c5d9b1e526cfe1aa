using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the message of the UI Text beside it.
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/cText")]
[RequireComponent(typeof(Text))]
public class cText : cMonoBehaviourEx
{
	Text m_Text;

	/// The UI Text this component writes to.
	public Text Data { get { return m_Text ? m_Text : (m_Text = GetComponent<Text>()); } }

	public void SetMessage(string message)
	{
		SetMessage(message, false);
	}

	/// <summary>
	/// With withLinefeed, an escaped "\n" in the message becomes a line feed.
	/// </summary>
	public void SetMessage(string message, bool withLinefeed)
	{
		if (message != null && withLinefeed) message = message.Replace("\\n", "\n");
		Data.text = message;
	}

	public void SetMessage(int value)
	{
		SetMessage(value.ToString());
	}
}
