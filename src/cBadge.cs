using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バッジUI
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/Badge")]
public class cBadge : cMonoBehaviourEx
{
    Text _textComponent;
    Text textComponent
    {
        get
        {
            // The Text is looked up on first use and then cached; a hidden badge (value 0 first)
            // still finds it.
            if (_textComponent == null)
            {
                _textComponent = GetComponentInChildren<Text>(true);
            }
            return _textComponent;
        }
    }

    /// <param name="value">
    /// value が0より大きい場合だけ表示する
    /// </param>
    public void SetValue(int value)
    {
        // Zero or a negative value hides the badge. 1 to 99 shows the number, and 100 or more
        // shows an ellipsis so the text never exceeds two digits, e.g. 150 shows "…".
        if (value > 0)
        {
            if (value < 100)
            {
                textComponent.text = value.ToString();
            }
            else
            {
                textComponent.text = "…";
            }
            this.SafeSetActivate(true);
        }
        else
        {
            this.SafeSetActivate(false);
        }
    }
}
