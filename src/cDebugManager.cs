/*
 * Drives an in-game debug panel. Start launches two coroutines that share only m_InitFlag. One
 * waits for cSystem.PrefMgr and then initializes the save-data and window settings. The other
 * polls for the SaveData bit and then sends "TRANSITION" to the FSM component on this object. Each
 * frame Update hands off to cWindowSetting, which refreshes whichever of its allocator, manager
 * and user panels are active. Toggle callbacks record their state in cSystem.PrefMgr.SaveData and
 * show or hide panels, and the AddLog methods push colored lines into a fixed set of Text rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Library.DesignPattern;
using UnityEngine.UI;
using Library.Common;

/// <summary>
/// デバッグ管理
/// </summary>
[AddComponentMenu("Scripts/Manager/Debug Manager")]
public sealed class cDebugManager : cSingleton<cDebugManager>
{
    /// <summary>
    /// セーブデータ設定
    /// </summary>
    [SerializeField]
    private cSaveDataSetting m_SaveDataSetting = null;

    /// <summary>
    /// デバッグウィンドウ設定
    /// </summary>
    [SerializeField]
    private cWindowSetting m_WindowSetting = null;

    /// <summary>
    /// PlayMakerFSMコンポーネント
    /// </summary>
    private PlayMakerFSM m_PmFsm = null;

    /// <summary>
    /// 初期化のフラグ
    /// </summary>
    private eInitFlag m_InitFlag = eInitFlag.None;

    /// <summary>
    /// 初期化のフラグ
    /// </summary>
    [System.FlagsAttribute]
    private enum eInitFlag : int
    {
        /// <summary>
        /// Each value is a single bit: None is 1, SaveData 2, Window 4. m_InitFlag starts as None,
        /// so bit 1 is already set, and HasFlag(eInitFlag.SaveData) tests bit 2 alone.
        /// </summary>
        None = (1 << 0),
        SaveData = (1 << 1), //!< セーブデータの初期化フラグ
        Window = (1 << 2), //!< デバッグウィンドウの初期化フラグ
    }

    /// <summary>
    /// 開始
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Looked up once here; if no FSM component sits on this object, m_PmFsm stays null and
        // Action_CheckInit ends without sending its event.
        m_PmFsm = GetComponent<PlayMakerFSM>();

        // Started first. Its first pass finds no SaveData bit and yields, so it sees the bit on
        // the next frame even when Action_InitSaveData finishes synchronously inside its own
        // StartCoroutine call.
        StartCoroutine(Action_CheckInit());

        StartCoroutine(Action_InitSaveData());
    }

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // The window setting is a serialized field that may be unassigned; the check lets the
        // manager run without a debug window.
        if(m_WindowSetting != null)
            m_WindowSetting.Update();
    }

    /// <summary>
    /// クラスの初期化チェック
    /// </summary>
    /// <param name="obj">対象のオブジェクト</param>
    /// <param name="flag_type">初期化フラグの種類</param>
    /// <param name="flag">共通の初期化フラグ</param>
    private void CheckInitClass(System.Object obj, eInitFlag flag_type, ref bool flag)
    {
        // A missing settings object both clears the shared flag and sets its own bit in
        // m_InitFlag. For a null m_SaveDataSetting that is the SaveData bit, the one
        // Action_CheckInit waits on.
        if(obj == null)
        {
            flag = false;

            m_InitFlag |= flag_type;
        }


        // Once flag is false it stays false, because later calls can only clear it. After the two
        // calls in Action_InitSaveData it is true only if both objects were assigned.
        if (!flag)
            return;

        flag = true;
    }

    /// <summary>
    /// <see cref="セーブデータ保存ボタン"/>が押下された時のコールバック処理
    /// </summary>
    public void OnSaveSaveData_Clicked()
    {
        // Saving is handed to PrefMgr.SaveSystem; nothing in this class writes to storage itself.
        cSystem.PrefMgr.SaveSystem();
    }

    /// <summary>
    /// <see cref="ウィンドウにアロケータを表示するか"/>の変更時のコールバック処理
    /// </summary>
    /// <param name="value">変更結果</param>
    public void OnWindowShowAllocator_OnChanged(bool value)
    {
        // Records the toggle value in the preference save data first, then shows or hides the
        // allocator panel.
        cSystem.PrefMgr.SaveData.IsShowAllocator = value;
        m_WindowSetting.ShowAllocator(value);
    }

    /// <summary>
    /// <see cref="ウィンドウにログを表示するか"/>の変更時のコールバック処理
    /// </summary>
    /// <param name="value">変更結果</param>
    public void OnWindowShowDebugLog_OnChanged(bool value)
    {
        // Same pattern as the allocator toggle, for the log panel, whose Transform is switched on
        // or off.
        cSystem.PrefMgr.SaveData.IsShowDebugLog = value;
        m_WindowSetting.ShowDebugLog(value);
    }

    /// <summary>
    /// <see cref="ウィンドウに管理クラス情報を表示するか"/>の変更時のコールバック処理
    /// </summary>
    /// <param name="value">変更結果</param>
    public void OnWindowShowManagerInfo_OnChanged(bool value)
    {
        cSystem.PrefMgr.SaveData.IsShowManagerInfo = value;
        m_WindowSetting.ShowManagerInfo(value);
    }

    /// <summary>
    /// 初期化の確認処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator Action_CheckInit()
    {
        // Polls once per frame with no time limit, so if the SaveData bit is never set the FSM
        // never receives the event.
        while (true)
        {
            if (m_InitFlag.HasFlag(eInitFlag.SaveData))
                break;

            yield return null;
        }

        // Uses Unity's bool test on the component; a missing FSM ends the coroutine without
        // sending anything.
        if (m_PmFsm)
        {
            m_PmFsm.SendEvent("TRANSITION");
        }
    }

    /// <summary>
    /// <see cref="セーブデータ設定"/>と<see cref="デバッグウィンドウ設定"/>の初期化
    /// </summary>
    /// <returns></returns>
    private IEnumerator Action_InitSaveData()
    {
        // Starts true and goes by reference through both checks, so it ends true only if both
        // settings objects are assigned.
        bool is_init = true;

        CheckInitClass(m_SaveDataSetting, eInitFlag.SaveData, ref is_init);
        CheckInitClass(m_WindowSetting, eInitFlag.Window, ref is_init);

        // With either settings object missing, neither is initialized. The SaveData bit is then
        // set only by CheckInitClass, and only when m_SaveDataSetting was the null one.
        if (!is_init)
            yield break;

        // Waits frame by frame until cSystem.PrefMgr exists, so the settings are initialized only
        // once the preference manager is available.
        while (true)
        {
            if (cSystem.PrefMgr)
                break;

            yield return null;
        }

        m_SaveDataSetting.Initialize();
        m_WindowSetting.Initialize();

        // Setting this bit is what releases Action_CheckInit to send TRANSITION.
        m_InitFlag |= eInitFlag.SaveData;
    }

    /// <summary>
    /// デバッグログの追加
    /// </summary>
    /// <param name="value">追加する値</param>
    public void AddLog(System.Object value)
    {
        // Without a window setting, log calls are dropped rather than kept for later.
        if (null == m_WindowSetting)
            return;

        m_WindowSetting.AddLog(value);
    }

    /// <summary>
    /// 警告のデバッグログの追加
    /// </summary>
    /// <param name="value">追加する値</param>
    public void AddLogWarning(System.Object value)
    {
        if (null == m_WindowSetting)
            return;

        m_WindowSetting.AddLogWarning(value);
    }

    /// <summary>
    /// エラーのデバッグログの追加
    /// </summary>
    /// <param name="value">追加する値</param>
    public void AddLogError(System.Object value)
    {
        if (null == m_WindowSetting)
            return;

        m_WindowSetting.AddLogError(value);
    }

    /// <summary>
    /// デバッグウィンドウ設定
    /// </summary>
    [System.Serializable]
    private sealed class cWindowSetting
    {
        /// <summary>
        /// アロケータを表示するか
        /// </summary>
        [SerializeField]
        private Toggle m_ShowAllocator = null;

        /// <summary>
        /// デバッグログを表示するか
        /// </summary>
        [SerializeField]
        private Toggle m_ShowLog = null;

        /// <summary>
        /// 管理クラス情報を表示するか
        /// </summary>
        [SerializeField]
        private Toggle m_ShowManagerInfo = null;

        /// <summary>
        /// デバッグウィンドウ本体
        /// </summary>
        [SerializeField, Header("ウィンドウ本体")]
        private GameObject m_Allocator = null;

        /// <summary>
        /// デバッグログのテキスト
        /// </summary>
        [SerializeField]
        private Transform m_DebugLog = null;

        /// <summary>
        /// 管理クラス情報
        /// </summary>
        [SerializeField]
        private GameObject m_ManagerInfo = null;

        /// <summary>
        /// ユーザー情報
        /// </summary>
        [SerializeField]
        private GameObject m_UserInfo = null;

        /// <summary>
        /// アロケータの更新FPS
        /// </summary>
        [SerializeField, Header("アロケータ")]
        private Text m_AllocFPS = null;

        /// <summary>
        /// アロケータの現在のメモリー
        /// </summary>
        [SerializeField]
        private Text m_AllocNowMem = null;

        /// <summary>
        /// アロケータの最大メモリー
        /// </summary>
        [SerializeField]
        private Text m_AllocMaxMem = null;

        /// <summary>
        /// アロケータの直近のGC実行タイミング
        /// </summary>
        [SerializeField]
        private Text m_AllocGC = null;

        /// <summary>
        /// アロケータのフリーストレージの残量
        /// </summary>
        [SerializeField]
        private Text m_AllocFreeStorage = null;

        /// <summary>
        /// 管理のコネクション数
        /// </summary>
        [SerializeField, Header("管理情報")]
        private Text m_ManageConnectCount = null;

        /// <summary>
        /// 管理のサーバー数
        /// </summary>
        [SerializeField]
        private Text m_ManageServerCount = null;

        /// <summary>
        /// 管理のアセットバンドル
        /// </summary>
        [SerializeField]
        private Text m_ManageAssetBundleCount = null;

        /// <summary>
        /// ユーザーのユーザーID
        /// </summary>
        [SerializeField, Header("ユーザー情報")]
        private Text m_UserUserID = null;

        /// <summary>
        /// ユーザーのユーザー番号
        /// </summary>
        [SerializeField]
        private Text m_UserUserNumber = null;

        /// <summary>
        /// ユーザーのSKey
        /// </summary>
        [SerializeField]
        private Text m_UserSkey = null;

        /// <summary>
        /// ユーザーの引き継ぎコード
        /// </summary>
        [SerializeField]
        private Text m_UserIncentiveCode = null;

        /// <summary>
        /// ユーザーのLobiのID
        /// </summary>
        [SerializeField]
        private Text m_UserLobiUserName = null;

        /// <summary>
        /// 使用するメモリー量
        /// </summary>
        private float m_MaxAllocMem = 0f;

        /// <summary>
        /// 最新のGC実行時間
        /// </summary>
        private float m_LastCollectTime = 0f;

        /// <summary>
        /// 最新のGC実行カウント
        /// </summary>
        private int m_LastCollect = -1;
        
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// 毎フレーム処理
        /// </summary>
        public void Update()
        {
            // Each panel is refreshed only while its own GameObject is active (activeSelf ignores
            // the parents), so a hidden panel costs no per-frame work.
            if(m_Allocator && m_Allocator.activeSelf)
            {

                if(cSystem.SceneCtrl && m_AllocFPS)
                {
                    m_AllocFPS.text = cSystem.SceneCtrl.Fps.ToString("0.0");
                }

                // GetTotalMemory(false) returns managed heap bytes without forcing a collection.
                // Dividing by 1024 twice gives MB, e.g. 5,242,880 bytes becomes 5.0 and shows as
                // "5.000MB".
                float now_alloc = System.GC.GetTotalMemory(false) / 1024.0f / 1024.0f;

                // Keeps the peak seen while the panel was active; it is never reset, so it only
                // rises.
                m_MaxAllocMem = (m_MaxAllocMem < now_alloc) ? now_alloc : m_MaxAllocMem;

                if (m_AllocNowMem)
                {
                    m_AllocNowMem.text = now_alloc.ToString("n3") + "MB";
                }

                if (m_AllocMaxMem)
                {
                    m_AllocMaxMem.text = m_MaxAllocMem.ToString("n3") + "MB";
                }

                // Counts generation 0 collections. m_LastCollect starts at -1, so the first active
                // frame always counts as a new collection.
                int now_collect = System.GC.CollectionCount(0);

                // On a new collection the timer restarts at this frame's deltaTime; otherwise it
                // accumulates, and only while the panel is active. At 60 frames per second, 30
                // frames with no collection give about 0.5 and the text "0.500秒前".
                if (m_LastCollect != now_collect)
                {
                    m_LastCollect = now_collect;

                    m_LastCollectTime = Time.deltaTime;

                }
                else
                {
                    m_LastCollectTime += Time.deltaTime;
                }

                if (m_AllocGC)
                {
                    m_AllocGC.text = m_LastCollectTime.ToString("0.000") + "秒前";
                }

                if (m_AllocFreeStorage)
                {

                }
            }

            // Shows request counts from three managers. Each count is written only when its
            // manager exists; otherwise the previous text stays.
            if (m_ManagerInfo && m_ManagerInfo.activeSelf)
            {
                if (cSystem.ConnectMgr)
                {
                    m_ManageConnectCount.text = cSystem.ConnectMgr.RequestCount.ToString();
                }

                if (cSystem.VIPServerMgr)
                {
                    m_ManageServerCount.text = cSystem.VIPServerMgr.RequestCount.ToString();
                }

                if (cSystem.AssetBundleMgr)
                {
                    m_ManageAssetBundleCount.text = cSystem.AssetBundleMgr.RequestCount.ToString();
                }
            }

            if(m_UserInfo && m_UserInfo.activeSelf && cSystem.PrefMgr)
            {
                if (cSystem.PrefMgr)
                {
                    // Of the user's values the preferences hold the member id only.
                    m_UserUserID.text = cSystem.PrefMgr.AccountData.MemberId.ToString();
                }

                // The name is written only after sign-up; before that the text keeps whatever it
                // held.
                if (cSystem.LobiMgr && cSystem.LobiMgr.IsSignUp)
                {
                    m_UserLobiUserName.text = cSystem.LobiMgr.UserName;
                }
            }
        }

        /// <summary>
        /// ログのシフト
        /// </summary>
        /// <param name="new_value">新しい値</param>
        /// <param name="new_color">新しい色</param>
        private void ShiftLog(System.Object new_value, Color new_color)
        {
            // Log rows are the Text components on the children of m_DebugLog's first child, and
            // index 0 holds the newest entry.
            if (m_DebugLog == null)
                return;

            Transform viewport = m_DebugLog.GetChild(0);

            if (viewport == null) return;

            // [0] > [1] & [1] > [2] & [2] > [3]
            for (int i = viewport.childCount - 1; i > 0; i--)
            {
                // Walking from the last index down copies each row from its newer neighbor before
                // that neighbor is overwritten; going upward would copy one value into every row.
                // The oldest row's text is dropped.
                Transform viewportChild = viewport.GetChild(i);

                if (viewportChild == null) continue;

                Text viewportChildText = viewportChild.GetComponent<Text>();

                // A row without Text is skipped and keeps its old content while the others shift.
                if (viewportChildText == null) continue;

                Transform previousChild = viewport.GetChild(i - 1);

                if (previousChild == null) continue;

                Text previousText = previousChild.GetComponent<Text>();

                if (previousText == null) continue;

                viewportChildText.text = previousText.text;

                viewportChildText.color = previousText.color;
            }

            // The new entry goes into row 0. new_value must not be null, since ToString is called
            // on it.
            Transform firstChild = viewport.GetChild(0);

            if (firstChild == null) return;

            Text firstChildText = firstChild.GetComponent<Text>();

            if (firstChildText == null) return;

            firstChildText.text = new_value.ToString();

            firstChildText.color = new_color;
        }

        /// <summary>
        /// アロケータの表示設定
        /// </summary>
        /// <param name="flag">表示を行うか</param>
        public void ShowAllocator(bool flag)
        {
            // Each Show method returns quietly when its panel reference is unassigned.
            if (null == m_Allocator)
                return;

            m_Allocator.SafeSetActivate(flag);
        }

        /// <summary>
        /// デバッグログの表示設定
        /// </summary>
        /// <param name="flag">表示を行うか</param>
        public void ShowDebugLog(bool flag)
        {
            if (null == m_DebugLog)
                return;

            m_DebugLog.SafeSetActivate(flag);
        }

        /// <summary>
        /// マネージャ情報の表示設定
        /// </summary>
        /// <param name="flag">表示を行うか</param>
        public void ShowManagerInfo(bool flag)
        {
            if (null == m_ManagerInfo)
                return;

            m_ManagerInfo.SafeSetActivate(flag);
        }

        /// <summary>
        /// ログを追加
        /// </summary>
        /// <param name="value">追加する値</param>
        public void AddLog(System.Object value)
        {
            // Color marks severity: green here, yellow in AddLogWarning and red in AddLogError.
            // The color moves with the text when rows shift.
            ShiftLog(value, Color.green);
        }

        /// <summary>
        /// 警告のログを追加
        /// </summary>
        /// <param name="value">追加する値</param>
        public void AddLogWarning(System.Object value)
        {
            ShiftLog(value, Color.yellow);
        }

        /// <summary>
        /// エラーのログを追加
        /// </summary>
        /// <param name="value">追加する値</param>
        public void AddLogError(System.Object value)
        {
            ShiftLog(value, Color.red);
        }
    }

    /// <summary>
    /// セーブデータ設定
    /// </summary>
    [System.Serializable]
    private sealed class cSaveDataSetting
    {
        /// <summary>
        /// チュートリアルクエストを無視するか
        /// </summary>
        [SerializeField, Header("チュートリアル")]
        private Toggle m_TutorialQuestSkip = null;

        /// <summary>
        /// チュートリアル抽選を無視するか
        /// </summary>
        [SerializeField]
        private Toggle m_TutorialLotSkip = null;

        /// <summary>
        /// チュートリアル装備を無視するか
        /// </summary>
        [SerializeField]
        private Toggle m_TutorialEquipSkip = null;

        /// <summary>
        /// チュートリアル強化を無視するか
        /// </summary>
        [SerializeField]
        private Toggle m_TutorialEnhanceSkip = null;

        /// <summary>
        /// チュートリアル建設を無視するか
        /// </summary>
        [SerializeField]
        private Toggle m_TutorialBuildingSkip = null;
        
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
        }
    }

}
