/*
 * Tracks the current cScene object, the previous and next scene names, and the target and measured
 * frame rate. Awake picks the starting scene by looking for a GameObject named "Scene" plus each
 * scene file name, Start applies the default frame rate, and Update counts frames per second.
 * LoadScene routes a change of scene through a "Transition" scene using a cLoad component that
 * reports Progress and is completed by Transition. LoadSceneImmediate switches scenes directly
 * through SceneManager.
 */
using UnityEngine;

using System.IO;
using UnityEngine.SceneManagement;

using Library.Common;
using Library.DesignPattern;

//=======================================================================
//! @class  cSceneController.
//! @brief  シーン管理クラス
//---------------------------------------------------------------------------
[AddComponentMenu("Scripts/Manager/SceneController")]
public class cSceneController : cSingleton< cSceneController > {

    // ----------------------------------------------------------------------
    // Public:
    // ----------------------------------------------------------------------
    //********************************
    // Common
    //********************************
    public cScene Scene { get; set; }
    /// <summary>
    /// Target rate last passed to SetFrameRate; Update never changes it.
    /// </summary>
    public int BaseFps { get; private set; }
    /// <summary>
    /// Set to the target by SetFrameRate, then replaced once per second by the number of frames
    /// Update counted.
    /// </summary>
    public int Fps { get; private set; }
    public string PrevSceneName { get; private set; }
    public string NextSceneName { get; set; }

    /// <summary>
    /// Reports 1.0 until LoadScene has found or added a cLoad, so the state before any load reads
    /// as complete.
    /// </summary>
    public float Progress { get { return m_Load ? m_Load.Progress : 1.0f; } }

    // ----------------------------------------------------------------------
    // Private:
    // ----------------------------------------------------------------------
    //********************************
    // Field
    //********************************
    private cLoad    m_Load       = null;
    /// <summary>
    /// Seconds accumulated toward the next one-second FPS sample.
    /// </summary>
    private float   m_Time       = 0.0f;
    private int     m_Count      = 0;

    protected override void Awake()
    {
        base.Awake();
        // Default for both names, kept when no scene object is found below.
        var scene_name = "Caution";
        {
            this.PrevSceneName = scene_name;
            this.NextSceneName = scene_name;
        }

        if ( this.Scene == null )
        {
            // Casts each index from 0 to n-1 to cSceneNameEnum, so every member is visited only
            // when the enum's values run from 0 without gaps.
            var size = System.Enum.GetNames( typeof( cSceneNameEnum ) ).Length;
            for ( var index = 0; index < size; index++ )
            {
                var path      = LabeledEnumAttribute.GetLabel( ( cSceneNameEnum )index );
                var file_name = Path.GetFileNameWithoutExtension( path );
                // E.g. a label of "Scenes/Title.unity" gives the file name "Title" and a search
                // for a GameObject named "SceneTitle".
                var name      = "Scene" + file_name;

                var game_object = GameObject.Find( name );
                // The first enum member whose object exists wins, and the loop breaks after it.
                if ( game_object == null ) continue;
                {
                    this.Scene = game_object.GetComponent<cScene>();
                }
                {
                    scene_name      = file_name;
                    this.PrevSceneName = scene_name;
                    this.NextSceneName = scene_name;
                }   break;
            }
        }

        if( this.Scene == null )
        {
            // Only a warning is logged; Scene stays null and both names stay at the default.
            Log.Warn( "cSceneController.Start => 初期シーンがnullです。" );
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        {
            this.SetFrameRate( cnxDefine.DEFAULT_FPS );
        }
    }

    protected override void Update()
    {
        base.Update();

        // Example: at 60 frames per second, m_Time passes 1.0 after about 60 frames and Fps
        // becomes 60. Subtracting 1.0 rather than zeroing keeps the overshoot, so 1.01 leaves 0.01
        // toward the next sample.
        m_Count++;
        if( ( m_Time += Time.deltaTime ) >= 1.0f )
        {
            this.Fps = m_Count;
            m_Time -= 1.0f;
            m_Count = 0;
        }
    }

    // ----------------------------------------------------------------------
    // Other Public Method:
    // ----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    //! @brief  シーンの読み込みを行う.
    //!
    //! @param[in]  name                                 読み込むシーン名.
    //! @param[in]  is_auto_transition 読み込み後自動的に遷移するか.
    //! @retval     void.
    //---------------------------------------------------------------------------
    public void LoadScene( string name, bool is_auto_transition = true )
    {
        iTween.Stop();

        {
            var load_scene_name = name;
            // A different scene goes through the "Transition" scene and shifts NextSceneName into
            // PrevSceneName. E.g. with Next "Title", LoadScene("Battle") gives Prev "Title" and
            // Next "Battle" and loads "Transition". Reloading the same name loads it directly and
            // leaves PrevSceneName alone.
            if( this.NextSceneName != name )
            {
                load_scene_name = "Transition";
                this.PrevSceneName = this.NextSceneName;
            }
            this.NextSceneName = name;

            cSystem.ResetManager();

            {
                m_Load = base.GetComponent< cLoad >();
                // Reuses a cLoad already on this object and otherwise adds one, so repeated loads
                // share a single component.
                if ( !m_Load ) m_Load = this.m_pInfo.GameObject.AddComponent< cLoad >();
                m_Load.SetLoadConfiguration( load_scene_name, cLoad.eLoadType.BackGround , is_auto_transition );

            }
        }
    }

    //---------------------------------------------------------------------------
    //! @brief  シーンが表示されたタイミングで呼び出す.
    //!
    //! @param[in]  なし.
    //! @retval     void.
    //---------------------------------------------------------------------------
    public void Transition()
    {
        // Does nothing if no load has been started yet.
        if( m_Load ) m_Load.Transition();
    }

    //-----------------------------------------------------------------------
    //! @brief  FPSの設定を行う
    //!
    //! @param[in]  rate  FPS値.
    //! @retval     void.
    //---------------------------------------------------------------------------
    public void SetFrameRate( int rate )
    {
        // BaseFps and Fps both take the requested rate, and Unity's target frame rate is set to
        // the same value.
        var value = rate;
        this.BaseFps = value;
        value = rate;
        this.Fps = value;
        Application.targetFrameRate = value;
        Log.Info( "[INFO] FPS : " + this.Fps );
    }

    //---------------------------------------------------------------------------
    //! @brief  シーン情報を取得する
    //!
    //! @param[in]  なし.
    //! @retval     Type シーン情報.
    //---------------------------------------------------------------------------
    public Type GetScene< Type >() where Type : cScene
    {
        // Returns null when no scene is set or when it is not of the requested type.
        return this.Scene as Type;
    }

    //-----------------------------------------------------------------------
    //! @brief  シーンの読み込みを行う.
    //!
    //! @param[in]  name            つぎに移行するシーン名.
    //! @retval     void.
    //---------------------------------------------------------------------------
    public void LoadSceneImmediate( string name )
    {
        iTween.Stop();

        var load_scene_name = name;
        {
            // Always shifts the names, even when reloading the same scene, and skips both the
            // Transition scene and cLoad, so Progress keeps reporting the last cLoad, if there is
            // one.
            this.PrevSceneName = this.NextSceneName;
            this.NextSceneName = name;
        }

        cSystem.ResetManager();

        SceneManager.LoadScene( load_scene_name );
    }
}
