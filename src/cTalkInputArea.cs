/*
 * Manages the talk input bar: its layout, the character limit and the submit behaviour depend on
 * the date state, and unsent text is kept in save data for each talk character. Text is saved on
 * destroy and on pause, then loaded on start and on resume, and a stored entry is deleted once it
 * has been loaded, so each stored text is restored only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class cTalkInputArea : cMonoBehaviourEx
{
    const int TextLimitByNormal = 128;
    const int TextLimitByDate = 32;

    const string MemorizedTextKeyFormat = "TalkInputTextMemory_{0}";

    public Button dateButton;
    public Image dateButtonImage;
    public Button presentButton;
    public Button stampButton;
    public InputField textInputField;
    public Button submitButton;

    protected override void Awake()
    {
        base.Awake();
        // Starts in the no-date layout, with every button shown and the normal limit, until the
        // scene reports a real state.
        OnDateStateChanged(cTalkUtils.TALK_DATE_STATE_NONE);

    }

    protected override void Start()
    {
        base.Start();
        LoadText();
    }

    protected override void OnDestroy()
    {
        SaveText();
        base.OnDestroy();
    }

    /// <summary>
    /// On resume the text is reloaded, and the value captured after loading is assigned again two
    /// frames later, so whatever changes the field during those frames is replaced by it.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveText();
        }
        else
        {
            LoadText();
            var text = textInputField.text;
            StartCoroutine(Utils.DelayForFrame(2, () =>
            {
                textInputField.text = text;
            }));
        }
    }

    public void OnDateStateChanged(int dateState)
    {
        Log.Info("OnDateStateChanged:" + dateState);
        Color c;
        // The date button is grey while a date can be requested (state NONE) and pink in every
        // other state.
        if (cTalkUtils.IsDateRequestable(dateState))
        {
            c = Utils.CreateIntColor(156, 156, 156, 255);
        }
        else
        {
            c = Utils.CreateIntColor(255, 160, 180, 255);
        }
        dateButtonImage.color = c;

        // Removed first so that repeated state changes never register the handler twice; it is
        // added back only in date display mode.
        textInputField.onEndEdit.RemoveListener(InputOnEndEdit);
        // In date display (states 4 and 5) the buttons are hidden and the field stretches to
        // 15-unit insets with a 32-character limit. Finishing an edit then sends the text straight
        // away, because the submit button is hidden.
        if (cTalkUtils.IsDateDisplay(dateState))
        {
            dateButton.SafeSetActivate(false);
            presentButton.SafeSetActivate(false);
            stampButton.SafeSetActivate(false);
            submitButton.SafeSetActivate(false);
            SetLeft(textInputField, 15);
            SetRight(textInputField, 15);
            textInputField.characterLimit = TextLimitByDate;
            textInputField.onEndEdit.AddListener(InputOnEndEdit);
        }
        else
        {
            dateButton.SafeSetActivate(true);
            presentButton.SafeSetActivate(true);
            stampButton.SafeSetActivate(true);
            submitButton.SafeSetActivate(true);
            SetLeft(textInputField, 245);
            SetRight(textInputField, 105);
            textInputField.characterLimit = TextLimitByNormal;
        }
    }

    static void SetLeft(MonoBehaviour behaviour, float left)
    {
        var tf = behaviour.transform as RectTransform;
        tf.offsetMin = new Vector2(left, tf.offsetMin.y);
    }

    static void SetRight(MonoBehaviour behaviour, float right)
    {
        var tf = behaviour.transform as RectTransform;
        // `offsetMax` is measured from the top-right anchor, so a right inset of 105 is stored as
        // -105.
        tf.offsetMax = new Vector2(-right, tf.offsetMax.y);
    }

    void InputOnEndEdit(string text)
    {
        var scene = cSystem.SceneCtrl.Scene as cSceneTalk;
        if (scene != null)
        {
            scene.SendText();
        }
    }

    /// <summary>
    /// Key for each talk character; for a character id of 12 it is "TalkInputTextMemory_12".
    /// </summary>
    static string GetMemorizedTextKey()
    {
        return string.Format(MemorizedTextKeyFormat, cSystem.VIPSystemMgr.talkCharId);
    }

    /// <summary>
    /// Empty text is not saved, and that leaves any previously stored text untouched.
    /// </summary>
    void SaveText()
    {
        var memorizeText = textInputField.text;
        if (!string.IsNullOrEmpty(memorizeText))
        {
            string key = GetMemorizedTextKey();
            Utils.SaveSystemTransaction(save =>
            {
                save.SetExtraData(key, memorizeText);
            }, true);
        }
    }

    void LoadText()
    {
        var key = GetMemorizedTextKey();
        var memory = cSystem.PrefMgr.SaveData.GetStringExtraData(key, null);
        if (!string.IsNullOrEmpty(memory))
        {
            textInputField.text = memory;
            Utils.SaveSystemTransaction(save =>
            {
                save.RemoveExtraData(key);
            }, true);
        }
    }
}
