/*
 * Wraps an InputField for editing a profile string: EditValue shows and focuses the field with the
 * caret at the end, edits are corrected as typed, and ending the edit cleans the text and hides
 * the field again.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/Profile/ProfileTextItem")]
public class cProfileTextItem : cMonoBehaviourEx
{
    private InputField _inputField;

    private InputField inputField
    {
        get
        {
            if (this._inputField == null)
            {
                // Looked up lazily on first use, then cached.
                this._inputField = GetComponentInChildren<InputField>();
            }
            return this._inputField;
        }
    }

    public string text
    {
        get
        {
            return inputField.text;
        }
        set
        {
            inputField.text = value;
        }
    }

	public void EditValue()
	{
		CommonResource.PlayClick();

		// テキストボックスを表示
		inputField.GetComponent<Image>().enabled = true;
		inputField.interactable = true;
		inputField.ActivateInputField();
		StartCoroutine(
			Utils.DelayForNextFrame(() =>
			{
				// The caret is moved a frame later, after ActivateInputField has taken effect.
				inputField.MoveTextEnd(false);
            }));
	}

    public void OnValueChanged()
    {
        inputField.text = VIP.CorrectText(inputField.text);
    }

	public void OnEndEdit()
    {
		// On finish the text is corrected, trimmed and Unicode-normalized.
		inputField.text = VIP.CorrectText(inputField.text).Trim().Normalize();

		// テキストボックスを非表示
		StartCoroutine(Utils.DelayForNextFrame(() =>
		{
			// Only interactable is delayed a frame; the background image hides at once.
			inputField.interactable = false;
		}));
		inputField.GetComponent<Image>().enabled = false;
	}
}
