/*
 * Keeps an InputField's text corrected. Every change is passed through VIP.CorrectText, and when
 * editing ends the text is also trimmed and Unicode-normalized.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 入力された文字列を適切な文字列に修正する
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(InputField))]
public class cInputCorrect : MonoBehaviour 
{
    private InputField inputField;

    /// <summary>
    /// InputFieldののイベント登録
    /// </summary>
    public void Awake()
    {
        inputField = GetComponent<InputField>();
        inputField.onValueChanged.AddListener(OnValueChanged);
        inputField.onEndEdit.AddListener(OnEndEdit);
    }

	/// <summary>
    /// InputFieldの値の変更時
	/// </summary>
	private void OnValueChanged(string a)
    {
        inputField.text = VIP.CorrectText(inputField.text);
    }
	
	/// <summary>
	/// InputFieldを編集し終えた時
	/// </summary>
	private void OnEndEdit(string a)
	{
		// Normalize with no argument uses form C, so composed and decomposed forms of the same
		// character become one.
		inputField.text = VIP.CorrectText(inputField.text).Trim().Normalize();
    }
}
