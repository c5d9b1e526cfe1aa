using UnityEngine;
using Library.Common;

/// <summary>
/// Base for components that write localized content to a sibling component when Localize is called.
/// </summary>
[AddComponentMenu("Scripts/ManagerItem/LocalizeItem")]
/// <summary>
/// ローカライズアイテム
/// </summary>
public abstract class cLocalizeItem : cMonoBehaviourEx, ILocazable
{
    /// <summary>
    /// Localizes once, when the component starts.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Localize();
    }

    /// <summary>
    /// ローカライズ処理
    /// インターフェイスの実装
    /// ローカライズ対象のコンポーネントに、
    /// ローカライズ管理者に登録されているテキストを出力する。
    /// </summary>
    public abstract void Localize();
}
