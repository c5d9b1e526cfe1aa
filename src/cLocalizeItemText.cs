/*
 * Localizes a UI Text. Localize remembers the text the component already had, blanks it, and asks
 * the localize manager for the string stored under the inspector key m_Property. A Success message
 * from cLocalizeManager writes the returned string into the Text. A Failed message restores the
 * remembered text.
 */
using UnityEngine;
using UnityEngine.UI;
using Library.Common;

[AddComponentMenu("Scripts/ManagerItem/LocalizeItemText")]
[RequireComponent(typeof(Text))]
/// <summary>
/// ローカライズアイテムテキスト
/// </summary>
public sealed class cLocalizeItemText : cLocalizeItem
{
    private Text m_LocalizeTarget;


    [SerializeField]
    /// <summary>
    /// ローカライズプロパティキー
    /// </summary>
    private string m_Property = string.Empty;

    /// <summary>
    /// 変換対象のテキスト
    /// </summary>
    private string m_Temporary = string.Empty;



    /// <summary>
    /// ローカライズのターゲット
    /// </summary>
    private Text LocalizeTarget
    {
        get
        {
            if (m_LocalizeTarget == null)
            {
                m_LocalizeTarget = GetComponent<Text>();
            }
            return m_LocalizeTarget;
        }
    }
    

    /// <summary>
    /// ローカライズ処理
    /// インターフェイスの実装
    /// ローカライズ対象のコンポーネントに、
    /// ローカライズ管理者に登録されているテキストを出力する。
    /// </summary>
    public override void Localize()
    {
        if (LocalizeTarget == null)
            return;


        if (cSystem.LocalizeMgr == null)
            return;

        // The original text is captured only while m_Temporary is empty, so repeated calls keep
        // the first non-empty text; for a Text showing "Start", a Failed reply puts "Start" back.
        if (string.IsNullOrEmpty(m_Temporary))
            m_Temporary = LocalizeTarget.text;

        // The text stays blank until the manager replies with Success or Failed.
        LocalizeTarget.text = string.Empty;

        cSystem.LocalizeMgr.Localize(this, m_Property);
    }


    /// <summary>
    /// サブジェクトから通知を受け取るメソッド
    /// </summary>
    /// <param name="subject">送信する側の実体(送られてきた側が参照する際には<cMonobehaviourEx>にキャストして使用する)</param>
    /// <returns>failing all notifies (return false), the subject stops notifying(返り値が失敗(false)の場合はSubject側の通知を停止する)</returns>
    public override bool Notify(cMonoBehaviourEx subject)
    {
        if ((subject && subject.SubjectData != null) && subject is cLocalizeManager)
        {
            for (int i = 0; i < subject.SubjectData.Count(); i++)
            {
                switch (subject.SubjectData[i].Command)
                {
                    case cnxDefine.eSendType.Success:
                        if (LocalizeTarget != null)
                        {
                            // An argument that is not a string leaves the text null.
                            LocalizeTarget.text = subject.SubjectData[i].Argument[0] as string;
                        }
                        break;

                    case cnxDefine.eSendType.Failed:
                        if (LocalizeTarget != null)
                        {
                            LocalizeTarget.text = m_Temporary;
                        }
                        break;
                }
            }
        }

        return base.Notify(subject);
    }
}
