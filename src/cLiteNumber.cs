/*
 * Writes an integer into the required cText, using format as a string.Format pattern when it is
 * set (for example "{0} pts" with 5 gives "5 pts") and plain ToString otherwise.
 */
using UnityEngine;

[DisallowMultipleComponent, RequireComponent(typeof(cText)), AddComponentMenu("Scripts/VIP/LiteNumber")]
public class cLiteNumber : cMonoBehaviourEx {
	public string format;
	private cText _textComp;
	private cText textComp { get { if(_textComp == null) { _textComp = GetComponent<cText>(); } return _textComp; } }

	public void SetIntValue(int value) {
		string s;
		if(string.IsNullOrEmpty(format)) {
			s = value.ToString();
		} else {
			s = string.Format(format, value);
		}
		textComp.SetMessage(s);
	}
}
