/*
 * Shows one profile value as text, optionally shortened for display, and can also take a date that
 * is rendered as a birthday.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/Profile/ProfileItem")]
public class cProfileItem : MonoBehaviour
{
    [SerializeField]
    private Text textComp;

    [SerializeField]
    private bool isAbridgement;

    [SerializeField]
    private int abridgementLimit = 10;

    private string _textValue;
    private System.DateTime _dateValue;

    public string text
    {
        get
        {
            return this._textValue;
        }
        set
        {
            // The full value is kept, so the getter returns it even when the display is abridged.
            this._textValue = value;
            if (isAbridgement)
            {
                this.textComp.text = VIP.AbridgeText(value, abridgementLimit);
            }
            else
            {
                this.textComp.text = value;
            }
        }
    }

    public System.DateTime dateValue
    {
        get
        {
            return this._dateValue;
        }
        set
        {
            this._dateValue = value;
            // Goes through the text setter, so abridgement applies to the birthday text too.
            text = VIP.BirthdayDisplay(value);
        }
    }
}
