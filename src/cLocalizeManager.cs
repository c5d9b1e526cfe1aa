/*
 * Localizes string keys for items and keeps them current when the language changes. Definition
 * data, loaded once, maps each key to Japanese and English text. Localize resolves a key for one
 * item, records the item as an observer in a per-key cache together with the resolved value and
 * its language, and notifies the item through the subject data. Graphic binder items receive the
 * key itself, with "_en" added for any non-Japanese language, while text items receive the
 * definition text. Reflesh starts a thread-manager job that walks the cache and runs Localize
 * again for every observer on the Unity main thread.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Library.DesignPattern;
using Library.Common;
using CielaSpike;
using System;

/// <summary>
/// ローカライズ管理
/// </summary>
[AddComponentMenu("Scripts/Manager/LocalizeManager")]
public class cLocalizeManager : cSingleton<cLocalizeManager>
{
    /// <summary>
    /// One entry per key: the last resolved string, the language it was resolved for, and the items
    /// to re-localize on Reflesh.
    /// </summary>
    public sealed class cLocalizeCacheInfo
    {
        public string LocalizedData { get; set; }
        public SystemLanguage Language { get; set; }
        public List<cLocalizeItem> Observers { get; set; }
    }

    /// <summary>
    /// ローカライズデータ
    /// </summary>
    private sealed class cLocalizeDataInfo
    {
        /// <summary>
        /// 日本語
        /// </summary>
        public string Japanese { get; private set; }

        /// <summary>
        /// 英語
        /// </summary>
        public string English { get; private set; }
    }

    /// <summary>
    /// 言語
    /// </summary>
    public SystemLanguage Language { private get; set; }

    /// <summary>
    /// Set after the first conversion attempt, even when data was null, so any later definition
    /// data is ignored.
    /// </summary>
    private bool m_IsDefineInit = false;

    /// <summary>
    /// 英語を語尾につける
    /// </summary>
    private readonly string ENGLISH_FOOTER = "_en";

    /// <summary>
    /// 定義型
    /// </summary>
    private Dictionary<string, Hashtable> m_DefineData = new Dictionary<string, Hashtable>();

    /// <summary>
    /// ローカライズした情報のキャッシュ
    /// </summary>
    private Dictionary<string, cLocalizeCacheInfo> m_LocalizedCache = new Dictionary<string, cLocalizeCacheInfo>();

    /// <summary>
    /// スレッド番号
    /// </summary>
    int m_ThreadHandle = -1;

    /// <summary>
    /// 言語定義データの初期化
    /// </summary>
    /// <param name="data">言語定義データ</param>
    public void InitDefineData(Entity_Localize data)
    {
        // Without a thread manager the definitions stay empty, and text items then get Failed.
        if (cSystem.ThreadMgr == null) { return; }

        Action_ConvertDefineData(data);
    }

    /// <summary>
    /// ローカライズを行う
    /// </summary>
    /// <param name="property">プロパティ</param>
    public void Localize(cLocalizeItem obs, string property)
    {
        string local_property = property;
        var result = cnxDefine.eSendType.Success;

        // A cached value is reused only when it was resolved for the current Language, so changing
        // Language forces every key to resolve again.
        if (!m_LocalizedCache.ContainsKey(property) || m_LocalizedCache[property].Language != Language)
        {
            if (obs is cLocalizeItemGraphicBinder)
            {
                switch (Language)
                {
                    case SystemLanguage.Japanese:
                        break;
                    default:
                        // For example, key "title" becomes "title_en" under English or French,
                        // while the cache stays keyed on "title".
                        StringBuilder writer = new StringBuilder(local_property);
                        writer.Append(ENGLISH_FOOTER);
                        local_property = writer.ToString();
                        break;
                }

                RegisterObserver(obs, property, local_property);
            }
            else if (obs is cLocalizeItemText)
            {
                // Only Japanese and English are stored per key, so any other Language ends up in
                // the else branch.
                if (m_DefineData != null && m_DefineData.ContainsKey(property) && m_DefineData[property].ContainsKey(Language))
                {
                    local_property = m_DefineData[property][Language].ToString();
                    RegisterObserver(obs, property, local_property);
                }
                else
                {
                    // A key the definition data lacks: the item keeps its own text.
                    result = cnxDefine.eSendType.Failed;
                }
            }

        }
        else
        {
            // On a cache hit the item is added as an observer if it is new, and it gets the cached
            // string.
            local_property = m_LocalizedCache[property].LocalizedData;
            RegisterObserver(obs, property, local_property);
        }

        // The subject data is refilled with a single result-to-string entry before Notify, so the
        // item reads only this call's outcome.
        this.m_pSubjectData.Clear();
        this.m_pSubjectData.Add(result, new object[] { local_property });
        obs.Notify(this);
    }

    /// <summary>
    /// ローカライズを行う
    /// </summary>
    /// <param name="property">プロパティ</param>
    public string Localize(string property)
    {
        // キャッシュ内にその言語のデータがなければ
        if (!m_LocalizedCache.ContainsKey(property) || m_LocalizedCache[property].Language != Language)
        {
            // 言語定義データが存在しプロパティが存在し言語定義データが存在すれば
            if (m_DefineData != null && m_DefineData.ContainsKey(property) && m_DefineData[property].ContainsKey(Language))
            {
                // 対象言語に切り替える
                return m_DefineData[property][Language].ToString();
            }
        }
        else if (m_LocalizedCache.ContainsKey(property))
        {
            // The cached value for a graphic binder key is the suffixed name, not definition text.
            return m_LocalizedCache[property].LocalizedData;
        }

        // Returned when the key or the current language has no definition, or when the cache holds
        // the key for another language.
        return string.Empty;
    }

    /// <summary>
    /// 言語定義データを自動で管理する
    /// </summary>
    /// <param name="data">言語定義データ</param>
    private void Action_ConvertDefineData(Entity_Localize data)
    {
        if (data != null && m_IsDefineInit == false)
        {
            // A duplicate property makes Dictionary.Add throw, so the earlier keys stay loaded and
            // m_IsDefineInit stays false.
            foreach (var item in data.param)
            {
                Hashtable param = new Hashtable();
                param.Add(SystemLanguage.Japanese, item.jp);
                param.Add(SystemLanguage.English, item.us);

                m_DefineData.Add(item.property, param);
            }
        }

        m_IsDefineInit = true;
    }

    /// <summary>
    /// ローカライズの再設定
    /// </summary>
    /// <returns></returns>
    private IEnumerator Action_ReLocalize()
    {
        if (m_LocalizedCache != null)
        {
            // Copies are walked: items that start meanwhile on the main thread add to the cache.
            foreach (var info in new List<KeyValuePair<string, cLocalizeCacheInfo>>(m_LocalizedCache))
            {
                // Every observer costs one hop to the Unity main thread and one hop back to the
                // worker.
                foreach (var obs in new List<cLocalizeItem>(info.Value.Observers))
                {
                    yield return Ninja.JumpToUnity;
                    Localize(obs, info.Key);
                    yield return Ninja.JumpBack;
                }
            }
        }
    }

    /// <summary>
    /// ローカライズ化したデータのキャッシュに登録を行う。
    /// </summary>
    /// <param name="obs"></param>
    /// <param name="property"></param>
    /// <param name="localized"></param>
    private void RegisterObserver(cLocalizeItem obs, string property, string localized)
    {
        if (!m_LocalizedCache.ContainsKey(property))
        {
            // The entry is created with an empty observer list, so the Contains check below never
            // sees null.
            m_LocalizedCache.Add(property, new cLocalizeCacheInfo() { Observers = new List<cLocalizeItem>() });
        }

        // These values are overwritten on every call, so the most recent caller's result is what
        // later cache hits return for all observers of that key.
        m_LocalizedCache[property].LocalizedData = localized;
        m_LocalizedCache[property].Language = Language;

        if (!m_LocalizedCache[property].Observers.Contains(obs))
        {
            m_LocalizedCache[property].Observers.Add(obs);
        }
    }

    /// <summary>
    /// 再ローカライズを行う
    /// </summary>
    public void Reflesh()
    {
        if (cSystem.ThreadMgr == null) { return; }

        // Stopping the previous handle keeps a single relocalize pass running; on the first call
        // the handle is -1.
        cSystem.ThreadMgr.Stop(m_ThreadHandle);

        m_ThreadHandle = cSystem.ThreadMgr.Play(Action_ReLocalize());
    }
}
