using UnityEngine;
using Library.DesignPattern;
using Library.Common;

/// <summary>
/// Singleton for the video-sharing service; every operation is empty, so sign-up never happens and
/// IsSignUp stays false.
/// </summary>
[AddComponentMenu("Scripts/Manager/LobiManager")]
/// <summary>
/// LOBIに関する管理者
/// </summary>
public class cLobiManagerManager : cSingleton<cLobiManagerManager>
{

    /// <summary>
    /// ユーザー名
    /// </summary>
    public string UserName { get; private set; }
    /// <summary>
    /// ユーザー登録しているか
    /// </summary>
    public bool IsSignUp { get; private set; }


    /// <summary>
    /// 生成時の処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        IsSignUp = false;
    }


    /// <summary>
    /// サインアップ
    /// </summary>
    /// <param name="user_name"></param>
    public void SignUp(string user_name)
    {
    }

    /// <summary>
    /// ユーザー名を変更
    /// </summary>
    /// <param name="user_name"></param>
    public void ChangeName(string user_name)
    {
    }

    /// <summary>
    /// ユーザー名を登録、または変更できるか
    /// </summary>
    /// <returns></returns>
    public bool CanSignUpAndChangeName(string user_name)
    {
        // Always false, so callers never offer sign-up or renaming.
        return false;
    }


    /// <summary>
    /// 登録結果を受け取る
    /// </summary>
    /// <param name="message"></param>
    private void OnSignUpWithBaseName(string message)
    {
        // Callback receivers that only log; nothing in the shown code calls them.
        Log.Info("[NETWORK] cLobiManager => サインアップ (" + message + ")");
    }

    /// <summary>
    /// 変更結果を受け取る
    /// </summary>
    /// <param name="message"></param>
    private void OnUpdateChangeName(string message)
    {
        Log.Info("[NETWORK] cLobiManager => ユーザー名変更 (" + message + ")");
    }


    /// <summary>
    /// Recording handle for the sharing service; the constructor ignores the name and every member
    /// is empty.
    /// </summary>
    public sealed class cLobiRecord
    {

        public cLobiRecord(string name)
        {
        }


        /// <summary>
        /// キャプチャ中であるか
        /// </summary>
        public bool IsCaptuaring
        {
            get
            {
                // Always false, so recording is never reported as in progress or available.
                return false;
            }
        }

        /// <summary>
        /// 記録可能な状態であるか
        /// </summary>
        public bool CanRecording
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// 記録を開始
        /// </summary>
        public void StartCapturing()
        {
        }

        /// <summary>
        /// 記録を終了
        /// </summary>
        public void StopCapturing()
        {
        }

        /// <summary>
        /// シェア画面に行動
        /// </summary>
        /// <param name="title"></param>
        /// <param name="detail"></param>
        public void Share(string title = "Title", string detail = "Detail")
        {
        }

        /// <summary>
        /// シェアのトップページに行動
        /// </summary>
        public void ShowHome()
        {
        }

        /// <summary>
        /// シェア画面を閉じた瞬間に呼ばれる
        /// </summary>
        /// <param name="message"></param>
        private void OnDismissingPostVideoView(string message)
        {
        }
    }
}
