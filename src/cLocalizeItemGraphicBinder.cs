/*
 * Localizes a bound graphic. Start triggers Localize, which asks the localize manager to localize
 * this item, using the target cGraphicAutoBind's AssetBundleName as the key. Success or Failed
 * results coming back from cLocalizeManager are passed on to this item's own observers with their
 * first argument. The bound component is handed to AttachObserver when it is first looked up.
 */
using UnityEngine;
using UnityEngine.UI;
using Library.Common;

[AddComponentMenu("Scripts/ManagerItem/LocalizeItemGraphicBinder")]
[RequireComponent(typeof(cGraphicAutoBind))]
/// <summary>
/// ローカライズアイテムグラフィックバインダー
/// </summary>
public sealed class cLocalizeItemGraphicBinder : cLocalizeItem
{
    private cGraphicAutoBind m_LocalizeTarget;

    /// <summary>
    /// ローカライズのターゲット
    /// </summary>
    private cGraphicAutoBind LocalizeTarget
    {
        get
        {
            // The component is fetched and attached once; if none is found, the next access tries
            // again.
            if (m_LocalizeTarget == null)
            {
                m_LocalizeTarget = GetComponent<cGraphicAutoBind>();
                AttachObserver(m_LocalizeTarget);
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

        cSystem.LocalizeMgr.Localize(this, LocalizeTarget.AssetBundleName);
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
                    case cnxDefine.eSendType.Failed:

                        if (LocalizeTarget != null)
                        {
                            // Only the first argument of the result is forwarded, and it replaces
                            // any earlier subject data.
                            m_pSubjectData.Clear();
                            m_pSubjectData.Add(subject.SubjectData[i].Command, subject.SubjectData[i].Argument[0]);
                            SendSubject();
                        }
                        break;
                }
            }
        }

        return base.Notify(subject);
    }
}
