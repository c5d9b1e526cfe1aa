/*
 * Fills one home-screen row for a character: icon and name come from character data, and the
 * latest message, its time and an unread badge come from a home entry. The message text is chosen
 * by mode, type and speaker, cut after two lines, and colored by who sent it. lastTimeValue keeps
 * the raw message time.
 */
using Library.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/Home/HomeEntryPane")]
public class cHomeEntryPane : cMonoBehaviourEx
{
    private const int MessageMaxLineCount = 2;

    public Image faceIcon;
    public Text charName;
    public cText lastMessage;
    public Text lastTime;
    public cBadge unreadCount;
    public Button showInfoBtn;

    /// <summary>
    /// キャラクターID
    /// </summary>
    public int charId { get; private set; }

    /// <summary>
    /// 最終メッセージ日時
    /// </summary>
    public DateTime lastTimeValue { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // -1 marks no character yet, so the first SetEntry loads the character unless the entry
        // also has -1.
        this.charId = -1;
    }

    /// <summary>
    /// キャラクターを設定する
    /// </summary>
    /// <param name="charId"></param>
    public void SetCharacter(int charId)
    {
        var charData = cSystem.VIPGameMgr.GetCharacterData(charId);
        if (charData == null)
        {
            Log.Error("invalid charId: " + charId);
            return;
        }
        // On an invalid id the previous character and display are kept.
        this.charId = charData.CharId;
        this.charName.text = charData.Name;
        this.faceIcon.sprite = VIP.GetSprite(cSystem.ObjPoolMgr, ResourcePath.Create(charData.HomeIconPath));
    }

    /// <summary>
    /// エントリを設定する
    /// </summary>
    /// <param name="entry"></param>
    public void SetEntry(VIP.HomeEntry entry)
    {
        if (entry.charId != this.charId)
        {
            SetCharacter(entry.charId);
        }

        // Cleared first, so an entry without a message shows empty text, no time and the given
        // unread count.
        ClearEntry();

        if (entry.lastMessage != null)
        {
            this.lastMessage.SetMessage(GetMessage(entry.lastMessage), true);
            SetMessageStype(entry.lastMessage, this.lastMessage);
            AbridgeTextByLine(this.lastMessage, MessageMaxLineCount);
            this.lastTime.text = VIP.TimeDisplay(entry.lastMessage.date);
            this.lastTimeValue = entry.lastMessage.date;
        }
        this.unreadCount.SetValue(entry.unreadCount);
    }

    /// <summary>
    /// 表示をクリアする
    /// </summary>
    public void ClearEntry()
    {
        this.lastMessage.SetMessage(string.Empty, true);
        this.lastTime.text = string.Empty;
        this.lastTimeValue = new DateTime(1971, 1, 1);
        this.unreadCount.SetValue(0);
    }

    string GetMessage(StoredMessage message)
    {
        // Date mode wins over message type and always shows the date notice.
        if (message.mode == VIPNetworkAPI.MessageMode.Date)
        {
            var charData = cSystem.VIPGameMgr.GetCharacterData(this.charId);
            return Localize.S("in_date_message_format", charData.Name);
        }

        switch (message.type)
        {
            case StoredMessage.Type.Text:
                return message.body;

            case StoredMessage.Type.Stamp:
                switch (message.speaker)
                {
                    case StoredMessage.Speaker.Player:
                        return Localize.S("player_send_stamp");

                    case StoredMessage.Speaker.Character:
                        var charData = cSystem.VIPGameMgr.GetCharacterData(this.charId);
                        return Localize.S("character_send_stamp_format", charData.Name);

                    default:
                        Log.Error("unknown speaker: " + message.speaker);
                        return string.Empty;
                }

            case StoredMessage.Type.Present:
                var itemData = cSystem.VIPGameMgr.GetItemData(message.presentItemId);
                return Localize.S("player_send_present_format", itemData.Name);

            default:
                Log.Error("unknown type: " + message.type);
                return string.Empty;
        }
    }

    /// <summary>
    /// Cuts text at the maxLine-th newline when there are at least maxLine of them: for "a\nb\nc"
    /// with 2, IndexOf finds 1 then 3, and index 3 goes to VIP.AbridgeText; a single newline leaves
    /// the text whole.
    /// </summary>
    static void AbridgeTextByLine(cText textComp, int maxLine)
    {
        const char DelimiterCharacter = '\n';
        var message = textComp.Data.text;

        if (message.CountCharacter(DelimiterCharacter) >= maxLine)
        {
            var lastIndex = -1;
            for (var i = 0; i < maxLine; i++)
            {
                lastIndex = message.IndexOf(DelimiterCharacter, lastIndex + 1);
            }
            message = VIP.AbridgeText(message, lastIndex);
            textComp.SetMessage(message, true);
        }
    }

    /// <summary>
    /// メッセージの色
    /// </summary>
    /// <param name="message"></param>
    /// <param name="component"></param>
    static void SetMessageStype(StoredMessage message, cText component)
    {
        // Date-mode messages get a fixed custom color, player messages gray, others black.
        Color color = Color.black;
        if (message.mode == VIPNetworkAPI.MessageMode.Date)
        {
            color = new Color(1f, 0.627451f, 0.7058824f);
        }
        else if (message.speaker == StoredMessage.Speaker.Player)
        {
            color = Color.gray;
        }
        component.Data.color = color;
    }
}
