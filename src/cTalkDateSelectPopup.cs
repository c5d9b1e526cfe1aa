/*
 * Drives a popup that lets the player pick a background area from a dropdown filled with the names
 * in the background master data. The dropdown's index is mapped back onto that same data list, so
 * `GetArea` returns the resource path of the chosen entry. The other methods switch the area
 * selector and the sub-message on or off and move the main message to suit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(cPopupCustom))]
public class cTalkDateSelectPopup : cMonoBehaviourEx
{
    public GameObject areaSelect;
    public GameObject message;
    public cText subMessage;

    /// <summary>
    /// Found among the children, inactive ones included, and filled in `Awake`; its option order
    /// matches the master data order, which `GetBackground` relies on.
    /// </summary>
    Dropdown dropdown;

    public cPopupCustom popupCustom { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        popupCustom = GetComponent<cPopupCustom>();
        dropdown = GetComponentInChildren<Dropdown>(true);
        // Clears any options set in the editor so that each option index lines up with the master
        // data index.
        dropdown.options.Clear();
        foreach (var data in cSystem.VIPGameMgr.GetBackgroundMaster().Data)
        {
            dropdown.options.Add(new Dropdown.OptionData { text = data.Name });
        }
        // The caption is set by hand because the option list was rebuilt, and it shows the entry
        // for the current dropdown value.
        dropdown.captionText.text = GetBackground().Name;
    }

    public void ShowAreaSelect(bool s)
    {
        if (s)
        {
            areaSelect.SafeSetActivate(true);
            // With the area selector shown the message sits higher (160) than without it (100).
            message.SetAnchoredPositionY(160);
        }
        else
        {
            areaSelect.SafeSetActivate(false);
            message.SetAnchoredPositionY(100);
        }
    }

    public void SetSubMessage(string message)
    {
        subMessage.SafeSetActivate(true);
        subMessage.SetMessage(message, true);
    }

    public void DisableSubMessage()
    {
        subMessage.SafeSetActivate(false);
    }

    /// <summary>
    /// Clamps the dropdown index into the data range; for example a value of 7 with 5 entries reads
    /// entry 4. At least one background entry must exist.
    /// </summary>
    cBackgroundMasterSetting.BackgroundMaster GetBackground()
    {
        int value = dropdown.value;
        var datas = cSystem.VIPGameMgr.GetBackgroundMaster().Data;
        return datas[Mathf.Clamp(value, 0, datas.Count - 1)];
    }

    public string GetArea()
    {
        return GetBackground().ResourcePath;
    }
}
