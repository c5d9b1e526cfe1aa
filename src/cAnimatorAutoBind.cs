/*
 * Fills the Animator on the same object from asset bundles in two steps: first its controller,
 * then its avatar. LoadObject sends the first request. m_Phase records which asset the next
 * GetAssetBundle result in Notify belongs to, so Notify can assign it, ask for the avatar after
 * the controller, and call LoadFinish once m_Phase returns to None. With m_LoadPool set, each
 * request fetches a pool GameObject and ConvertAssetObject takes the named asset out of its
 * cObjectPool; otherwise the asset itself is requested. A request that cannot be made is skipped,
 * and if neither request can be made, loading finishes at once.
 */
using UnityEngine;
using System.Linq;
using Library.Common;

[AddComponentMenu("Scripts/Behaviour/Common/Binder/AnimatorAutoBind")]
[RequireComponent(typeof(Animator))]
public class cAnimatorAutoBind : cAutoBind
{
    /// <summary>
    /// Asset name of the pool GameObject inside m_AssetBundleName, requested instead of m_AssetName
    /// when m_LoadPool is set; m_AssetName then becomes the key looked up inside that pool.
    /// </summary>
    [SerializeField]
    private string m_PoolName;
    /// <summary>
    /// Bundle, pool and asset names for the avatar step, used the same way as the controller's; an
    /// empty bundle name makes the avatar request fail, so the step is skipped.
    /// </summary>
    [SerializeField]
    private string m_AvatarAssetBundleName;
    [SerializeField]
    private string m_AvatarPoolName;
    [SerializeField]
    private string m_AvatarAssetName;
    /// <summary>
    /// Chooses the interrupt mode of every request: Transit when true, Through when false.
    /// </summary>
    [SerializeField]
    private bool m_InterruptLoad = false;
    // Poolファイルからロードを行う時に true
    [SerializeField]
    private bool m_LoadPool = false;
    private Animator m_Data = null;
    /// <summary>
    /// Tells Notify what an arriving GetAssetBundle result is for: Controller assigns the
    /// controller, Avatar assigns the avatar, and None ends loading.
    /// </summary>
    private eLoadPhase m_Phase = eLoadPhase.None;

    private enum eLoadPhase
    {
        None = 0,
        Controller,
        Avatar
    }
    public string AssetName { get { return m_AssetName; } set { m_AssetName = value; } }
    public bool InterruptLoad { set { m_InterruptLoad = value; } }
    public bool IsLoad { get; private set; }
    /// <summary>
    /// Finds the Animator on first use and returns the cached reference afterwards.
    /// </summary>
    private Animator Data
    {
        get
        {
            if (m_Data != null)
                return m_Data;

            m_Data = GetComponent<Animator>();
            return m_Data;
        }
    }

    protected override void Start()
    {
        // ロード中に破棄されてもいいように先に初期化
        m_Phase = eLoadPhase.None;
        base.Start();
        IsLoad = true;
    }

    /// <summary>
    /// IsLoad stays false until Start has run, so enabling the component before then runs Start
    /// here; later enables do nothing.
    /// </summary>
    protected void OnEnable()
    {
        if (IsLoad == false)
            Start();
    }

    /// <summary>
    /// Returns false without requesting anything when the bundle name is empty or the database has
    /// no info for it; otherwise sends a load request carrying the bundle's hash and CRC, with this
    /// component passed as the requester.
    /// </summary>
    private bool RequestAssetBundle<T>(string asset_bundle_name, string asset_name)
    {
        cDatabaseManager.cAssetBundleDataInfo ret_abundle_info = null;
        // アセットバンドルを要求
        if (string.IsNullOrEmpty(asset_bundle_name) == false)
            ret_abundle_info = cSystem.DatabaseMgr.GetAssetBundleInfo(asset_bundle_name);

        if (ret_abundle_info != null)
        {
            // リクエストにAPI取得データを渡す
            var request_config = cAssetBundleManager.tagRequestConfig.Create(ret_abundle_info.Hash, ret_abundle_info.CRC);
            request_config.Interrupt = (m_InterruptLoad) ? cAssetBundleManager.eInterruptMode.Transit : cAssetBundleManager.eInterruptMode.Through;

            cSystem.AssetBundleMgr.RequestLoad<T>(this, asset_bundle_name, asset_name, request_config);
            return true;
        }
        return false;
    }

    protected override bool LoadObject()
    {
        // A true result from the base class ends the call at once, so none of the requests below
        // are sent.
        if (base.LoadObject() == true)
            return true;

        if (IsWaitLoad == true)
            return false;

        // m_RequestObject lets the requests below go out only once; every later call only reports
        // IsLoadFinished.
        if (m_RequestObject == false)
        {
            m_Phase = eLoadPhase.Controller;
            var success = false;
            
            // AnimatorControllerのロードを要求
            if (m_LoadPool == true)
            {
                success = RequestAssetBundle<GameObject>(m_AssetBundleName, m_PoolName);
            }
            else
            {
                success = RequestAssetBundle<RuntimeAnimatorController>(m_AssetBundleName, m_AssetName);
            }

            // AnimatorControllerの要求に失敗した場合、avatarのロードを要求
            if (success == false)
                success = RequestAvatar();

            // 両方とも取得できなかった場合、リクエスト完了
            if (success == false)
                LoadFinish();

            // Set even when both requests failed, so a load that already finished is not requested
            // again.
            m_RequestObject = true;
        }

        return IsLoadFinished;
    }

    /// <summary>
    /// Asks for the avatar (from its pool prefab, or as an Avatar asset); false when it cannot be
    /// requested.
    /// </summary>
    private bool RequestAvatar()
    {
        // Set before the request so that Notify treats the next result as the avatar.
        m_Phase = eLoadPhase.Avatar;
        if (m_LoadPool == true)
            return RequestAssetBundle<GameObject>(m_AvatarAssetBundleName, m_AvatarPoolName);
        return RequestAssetBundle<Avatar>(m_AvatarAssetBundleName, m_AvatarAssetName);
    }

    private void LoadFinish()
    {
        IsLoadFinished = true;
        if (m_OnLoadFinished != null)
            m_OnLoadFinished.Invoke();

        if (m_OnLoadFinishedEditor != null)
            m_OnLoadFinishedEditor.Invoke();
    }

    /// <summary>
    /// In pool mode, e.g. with obj being the pool GameObject and pool_asset_name "Run", this
    /// returns the pool's object of type T stored under "Run"; an obj that is not a GameObject with
    /// a cObjectPool gives null. Otherwise obj is cast, and a wrong type gives null.
    /// </summary>
    private T ConvertAssetObject<T>(object obj, string pool_asset_name) where T : Object
    {
        /* ====================================================================
         *  プールファイルからロードの場合
         *  現状はプールファイル内のオブジェクトからキーを指定して取得する事を想定
         * ==================================================================== */
        if (m_LoadPool == true)
        {
            if (obj is GameObject)
            {
                var pool = (obj as GameObject).GetComponent<cObjectPool>();
                if (pool)
                    return pool.GetObject<T>(pool_asset_name);
            }
        }
        /* ====================================================================
         *  アセットのロードの場合
         * ==================================================================== */
        else
        {
            return (obj as T);
        }
        return null;
    }

    public override bool Notify(cMonoBehaviourEx subject)
    {
        // クラスが破棄済みの場合は処理を行わない
        if (this == null)
            return false;

        // Only messages from the asset bundle manager that carry data are handled here; anything
        // else goes straight to the base class.
        if (subject && subject.SubjectData != null && subject is cAssetBundleManager)
        {
            // Entries are handled in order, so several GetAssetBundle entries in one notification
            // advance m_Phase one after another.
            for (int i = 0; i < subject.SubjectData.Count(); ++i)
            {
                switch (subject.SubjectData[i].Command)
                {
                    case cnxDefine.eSendType.GetAssetBundle:
                    {
                        if (Data)
                        {
                            object obj = subject.SubjectData[i].Argument[0];
                            switch (m_Phase)
                            {
                                case eLoadPhase.Controller:
                                {
                                    // Assigned before the avatar is requested; if the avatar
                                    // request also fails, m_Phase goes to None and loading
                                    // finishes below.
                                    Data.runtimeAnimatorController = ConvertAssetObject<RuntimeAnimatorController>(obj, m_AssetName);
                                    // Avatar未設定の場合はリクエスト完了
                                    if (string.IsNullOrEmpty(m_AvatarAssetBundleName) == true || RequestAvatar() == false)
                                    {
                                        m_Phase = eLoadPhase.None;
                                    }
                                    break;
                                }
                                case eLoadPhase.Avatar:
                                {
                                    Data.avatar = ConvertAssetObject<Avatar>(obj, m_AvatarAssetName);
                                    m_Phase = eLoadPhase.None;
                                    break;
                                }
                                default:
                                {
                                    m_Phase = eLoadPhase.None;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Without an Animator the result is dropped and loading counts as
                            // finished.
                            m_Phase = eLoadPhase.None;
                        }

                        // LoadFinish runs only when no further request is pending.
                        if (m_Phase == eLoadPhase.None)
                            LoadFinish();
                    
                        break;
                    }

                    case cnxDefine.eSendType.ConnectError:
                    {
                        break;
                    }

                    case cnxDefine.eSendType.ConnectTimeOut:
                    {
                        break;
                    }
                }
            }
        }

        return base.Notify(subject);
    }
}
