/*
 * Base class for a scene's root actor. Awake looks for an object named "System(Clone)", then one
 * named "System", and creates one with cSystem only when neither exists; it then collects garbage,
 * registers this scene with the scene controller and sets the frame rate. The scene owns a
 * connecting or loading indicator driven by FSM events and guarded by a priority level, a
 * touch-blocking canvas with its own level, tap effects spawned at new touches, and a dictionary
 * of general-purpose popups keyed by a rising id. Notify turns messages from the asset bundle
 * manager, the server connection manager and popups into automatic retries, error dialogs and
 * registry cleanup.
 */
using UnityEngine;
using Library.Common;
using UnityEngine.UI;
using Library.DesignPattern;
using Library.DesignPattern.cSubjectData;
using VIPNetworkAPI;
using System.Collections.Generic;
using System;
using UnityEngine.Events;




/// <summary>
/// 階層シーン
/// </summary>
[AddComponentMenu("Scripts/Behaviout/Base/Scene")]
public abstract class cScene : cActor
{

    /// オートリトライ回数
    private const int AssetBundleAutoRetryCount = 3;

    /// <summary>
    /// Decides how an error dialog's closing button behaves. With useTransition it shows
    /// transitionButtonCaption and sends the FSM event transitionName; without it, the button is a
    /// plain close button. FilterErrorHandle lets derived scenes change this before the dialog is
    /// built.
    /// </summary>
    public class ErrorHandle
    {
        public ErrorHandle( cMonoBehaviourEx reasonSubject, Error error )
        {
            useTransition = false;
            this.reasonSubject = reasonSubject;
        
            transitionButtonCaption = "button_title";
            transitionName = cnxDefine.cPlayMaker.ERROR_TO_TITLE;
            if ( error != null )
            {
                // Only a non-null error can turn the transition on, and only when IsBackToTitle
                // returns true for its code. Connection errors and timeouts pass null, so they get
                // the close button unless FilterErrorHandle changes that.
                useTransition = VIPNetworkAPI.Error.IsBackToTitle( error.error );
            }
        }

        public bool useTransition;
        public string transitionButtonCaption;
        public string transitionName;

        public cMonoBehaviourEx reasonSubject;
    }

    /// ダイアログの登録辞書
    private Dictionary<int, cPopup> m_PopupContainer = new Dictionary<int, cPopup>();
    /// <summary>
    /// Counts popups made by CreateGeneralPurposePopup whose OnDestroy notice has not yet arrived.
    /// </summary>
    public int CurrentPopupCount
    {
        get
        {
            return (m_PopupContainer == null) ? 0 : m_PopupContainer.Count;
        }
    }


    public static readonly int ICON_INFO_IMAGE_ID_ERROR = -1;


    /// ロード中表示（通信で使うやつと共用）
    [Header("通信/読込示唆")]
    [SerializeField]
    private PlayMakerFSM m_ConnectArea = null;

    /// 汎用ダイアログ
    [SerializeField]
    [Header("ポップアップ関連")]
	private cPopup m_GeneralPurposePopup = null;

    /// <summary>
    /// ポップアップ親階層
    /// </summary>
    [SerializeField]
    private Canvas m_PopupTarget = null;

    /// 操作ロック用画像
    [Header("タッチ無効判定")]
    [SerializeField]
    private Canvas m_IgnoreTouchArea = null;

    /// <summary>
    /// タップエフェクト用のプレハブ
    /// </summary>
    [SerializeField]
    [Header("タップエフェクト")]
    private RectTransform m_TapEffect = null;
    
    /// <summary>
    /// タップエフェクトを表示する空間
    /// </summary>
    [SerializeField]
    private RectTransform m_TapCanvas = null;

    /// ConnectAreaの表示状態
    private bool m_IsViewConnect = false;

    /// connectエリア呼び出し優先度
    private int m_visibleConnectLevel = 0;

    /// Ignoreエリア呼び出し優先度
    private int m_ignoreTouchAreaLevel = 0;

    /// ダイアログ識別ID
    private int m_PopupIdCounter = 0;

    /// <summary>
    /// Retries already used for assetBundleLastErrorName. The count resets when a different asset
    /// name fails, or when the limit is reached and the popup is shown.
    /// </summary>
    private int assetBundleRetryCount = 0;

    private string assetBundleLastErrorName = null;

    /// <summary>
    /// Awake関数の処理だよ
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        //システムのインスタンス
        GameObject system = GameObject.Find( "System(Clone)" );
        if ( system == null )
        {
            system = GameObject.Find( "System" );
        }
        if ( system == null )
        {
            system = new GameObject( "System" );
            system.AddComponent<cSystem>();
        }

        //リソースのアンロード
        cSystem.CollectGarbage(true);

        //シーン情報を設定する
        cSystem.SceneCtrl.Scene = this;

        //FPSの設定
        cSystem.SceneCtrl.SetFrameRate( cnxDefine.DEFAULT_FPS );
    }


    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Copies whether the game runs in the editor and whether it is a debug build into the FSM
        // booleans IsEditor and IsDebugBuild.
        if ( m_PmFsm != null )
        {
            SetValueFSM( "IsEditor", Application.isEditor );
            SetValueFSM( "IsDebugBuild", Debug.isDebugBuild );
        }
    }

    /// <summary>
    /// Update関数
    /// </summary>
    protected override void Update()
    {
        base.Update();

        UpdateTapEffect();
    }

    /// <summary>
    /// タッチしたときにエフェクトをつける関数
    /// </summary>
    private void UpdateTapEffect()
    {
        //　設定が無ければ何も実行しない
        if((m_TapCanvas == null) || (m_TapEffect == null))
        {
            return;
        }

        // タッチの数だけ処理する
        foreach(Touch touch in Input.touches)
        {
            // Only touches that began this frame spawn an effect, so a held finger produces one
            // effect rather than one per frame.
            if(touch.phase != TouchPhase.Began)
            {
                // 処理対象外
                continue;
            }

            // エフェクトを生成する
            RectTransform effect = GameObject.Instantiate(m_TapEffect) as RectTransform;
            effect.SafeSetParent(m_TapCanvas);

            // タッチした場所を計算（Ｚ座標がキャンバスの位置になるため、）
            Vector2 vec = touch.position;

            // Scales screen pixels to the canvas size by proportion. On a 1080x1920 screen with a
            // 540x960 canvas, a touch at (540, 960) becomes (270, 480).
            vec.x = vec.x / Screen.width * m_TapCanvas.sizeDelta.x;
            vec.y = vec.y / Screen.height * m_TapCanvas.sizeDelta.y;

            // 座標を設定する
            effect.SetAnchoredPosition(vec);
        }
    }





    /// <summary>
    /// 通信表示ON_OK有効
    /// </summary>
    /// <param name="level">優先度</param>
    public void VisibleConnectWithTouchOK( int level = 0 )
    {
        // The four Visible methods differ only in the event sent to m_ConnectArea's FSM; what each
        // event shows is defined in that FSM.
        SetVisibleConnectLoading( "SWITCH_2", level );
    }


    /// <summary>
    /// 通信表示ON_OK無効
    /// </summary>
    /// <param name="level">優先度</param>
    public void VisibleConnectWithTouchNG( int level = 0 )
    {
        SetVisibleConnectLoading( "SWITCH_1", level );
    }


    /// <summary>
    /// ロード表示ON_OK有効
    /// </summary>
    /// <param name="level">優先度</param>
    public void VisibleLoadingWithTouchOK( int level = 0 )
    {
        SetVisibleConnectLoading( "SWITCH_4", level );
    }


    /// <summary>
    /// ロード表示ON_OK無効
    /// </summary>
    /// <param name="level">優先度</param>
    public void VisibleLoadingWithTouchNG( int level = 0 )
    {
        SetVisibleConnectLoading( "SWITCH_3", level );
    }


    /// <summary>
    /// 通信UIをONにする
    /// </summary>
    private void SetVisibleConnectLoading( string evt, int level )
    {
        if ( m_ConnectArea == null )
        {
            return;
        }

        //すでに表示している場合は状態を変更するか判定
        if ( m_IsViewConnect )
        {
            //指定された優先度の方が小さいので、処理を終了
            if ( level < m_visibleConnectLevel )
            {
                // A request below the level on screen is ignored. An equal or higher one sends its
                // own event and becomes the current level: with level 2 showing, a request at 1
                // stops here, and a request at 3 replaces it.
                return;
            }

            //一旦閉じる
            InvisibleConnect();
        }

        m_ConnectArea.SendEvent( evt );
        m_IsViewConnect = true;
        m_visibleConnectLevel = level;
    }


    /// <summary>
    /// 通信UIをOFFにする
    /// </summary>
    /// <param name="level">優先度</param>
    public void InvisibleConnect( int level = 0 )
    {
        //閉じること自体を抑止する
        if(m_ConnectArea == null || m_IsViewConnect == false || level < m_visibleConnectLevel)
        {
            // Closing needs a level at least equal to the one the indicator was opened with. The
            // error dialogs call this with level 0, so they hide only indicators opened at level
            // 0.
            return;
        }

        m_ConnectArea.SendEvent("TRANSITION");
        m_IsViewConnect = false;
    }


    /// <summary>
    /// 操作無効エリアを有効にする
    /// </summary>
    public void EnableIgnoreTouchArea( int level = 0 )
    {
        // The level only rises here: enabling at 1 after 3 keeps 3, so a later
        // DisableIgnoreTouchArea needs level 3 or more.
        if( level > m_ignoreTouchAreaLevel )
        {
            m_ignoreTouchAreaLevel = level;
        }

        ActivateIgnoreTouchArea( true );
    }


    /// <summary>
    /// 操作無効エリアを無効にする
    /// </summary>
    public void DisableIgnoreTouchArea( int level = 0 )
    {
        //指定された優先度より低いときは処理を抜ける
        if ( level < m_ignoreTouchAreaLevel)
        {
            // A disable that gets past this check resets the level to 0, so the next enable counts
            // at any level.
            return;
        }
        
        //エリアを閉じる
        ActivateIgnoreTouchArea( false );

        //無効化
        m_ignoreTouchAreaLevel = 0;
    }


    /// <summary>
    /// 操作無視エリアの有無
    /// </summary>
    protected void ActivateIgnoreTouchArea( bool flag )
    {
        if ( !m_IgnoreTouchArea )
        {
            return;
        }

        m_IgnoreTouchArea.SafeSetActivate( flag, false );
    }


    /// <summary>
    /// 汎用ダイアログを作る
    /// </summary>
    public cPopup CreateGeneralPurposePopup()
    {
        if( !m_GeneralPurposePopup)
        {
            // Without a prefab, nothing is created or registered.
            return null;
        }

        cPopup popup = GameObject.Instantiate(m_GeneralPurposePopup) as cPopup;

        // The popup is stored under the current counter value, and the counter advances only after
        // UniqueID is set to that same key.
        m_PopupContainer.Add( m_PopupIdCounter, popup);

        //ポップアップ生成階層
        if ( m_PopupTarget )
        {
            popup.SafeSetParent( m_PopupTarget );
        }

		// Registers this scene as an observer, so the popup's OnDestroy notice reaches Notify and
		// removes the entry.
		popup.AttachObserver( this );

        popup.UniqueID = m_PopupIdCounter ++;

        return popup;
    }

    /// <summary>
    /// 各種通知
    /// </summary>
    public override bool Notify( cMonoBehaviourEx subject )
	{
        Utils.EachSubject<cAssetBundleManager>( subject, data =>
        {
            switch ( data.Command )
            {
            case cnxDefine.eSendType.ConnectError:
                string assetName = data[1] as string;
                // Automatic retries are counted per asset name, taken from the second argument.
                // With AssetBundleAutoRetryCount at 3, the first three errors for the same name
                // call RetryLastConnect with no popup. The fourth resets the count and shows the
                // error popup, whose retry button calls RetryLastConnect again.
                if (assetName != assetBundleLastErrorName)
                {
                    assetBundleRetryCount = 0;
                    assetBundleLastErrorName = assetName;
                }
                //connect毎に処理で止められる可能性があるので、一定回数以下はリトライする。
                if (assetBundleRetryCount < AssetBundleAutoRetryCount)
                {
                    ++assetBundleRetryCount;
                    cSystem.AssetBundleMgr.RetryLastConnect();
                }
                else
                {
                    assetBundleRetryCount = 0;
                    string message = Localize.S("popup_network_error_body");
                    ShowPopupConnectError(message, cSystem.AssetBundleMgr.RetryLastConnect, FilterErrorHandle(new ErrorHandle(null, null)));
                }
                break;
            // Timeouts skip the automatic retry and show the popup at once.
            case cnxDefine.eSendType.ConnectTimeOut:
                {
                    string message = Localize.S( "popup_network_timeout_body" );
                    ShowPopupConnectTimeout( message, cSystem.AssetBundleMgr.RetryLastConnect, FilterErrorHandle(new ErrorHandle(null, null)) );
                }
                break;
            }
        } );

        Utils.EachSubject<cVIPServerConnectManager>( subject, data =>
        {
            switch ( data.Command )
            {
            case cnxDefine.eSendType.ConnectError:
                {
                    string message = Localize.S( "popup_network_error_body" );
                    ShowPopupConnectError( message, cSystem.VIPServerMgr.RetryLastConnect, FilterErrorHandle( new ErrorHandle(subject, null) ) );
                }
                break;

            case cnxDefine.eSendType.ConnectTimeOut:
                {
                    string message = Localize.S( "popup_network_timeout_body" );
                    ShowPopupConnectTimeout( message, cSystem.VIPServerMgr.RetryLastConnect, FilterErrorHandle( new ErrorHandle(subject, null) ) );
                }
                break;

            case cnxDefine.eSendType.ServerError:
                {
                    string message = Localize.S( "popup_network_servererror_body" );
                    // When the first argument is an Error, GetErrorMessage builds the body from
                    // it, with the default text passed in. The same Error goes to ErrorHandle to
                    // decide on a transition.
                    Error error = data[0] as Error;
                    if ( error != null )
                    {
                        message = error.GetErrorMessage( message );
                    }
                    ShowPopupServerError( message, FilterErrorHandle( new ErrorHandle(subject, error) ) );
                }
                break;
            }
        } );


        Utils.EachSubject<cPopup>( subject, data =>
        {
            switch ( data.Command )
            {
            case cnxDefine.eSendType.OnDestroy:
                // Notices without arguments are ignored; otherwise the first argument is the
                // popup's key in m_PopupContainer.
                if ( data.Argument != null && 0 < data.Argument.Length )
                {
                    int id = (int)data[0];
                    if ( m_PopupContainer.ContainsKey( id ) )
                    {
                        m_PopupContainer.Remove( id );
                    }
                }
                break;
            }
        } );


        return base.Notify( subject );
	}


    /// <summary>
    /// 通信障害ポップアップを表示する
    /// </summary>
    private void ShowPopupConnectError( string message, UnityAction retryFunc, ErrorHandle errorHandle )
    {
        InvisibleConnect();

        cPopup popup = Utils.CreateCommonDialog(this);
        if( popup )
        {
            popup.Level = cPopup.eLevel.Error;
            Utils.UseCaption(popup, "popup_network_error_caption", true);
            Utils.UseMessage(popup, message, false);
            Utils.UsePositiveButton( popup, "button_retry", retryFunc, true );
            // In connection error and timeout dialogs the positive button is retry and the error
            // handle fills the negative button; server error dialogs have no retry, so the handle
            // fills the positive button.
            SetupPopupButton(popup, errorHandle, Utils.UseNegativeButton);
            popup.Open();
        }
    }


    /// <summary>
    /// 通信タイムアウトポップアップを表示する
    /// </summary>
    private void ShowPopupConnectTimeout( string message, UnityAction retryFunc, ErrorHandle errorHandle )
    {
        InvisibleConnect();

        cPopup popup = Utils.CreateCommonDialog(this);
        if( popup )
        {
            popup.Level = cPopup.eLevel.Error;
            Utils.UseCaption(popup, "popup_network_timeout_caption", true);
            Utils.UseMessage(popup, message, false);
            Utils.UsePositiveButton( popup, "button_retry", retryFunc, true );
            SetupPopupButton(popup, errorHandle, Utils.UseNegativeButton);
            popup.Open();
        }
    }


    /// <summary>
    /// サーバーエラーポップアップを表示する
    /// </summary>
    private void ShowPopupServerError( string message, ErrorHandle errorHandle )
    {
        InvisibleConnect();

        //ダイアログ作成
        cPopup popup = Utils.CreateCommonDialog(this);
        if( popup )
        {
            popup.Level = cPopup.eLevel.Error;
            Utils.UseCaption(popup, "popup_network_error_caption", true);
            Utils.UseMessage(popup, message, false);
            SetupPopupButton(popup, errorHandle, Utils.UsePositiveButton);
            popup.Open();
        }
    }



    /// <summary>
    /// Both button variants clear pending server requests and unpause the network; only the
    /// transition variant also sends transitionName to this scene's FSM.
    /// </summary>
    void SetupPopupButton( cPopup popup, ErrorHandle errorHandle, System.Action<cPopup, string, UnityAction, bool> setupper )
    {
        if ( errorHandle.useTransition )
        {
            //タイトルへ遷移
            setupper(popup, errorHandle.transitionButtonCaption, () =>
            {
                // ポーズ解除
                cSystem.VIPServerMgr.ClearRequest();
                cSystem.ConnectMgr.PauseNetwork = false;

                TransitionFSM( errorHandle.transitionName );
            }, true);
        }
        else
        {
            setupper(popup, "button_close", () =>
            {
                // ポーズ解除
                cSystem.VIPServerMgr.ClearRequest();
                cSystem.ConnectMgr.PauseNetwork = false;
            }, true);
        }
    }



    /// <summary>
    /// Lets derived scenes adjust the public fields of the handle; the base returns it unchanged.
    /// </summary>
    protected virtual ErrorHandle FilterErrorHandle( ErrorHandle errorHandle )
    {
        return errorHandle;
    }



    public Canvas GetPopupTarget()
    {
        return m_PopupTarget;
    }

    /// <summary>
    /// 指定レベル以下は削除、もしくは前面に配置されるので背面ダイアログを彼レーにしないようにする
    /// </summary>
    public bool ManagePopup( cPopup.eLevel level )
    {
        // Closes each registered popup whose level is below the given one. It returns true when at
        // least one registered popup is at that level or above.
        bool flag = false;
        foreach ( KeyValuePair<int, cPopup> pair in m_PopupContainer )
        {
            if ( pair.Value.Level < level )
            {
                pair.Value.Close();
                continue;
            }
            flag = true;
        }

        return flag;
    }


    protected bool IsViewConnect()
    {
        return m_IsViewConnect;
    }

}
