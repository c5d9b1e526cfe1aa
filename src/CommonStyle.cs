/*
 * Static UI styling helpers: tint an input field or a child image light red to flag it, or white
 * to clear the flag, and grey out a disabled button.
 */
using UnityEngine;
using UnityEngine.UI;


public static class CommonStyle
{
	public static void SetAttensionMode(InputField field, bool attension)
	{
		field.GetComponent<Image>().color = GetAttensionColor(attension);
	}

	public static void SetAttensionMode(GameObject go, bool attension)
	{
		go.GetComponentInChildren<Image>().color = GetAttensionColor(attension);
	}

	private static Color GetAttensionColor(bool attension)
	{
		return attension ? new Color(1f, 0.5f, 0.5f, 1f) : Color.white;
	}

	public static void DisableMoreButton(Button button)
	{
		button.interactable = false;
		Text text = button.GetComponentInChildren<Text>();
		if (text != null) {
			text.color = new Color(0.9f, 0.9f, 0.9f);
			// The first Text child must also carry a cOutline component, otherwise GetComponent
			// returns null and setting effectColor throws.
			text.GetComponent<cOutline>().effectColor = new Color(0.7f, 0.7f, 0.7f);
		}
	}
}
