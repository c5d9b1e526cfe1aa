/*
 * Holds the asset bundle and asset names for a component that loads its own content, and when it
 * starts it hands LoadObject to the actor's scheduler. The scheduler calls LoadObject once per
 * frame until it returns true, and derived classes can override it to do the loading. OnDestroy
 * gives the bundle back to the asset bundle manager once loading has finished.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using Library.Common;
using Library.DesignPattern;
using Library.DesignPattern.cSubjectData;

/// <summary>
/// 自動バインド
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Base/AutoBind")]
public class cAutoBind : cActor
{

	/// ロードファイル名
	[SerializeField]
    protected string m_AssetBundleName = string.Empty;

	/// ロードアセット名
	[SerializeField]
    protected string m_AssetName = string.Empty;


    /// ロード状況
    [SerializeField]
    private bool m_IsLoadFinished = false;

    /// ロードファイル名
    public string AssetBundleName { get { return m_AssetBundleName; } set { m_AssetBundleName = value; } }

    /// ロード状況
    public bool IsLoadFinished { get { return m_IsLoadFinished; } set { m_IsLoadFinished = value; } }

    /// ロード完了時の処理
    public System.Action OnLoadFinished { set { m_OnLoadFinished = value; } }


    /// <summary>
    /// 自動でSyncAssetsするか
    /// </summary>
    public bool AutoSync { set { m_AutoSync = value; } }

    /// <summary>
    /// ロードを行わないか否か
    /// </summary>
    public bool IsNotLoad 
    { 
        // The setter is public and the getter private, so other code can switch loading off but
        // cannot read the flag.
        private get; 
        set;
    }


    /// <summary>
    /// ロード待ち状態か否か
    /// </summary>
    public bool IsWaitLoad 
    { 
        protected get; 
        set;
    }


    /// ロード完了時の処理を登録する、本体
    protected System.Action m_OnLoadFinished;

    /// 自動でSyncAssetsするか
    [SerializeField]
    private bool m_AutoSync = false;

    /// <summary>
    /// ロード完了時の処理
    /// ※エディタから設定出来るようにメンバ変数として吐き出している
    /// </summary>
    [SerializeField]
    protected UnityEvent m_OnLoadFinishedEditor;

    /// ロードを要求しているか
    protected bool m_RequestObject = false;

    /// CoroutineID
    private int m_CoID = COROUTINE_ID_NONE;


    /// <summary>
    /// 開放
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The bundle is released only when IsLoadFinished is set and IsNotLoad is false.
        if ( IsLoadFinished && !IsNotLoad )
        {
            cSystem.AssetBundleMgr.Release(m_AssetBundleName, false);
        }
    }


    /// <summary>
    /// Start関数
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // m_CoID starts as COROUTINE_ID_NONE, so LoadObject is registered at most once per
        // instance.
        if (m_CoID == COROUTINE_ID_NONE)
        {
            m_CoID = PlayCoroutine(LoadObject);
        }
    }


    /// <summary>
    /// 准備コルーチン
    /// </summary>
    protected virtual bool LoadObject()
    {
        // The base version finishes at once when IsNotLoad is true; otherwise it returns false and
        // stays scheduled every frame.
        return IsNotLoad;
    }
}
