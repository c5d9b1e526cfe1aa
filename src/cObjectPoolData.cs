/*
 * Tracks one asset load for the object pool and hands out what was loaded. Initialize records the
 * bundle, asset, type and options. RequestLoad checks the database manifest, joins the pool
 * manager's load list and sends the request to the asset bundle manager. Results arrive in Notify,
 * which stores the loaded objects through SetLoadData or marks an error, fires the matching event
 * from the per-type listener table, and then leaves the load list. The accessors cast the first
 * loaded object or instantiate it, re-resolving shaders on the copies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Library.Common;

/// <summary>
/// プールしているオブジェクトの情報
/// </summary>
public class cObjectPoolData : cMonoBehaviourEx
{
    /// <summary>
    /// プールデータのイベント
    /// </summary>
    public class PoolDataEvent : UnityEvent<cObjectPoolData>
    {
    }

    /// <summary>
    /// Holds one event slot per eEvntType, indexed by the enum value; a slot stays null until Add
    /// creates it, so Invoke on an unused type does nothing.
    /// </summary>
    private cObjectPoolData.PoolDataEvent[] m_Event = new cObjectPoolData.PoolDataEvent[Enum.GetNames(typeof(cObjectPoolData.eEvntType)).Length];

    /// <summary>
    /// イベントの種類
    /// </summary>
    public enum eEvntType : int
    {
        /// <summary>
        /// 読み込み完了
        /// </summary>
        LoadComplete,
        /// <summary>
        /// 読み込みエラー
        /// </summary>
        LoadError,
        /// <summary>
        /// 読み込みタイムアウト
        /// </summary>
        LoadTimeOut,
        /// <summary>
        /// オブジェクトが消えるときの処理
        /// </summary>
        DestoryAwake,
        /// <summary>
        /// オブジェクトが消える時の処理
        /// </summary>
        Destory,
    }

    /// <summary>
    /// The pool manager whose load list this item joins in RequestLoad and leaves in Notify; when
    /// it is null, that bookkeeping is skipped.
    /// </summary>
    private cObjectPoolManager m_ObjPoolMgr;

    [SerializeField]
    /// <summary>
    /// 読み込みが完了しているか
    /// </summary>
    private bool m_LoadFinished;
    [SerializeField]
    /// <summary>
    /// 読み込みに失敗しているか
    /// </summary>
    private bool m_LoadError;
    [SerializeField]
    /// <summary>
    /// AssetBundle名
    /// </summary>
    private string m_AssetBundleName;
    [SerializeField]
    /// <summary>
    /// アセット名
    /// </summary>
    private string m_AssetName;
    [SerializeField]
    /// <summary>
    /// 読み込んだデータ一覧
    /// </summary>
    private object[] m_Data;
    /// <summary>
    /// Set at Initialize; RequestLoad turns true into the Simple interrupt mode and false into
    /// None.
    /// </summary>
    [SerializeField]
    /// <summary>
    /// 読み込みを中断するモードにするか
    /// </summary>
    private bool m_InterruptLoad;
    [SerializeField]
    /// <summary>
    /// 引数
    /// </summary>
    private object[] m_Argument;


    /// <summary>
    /// 読み込む型
    /// </summary>
    public Type LoadType { protected get; set; }
    /// <summary>
    /// マルチスプライトを読み込むか
    /// </summary>
    public bool LoadMultiSprite { protected get; set; }

    /// <summary>
    /// 読み込みが完了しているか
    /// </summary>
    public bool IsLoadFinished
    {
        get
        {
            return m_LoadFinished;
        }
    }
    /// <summary>
    /// 読み込みに失敗しているか
    /// </summary>
    public bool IsLoadError
    {
        get
        {
            return m_LoadError;
        }
    }

    /// <summary>
    /// AssetBundle名
    /// </summary>
    public string AssetBundleName
    {
        get
        {
            return m_AssetBundleName;
        }
    }

    /// <summary>
    /// アセットの名前
    /// </summary>
    public string AssetName
    {
        get
        {
            return m_AssetName;
        }
    }

    /// <summary>
    /// 読み込んだデータ一覧
    /// </summary>
    public object[] Data
    {
        get
        {
            return m_Data;
        }
    }

    /// <summary>
    /// 読み込みを中断するモードにするか
    /// </summary>
    public bool InterruptLoad
    {
        get
        {
            return m_InterruptLoad;
        }
    }

    /// <summary>
    /// 引数
    /// </summary>
    public object[] Argument
    {
        get
        {
            return m_Argument;
        }
    }


    /// <summary>
    /// 生成したオブジェクトの情報
    /// </summary>
    public cObjectInfo CreateObj { get; private set; }
    /// <summary>
    /// ロード済みのゲームオブジェクト（インスタンス化されたもの）
    /// </summary>
    public GameObject LoadGameObject { get; private set; }
    /// <summary>
    /// ロード済みのマテリアル（インスタンス化されたもの）
    /// </summary>
    public Material LoadMaterial { get; private set; }



    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="objPoolMgr"></param>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <param name="argument"></param>
    public void Initialize(cObjectPoolManager objPoolMgr, string assetBundleName, string assetName, bool interruptLoad, object[] argument, Type type, bool load_multi_sprite)
    {
        // Clears the finished flag and any earlier data before the new bundle, asset and options
        // are recorded.
        m_ObjPoolMgr = objPoolMgr;

        m_LoadFinished = false;
        m_AssetBundleName = assetBundleName;
        m_AssetName = assetName;
        m_Data = null;
        m_InterruptLoad = interruptLoad;
        m_Argument = argument;
        LoadType = type;
        LoadMultiSprite = load_multi_sprite;
    }

    /// <summary>
    /// 読み込みデータを収める
    /// </summary>
    /// <param name="data"></param>
    public void SetLoadData(object[] data)
    {
        // The finished flag and data are set before LoadComplete fires, so listeners already see
        // IsLoadFinished as true and can read Data.
        m_LoadFinished = true;
        m_Data = data;


        Invoke(eEvntType.LoadComplete);
    }



    /// <summary>
    /// ゲームオブジェクトの生成
    /// </summary>
    public void CreateGameObject()
    {
        // Only one wrapper is built per item; a second call returns at once.
        if (CreateObj != null)
            return;

        // 生成
        if (Data == null)
            return;

        // The instance is created inactive and stored in LoadGameObject, so later
        // GetLoadData_GameObject calls return this same instance.
        LoadGameObject = GetLoadData_GameObject(false);

        if (LoadGameObject == null)
        {
            Log.Warn("先読みしようとしたデータの読み込みに失敗しました。 AssetBundle:" + AssetBundleName + " Asset:" + AssetName);
            return;
        }


        // A new empty parent named bundle, underscore, asset (for bundle "ui" and asset "button",
        // "ui_button") is placed under this pool object, and the instance is reparented beneath
        // it.
        GameObject gmObj = new GameObject(AssetBundleName + "_" + AssetName);
        CreateObj = new cObjectInfo();
        CreateObj.Initialize(gmObj);

        CreateObj.SafeSetParent(base.gameObject);

        LoadGameObject.transform.parent = CreateObj.Transform;

    }

    /// <summary>
    /// マテリアルの生成
    /// </summary>
    public void CreateMaterial()
    {
        // The material is taken once from the first loaded object; a first object that is not a
        // Material leaves LoadMaterial null, so a later call tries again.
        if (LoadMaterial != null)
            return;


        // 生成
        if (Data == null || Data.Length <= 0)
            return;

        LoadMaterial = m_Data[0] as Material;

        if (LoadMaterial != null)
        {
            // シェーダー再ロード
            LoadMaterial.shader = Shader.Find(LoadMaterial.shader.name);
        }
    }


    /// <summary>
    /// 読み込んだAudioSourceを音声管理者に登録する
    /// </summary>
    /// <returns></returns>
    public AudioSource RegisterAudioSource()
    {
        // Uses the loaded prefab itself, not an instance, and returns null when the first object
        // is not a GameObject or has no AudioSource; otherwise the AudioSource is registered
        // directly with the audio manager.
        GameObject loadGameObject = GetLoadData<GameObject>();
        if (loadGameObject == null)
            return null;

        AudioSource audioSource = loadGameObject.GetComponent<AudioSource>();
        if (audioSource == null)
            return null;

        cSystem.AudioMgr.RegisterDirect(audioSource);
        return audioSource;
    }


    /// <summary>
    /// 読み込んだデータを取得する
    /// </summary>
    /// <typeparam name="Type">の型</typeparam>
    /// <returns></returns>
    public Type GetLoadData<Type>() where Type : UnityEngine.Object
    {
        // Only the first loaded object is considered; any other type yields null through the as
        // cast.
        if(Data == null)
            return null;

        return Data[0] as Type;
    }

    /// <summary>
    /// 読み込んだゲームオブジェクトを取得する
    /// </summary>
    /// <param name="active">ゲームオブジェクト作成後のアクティブ</param>
    /// <returns></returns>
    public GameObject GetLoadData_GameObject(bool active)
    {
        // Once CreateGameObject has stored an instance, that instance is returned and active is
        // ignored; before that, each call makes a new copy.
        if (LoadGameObject != null)
            return LoadGameObject;

        if(Data == null || Data.Length <= 0)
            return null;
        
        GameObject gmObj = Data[0] as GameObject;

        if(gmObj == null)
            return null;

        // 生成
        GameObject retObj = UnityEngine.Object.Instantiate(gmObj) as GameObject;

        retObj.AddComponent<cAutoDestroyMaterials>();

        // シェーダー再ロード
        var graphics = retObj.GetComponentsInChildren<Graphic>(true);
        // Graphics and renderers are searched including inactive children, and each material's
        // shader is replaced by the one Shader.Find returns for the same name.
        if (graphics != null) {
            foreach (var g in graphics) {
                if (g.material != null) {
                    g.material.shader = Shader.Find(g.material.shader.name);
                }
            }
        }

        var renderers = retObj.GetComponentsInChildren<Renderer>(true);
        if(renderers != null)
        {
            foreach(var r in renderers)
            {
                // sharedMaterials is used, so the shader change goes onto the material assets the
                // renderers share rather than onto per-renderer copies; null materials and shaders
                // are skipped.
                var materials = r.sharedMaterials;
                if(materials != null)
                {
                    foreach(var mat in materials)
                    {
                        if(mat == null)
                            continue;

                        if(mat.shader == null)
                            continue;

                        mat.shader = Shader.Find(mat.shader.name);
                    }
                }
            }
        }

        // The copy is set active or inactive, as the caller asked, only after the shader pass.
        retObj.SetActive(active);

        // Unity appends "(Clone)" to instantiated names; removing it gives the copy the prefab's
        // name, so "Enemy(Clone)" becomes "Enemy".
        retObj.name = retObj.name.Replace("(Clone)", string.Empty);

        return retObj;
    }

    /// <summary>
    /// 読み込んだスプライトを取得する
    /// </summary>
    /// <param name="sprite_name">取得したいマルチスプライト名</param>
    /// <returns></returns>
    public Sprite GetLoadData_Sprite(string sprite_name)
    {
        if (Data == null)
            return null;

        // The test is on the array's runtime type, so only an array created as
        // UnityEngine.Object[] or a derived element type goes to the named lookup; otherwise, or
        // when no name is given, the first object is returned if it is a Sprite.
        if (!string.IsNullOrEmpty(sprite_name) && Data is UnityEngine.Object[])
            return GetLoadData_MultiSprite(sprite_name);

        if (Data.Length > 0 && Data[0] is Sprite)
            return Data[0] as Sprite;

        return null;
    }

    /// <summary>
    /// 読み込んだマルチスプライトを取得する
    /// </summary>
    /// <param name="sprite_name">取得したいマルチスプライト名</param>
    /// <returns></returns>
    public Sprite GetLoadData_MultiSprite(string sprite_name)
    {
        // With an array that is not a UnityEngine.Object array, the first object is still returned
        // as a plain Sprite with a warning, or null if it is not a Sprite.
        UnityEngine.Object[] objs = Data as UnityEngine.Object[];

        if (objs == null)
        {
            if (Data != null && Data.Length > 0 && Data[0] is Sprite)
            {
                Log.Warn("[WARNING] " + AssetBundleName + "の" + AssetName + "は、マルチスプライトではありませんでした。シンプルSpriteに変換して返します。 指定されてSprite名:" + sprite_name);
                return Data[0] as Sprite;
            }

            Log.Warn("[WARNING] " + AssetBundleName + "の" + AssetName + "は、マルチスプライトでも画像でもありませんでした。 指定されたSprite名:" + sprite_name);
            return null;
        }

        // Returns the first object whose name matches exactly, cast to Sprite, so a same-named
        // object that is not a Sprite yields null.
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].name != sprite_name)
                continue;

            return objs[i] as Sprite;
        }

        Log.Warn("[WARNING] " + AssetBundleName + "の" + AssetName + "のマルチスプライトに" + sprite_name + "が含まれていませんでした。");
        return null;
    }





    /// <summary>
    /// Manifestに記述されているAssetBundleの場合、オブジェクトプール管理者に
    /// 登録してAssetBundleマネージャに読み込みリクエストを送る
    /// 記述されていない場合は読み込み失敗とする
    /// </summary>
    public void RequestLoad()
    {
        // Manifestに記述されているか調べる
        cDatabaseManager.cAssetBundleDataInfo manifestInfo = cSystem.DatabaseMgr.GetAssetBundleInfo(AssetBundleName);
        // Only bundles listed in the manifest are requested, and their hash and CRC go into the
        // request config.
        if (manifestInfo != null)
        {
            // The item joins the pool manager's load list before the request so it is tracked
            // while loading; Notify removes it again.
            if (m_ObjPoolMgr != null)
                m_ObjPoolMgr.AddLoadList(this);

            cAssetBundleManager.tagRequestConfig r_config = cAssetBundleManager.tagRequestConfig.Create(manifestInfo.Hash, manifestInfo.CRC);
            r_config.Interrupt = InterruptLoad ?
                cAssetBundleManager.eInterruptMode.Simple :
                cAssetBundleManager.eInterruptMode.None;
            // With LoadMultiSprite set, the manager is asked to return all sub-assets, which
            // GetLoadData_MultiSprite then searches by name.
            r_config.IsRetrieveAllSubAsset = LoadMultiSprite;

            cSystem.AssetBundleMgr.RequestLoad(this, AssetBundleName, AssetName, LoadType, r_config);
        }
        else
        {
            // An unlisted bundle fails at once: the error flag is set and LoadError fires, with no
            // request sent and no load-list entry made.
            Log.Warn("指定されたAssetBundleが「manifest.bytes」に記述されていません。\n読み込みに失敗したAssetBundle: " + AssetBundleName);
            // 読み込み失敗
            m_LoadError = true;
            Invoke(eEvntType.LoadError);
        }
    }



    /// <summary>
    /// 指定したタイプのイベントを反映
    /// </summary>
    /// <param name="type">指定イベントタイプ</param>
    public void Invoke(eEvntType type)
    {
        // Nothing happens for a type that has no listener slot.
        if (m_Event[(int)type] != null)
        {
            m_Event[(int)type].Invoke(this);
        }
    }


    /// <summary>
    /// 指定したタイプのイベントに追加
    /// </summary>
    /// <param name="type">指定イベントタイプ</param>
    /// <param name="call">登録する行数</param>
    public void Add(eEvntType type, UnityAction<cObjectPoolData> call)
    {
        // A null callback is ignored, so no empty event slot is created for it.
        if (call == null)
            return;

        if (m_Event[(int)type] == null)
        {
            m_Event[(int)type] = new cObjectPoolData.PoolDataEvent();
        }

        m_Event[(int)type].AddListener(call);
    }

    /// <summary>
    /// 指定したタイプのイベント番地を、一旦すべて無効化し引数で上書き登録する
    /// </summary>
    /// <param name="type">指定イベントタイプ</param>
    /// <param name="call">登録する行動</param>
    public void Set(eEvntType type, UnityAction<cObjectPoolData> call)
    {
        // Replaces every listener of the type with the single callback; with a null callback the
        // slot ends up empty.
        Clear(type);
        Add(type, call);
    }

    /// <summary>
    /// 指定したタイプのイベントをすべて削除する
    /// </summary>
    /// <param name="type">指定イベントタイプ</param>
    public void Clear(eEvntType type)
    {
        if (m_Event[(int)type] != null)
        {
            m_Event[(int)type].RemoveAllListeners();
        }
        // Dropping the slot makes Invoke a no-op until Add creates a new event.
        m_Event[(int)type] = null;
    }

    /// <summary>
    /// すべてのイベントをクリアする
    /// </summary>
    public void Clear()
    {
        // Clears all five event types one by one.
        foreach (eEvntType type in Enum.GetValues(typeof(eEvntType)))
        {
            Clear(type);
        }
    }

    /// <summary>
    /// 指定したタイプのイベントから指定した行動を削除する
    /// </summary>
    /// <param name="type">指定イベントタイプ</param>
    /// <param name="call">削除する行動</param>
    public void Remove(eEvntType type, UnityAction<cObjectPoolData> call)
    {
        // Removing from a type with no slot does nothing.
        if (m_Event[(int)type] != null)
        {
            m_Event[(int)type].RemoveListener(call);
        }
    }


    /// <summary>
    /// サブジェクトから通知を受け取るメソッド
    /// </summary>
    /// <param name="subject">送信する側の実体(送られてきた側が参照する際には<cMonobehaviourEx>にキャストして使用する)</param>
    /// <returns>failing all notifies (return false), the subject stops notifying(返り値が失敗(false)の場合はSubject側の通知を停止する)</returns>
    public override bool Notify(cMonoBehaviourEx subject)
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a destroyed
        // item refuses further notifications.
        if (this == null)
            return false;

        if (subject == null || subject.SubjectData == null)
            return false;

        // Only messages from the asset bundle manager are handled here; others go straight to the
        // base class.
        if (subject is cAssetBundleManager)
        {
            // Each entry in the subject data is handled in order, and unknown commands are
            // ignored. After the loop the item leaves the pool manager's load list whatever the
            // commands were, even if none matched.
            for (int i = 0; i < subject.SubjectData.Count(); i++)
            {
                switch (subject.SubjectData[i].Command)
                {
                    // AseetBundleの読み込みが完了
                    case cnxDefine.eSendType.GetAssetBundle:
                        // 読み込んだAseetBundleの例外チェック
                        if (subject.SubjectData[i].Argument == null || subject.SubjectData[i].Argument.Length <= 0)
                        {
                            Log.Warn("AssetBundleの読み込みに失敗しました。 AssetBundleName:" + AssetBundleName + " AssetName:" + AssetName);

                            // 読み込み失敗
                            m_LoadError = true;
                            Invoke(eEvntType.LoadError);
                        }
                        else
                        {
                            // A successful load clears any earlier error before the data is stored
                            // and LoadComplete fires.
                            m_LoadError = false;

                            // オブジェクトへアサインする
                            SetLoadData(subject.SubjectData[i].Argument);
                        }
                        break;

                    // Connectの接続に失敗した
                    case cnxDefine.eSendType.ConnectError:

                        // 読み込み失敗
                        m_LoadError = true;

                        Invoke(eEvntType.LoadError);
                        break;

                    // Connectの接続にタイムアウトした
                    case cnxDefine.eSendType.ConnectTimeOut:

                        // 読み込み失敗
                        m_LoadError = true;

                        // A timeout also sets the error flag but fires LoadTimeOut rather than
                        // LoadError, so listeners registered only on LoadError do not hear of it.
                        Invoke(eEvntType.LoadTimeOut);
                        break;
                }
            }


            // 読み込み通知の切り離し
            if (m_ObjPoolMgr != null)
                m_ObjPoolMgr.SubLoadList(this);
        }

        return base.Notify(subject);
    }

}
