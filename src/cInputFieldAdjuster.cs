/*
 * Grows an input field to fit its text. Awake records the starting height and the gap between it
 * and the child "TextCalc". AdjustHeight copies the text into that child, measures it, adds the
 * gap back and never goes below the starting height.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(InputField))]
public class cInputFieldAdjuster : cMonoBehaviourEx
{
	private InputField inputField;

	private float baseHeight;
	private Text calcText;
	private float calcOffset;

	protected override void Awake()
	{
		base.Awake();

		inputField = GetComponent<InputField>();

		baseHeight = (transform as RectTransform).rect.height;

		calcText = transform.Find("TextCalc").GetComponent<Text>();
		// A 100 field whose measuring text is 80 high gives an offset of 20.
		calcOffset = baseHeight - (calcText.transform as RectTransform).rect.height;
	}

	public void ResetHeight()
	{
		(transform as RectTransform).SetSizeDeltaY(baseHeight);
	}

	public void AdjustHeight()
	{
		calcText.text = inputField.text;

		// With those numbers, text measuring 200 sets the height to max(100, 220) = 220.
		var height = Mathf.Max(baseHeight, calcText.preferredHeight + calcOffset);
		(transform as RectTransform).SetSizeDeltaY(height);
	}
}
