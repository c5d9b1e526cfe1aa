/*
 * Keeps loaded assets in a two-level table keyed by asset bundle name and then asset name, where
 * each entry is a cObjectPoolData component added to the manager's own GameObject. SetObjectPool
 * either starts a load from an asset bundle through RequestLoad, or wraps objects already in hand
 * (from Resources or passed directly) under the NONE_ASSET_BUNDLE key through SetLoadData. The
 * getters look up an entry and ask it for typed data, a sprite, a lazily built GameObject or
 * Material, or an AudioSource. Release and ReleaseAll tear entries down in a fixed order of
 * events, instance destruction and bundle release, and the manager survives scene loads so the
 * table outlives each scene.
 */
using UnityEngine;

using System.Collections.Generic;

using Library.Common;
using Library.DesignPattern;

[AddComponentMenu("Scripts/Manager/ObjectPoolManager")]
public class cObjectPoolManager : cSingleton<cObjectPoolManager> {
    /// <summary>
    /// Bundle key for Resources and directly supplied objects. Release never releases an asset
    /// bundle for it and never drops its inner dictionary once created, even when that dictionary
    /// is empty.
    /// </summary>
    public const string NONE_ASSET_BUNDLE = "NoneAssetBundle";

    /// <summary>
    /// Maps bundle name to asset name to pool entry. A stored entry may be null; every lookup
    /// checks both keys first, and the typed getters also check for a null entry, returning null or
    /// default instead of throwing.
    /// </summary>
    private Dictionary< string, Dictionary< string, cObjectPoolData > > PoolObject = new Dictionary< string, Dictionary< string, cObjectPoolData > >();

    /// <summary>
    /// Pool entries added with AddLoadList and removed with SubLoadList; nothing else in this class
    /// reads or changes it apart from LoadCount.
    /// </summary>
    private List< cObjectPoolData > LoadList = new List< cObjectPoolData >();

    /// <summary>
    /// Number of items currently in LoadList; an entry added twice counts twice.
    /// </summary>
    public int LoadCount { get { return this.LoadList.Count; } }

    //---------------------------------------------------------------------------
    //! @brief      ロードリストの追加を行います。
    //!
    //! @param[in]  cObjectPoolData poolData ロードリスト.
    //! @retval     なし.
    //---------------------------------------------------------------------------
    public void AddLoadList( cObjectPoolData poolData ) { this.LoadList.Add( poolData ); }

    /// <summary>
    /// List.Remove drops only the first matching item, so an entry added twice needs two calls, and
    /// removing one that is absent does nothing.
    /// </summary>
    public void SubLoadList( cObjectPoolData poolData ) { this.LoadList.Remove( poolData ); }
    
    protected override void Awake()
    {
        base.Awake();

        // Keeps the manager's GameObject alive across scene loads, so the pooled entries, which
        // are components on that object, are not destroyed with the scene.
        DontDestroyOnLoad( this );

        this.PoolObject.Clear();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    ///---------------------------------------------------------------------------
    //! @brief      オブジェクトを解放します。
    //!
    //! @param[in]  string   assetBundle アセットバンドル.
    //! @param[in]  string   asset       アセットファイル.
    //! @retval     なし.
    //---------------------------------------------------------------------------
    public void Release( string assetBundle, string asset )
    {
        // Unknown bundle or asset names make Release a no-op, so a second release of the same pair
        // does nothing.
        if ( !this.PoolObject.ContainsKey( assetBundle ) ) return;
        if ( !this.PoolObject[ assetBundle ].ContainsKey( asset ) ) return;

        // A null entry holds nothing to tear down, so only its key is removed.
        if ( this.PoolObject[ assetBundle ][ asset ] == null )
        {
            this.PoolObject[ assetBundle ].Remove( asset );
            return;
        }

        // DestoryAwake fires first, while the created instance, the loaded data and the bundle are
        // all still present, so listeners can still reach them.
        this.PoolObject[ assetBundle ][ asset ].Invoke( cObjectPoolData.eEvntType.DestoryAwake );

        if ( this.PoolObject[ assetBundle ][ asset ].CreateObj != null &&
             this.PoolObject[ assetBundle ][ asset ].CreateObj.GameObject != null )
        {
            // Destroys the instance created from the entry, if there is one, before its source
            // bundle is released.
            Destroy( this.PoolObject[ assetBundle ][ asset ].CreateObj.GameObject );
        }

        // Only entries whose Data was set and that came from a real bundle release it; objects
        // under NONE_ASSET_BUNDLE have no bundle to hand back.
        if ( this.PoolObject[ assetBundle ][ asset ].Data != null &&
             assetBundle != NONE_ASSET_BUNDLE )
        {
            cSystem.AssetBundleMgr.Release( assetBundle, false );
        }

        // Destory fires after the instance and bundle are gone but before Clear empties the entry.
        this.PoolObject[ assetBundle ][ asset ].Invoke( cObjectPoolData.eEvntType.Destory );
        this.PoolObject[ assetBundle ][ asset ].Clear();

        // Unity destroys the component at the end of the frame, but the next step removes it from
        // the table at once, so lookups stop returning it immediately.
        Destroy( this.PoolObject[ assetBundle ][ asset ] );

        this.PoolObject[ assetBundle ].Remove( asset );

        // Empty bundle dictionaries are dropped. E.g. bundle "a" holding "x" and "y": releasing
        // "x" leaves a count of 1 and keeps "a", while releasing "y" leaves 0 and removes "a". The
        // NONE_ASSET_BUNDLE dictionary is always kept.
        if ( assetBundle != NONE_ASSET_BUNDLE &&
             this.PoolObject[ assetBundle ].Count <= 0 )
        {
            this.PoolObject.Remove( assetBundle );
        }
    }

    //---------------------------------------------------------------------------
    //! @brief      すべてのオブジェクトを解放します。
    //!
    //! @param[in]  なし.
    //! @retval     なし.
    //---------------------------------------------------------------------------
    public void ReleaseAll()
    {
        // Keys are copied first because Release removes inner keys and, on the last asset of a
        // bundle, the outer key; changing a Dictionary while enumerating its own Keys would throw.
        List< string > key1 = new List< string >( this.PoolObject.Keys );

        foreach ( var assetBundle in key1 )
        {
            // This bundle key is still present here, because Release removes it only while
            // releasing one of its own assets inside this inner loop.
            List< string > key2 = new List< string >( this.PoolObject[ assetBundle ].Keys );

            foreach ( var asset in key2 )
            {
                this.Release( assetBundle, asset );
            }
        }
    }
    
    //---------------------------------------------------------------------------
    //! @brief      登録されているオブジェクトプールの情報を取得します。
    //!
    //! @param[in]  cnxDefine.cAssetBundleInfo assetBundleInfo アセットバンドルの情報.
    //! @retval     オブジェクトプールに登録されているインスタンス.
    //---------------------------------------------------------------------------
    public cObjectPoolData GetObjectPoolData( cnxDefine.cAssetBundleInfo assetBundleInfo )
    {
        // A null info logs a warning and returns null rather than throwing; the other info
        // overloads below follow the same pattern.
        if ( assetBundleInfo == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return default( cObjectPoolData );
        }
        return this.GetObjectPoolData( assetBundleInfo.AssetBundle, assetBundleInfo.Asset );
    }
    //---------------------------------------------------------------------------
    //! @brief      登録されているオブジェクトプールの情報を取得します。
    //!
    //! @param[in]  string assetBundle アセットバンドル.
    //! @param[in]  string asset アセット.
    //! @retval     オブジェクトプールに登録されているインスタンス.
    //---------------------------------------------------------------------------
    public cObjectPoolData GetObjectPoolData( string assetBundle, string asset )
    {
        // Returns the stored entry as is, which may be null or an entry whose Data is not yet set.
        if ( !this.PoolObject.ContainsKey( assetBundle ) ) return default( cObjectPoolData );
        if ( !this.PoolObject[ assetBundle ].ContainsKey( asset ) ) return default( cObjectPoolData );

        return this.PoolObject[ assetBundle ][ asset ];
    }

    //---------------------------------------------------------------------------
    //! @brief      登録されているオブジェクトプールの情報を取得します。
    //!
    //! @param[in]  cnxDefine.cAssetBundleInfo assetBundleInfo アセットバンドルの情報.
    //! @retval     オブジェクトプールに登録されているインスタンス.
    //---------------------------------------------------------------------------
    public Type GetObjectPoolData< Type >( cnxDefine.cAssetBundleInfo assetBundleInfo ) where Type : Object
    {
        // The same null-info guard; default here is null for any UnityEngine.Object type.
        if ( assetBundleInfo == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return default( Type );
        }
        return this.GetObjectPoolData<Type>( assetBundleInfo.AssetBundle, assetBundleInfo.Asset );
    }

    //---------------------------------------------------------------------------
    //! @brief      登録されているオブジェクトプールの情報を取得します。
    //!
    //! @param[in]  string assetBundle アセットバンドル.
    //! @param[in]  string asset アセット.
    //! @retval     オブジェクトプールに登録されているインスタンス.
    //---------------------------------------------------------------------------
    public Type GetObjectPoolData< Type >( string assetBundle, string asset ) where Type : Object
    {
        // Type is constrained to UnityEngine.Object and the entry does the conversion through
        // GetLoadData; a missing key or a null entry gives default (null).
        if ( !this.PoolObject.ContainsKey( assetBundle ) ) return default( Type );
        if ( !this.PoolObject[ assetBundle ].ContainsKey( asset ) ) return default( Type );

        cObjectPoolData poolData = this.PoolObject[ assetBundle ][ asset ];

        if ( poolData == null ) return default( Type );

        return poolData.GetLoadData< Type >();
    }
    //---------------------------------------------------------------------------
    //! @brief      ShaderのみアタッチされたGameObjectを取得します。
    //!
    //! @param[in]  cnxDefine.cAssetBundleInfo assetBundleInfo アセットバンドルの情報.
    //! @retval     オブジェクトプールに登録されているインスタンス.
    //---------------------------------------------------------------------------
    public GameObject GetReAttachShaderGameObject( cnxDefine.cAssetBundleInfo assetBundleInfo )
    {
        if ( assetBundleInfo == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return null;
        }
        return this.GetReAttachShaderGameObject( assetBundleInfo.AssetBundle, assetBundleInfo.Asset );
    }

    //---------------------------------------------------------------------------
    //! @brief      ShaderのみアタッチされたGameObjectを取得します。
    //!
    //! @param[in]  string assetBundle アセットバンドル.
    //! @param[in]  string asset アセット.
    //! @retval     オブジェクトプールに登録されているインスタンス.
    //---------------------------------------------------------------------------
    public GameObject GetReAttachShaderGameObject( string assetBundle, string asset )
    {
        if ( !this.PoolObject.ContainsKey( assetBundle ) ) return null;
        if ( !this.PoolObject[ assetBundle ].ContainsKey( asset ) ) return null;

        cObjectPoolData poolData = this.PoolObject[ assetBundle ][ asset ];

        if ( poolData == null ) return null;

        // The GameObject is built lazily: the first call creates it through CreateGameObject, and
        // later calls return that same cached object until the entry is released.
        GameObject gameObject = poolData.LoadGameObject;
        if ( gameObject != null ) return gameObject;

        poolData.CreateGameObject();
        
        // Read again after creation; if CreateGameObject leaves it unset, null is returned.
        return poolData.LoadGameObject;
    }

    public Sprite GetSprite( cnxDefine.cAssetBundleInfo asset_bundle_info, string sprite_name = "" )
    {
        if ( asset_bundle_info == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return null;
        }
        return this.GetSprite( asset_bundle_info.AssetBundle, asset_bundle_info.Asset, sprite_name );
    }

    /// <summary>
    /// sprite_name is passed unchanged to the entry's GetLoadData_Sprite, which chooses the sprite;
    /// this method does no name matching of its own.
    /// </summary>
    public Sprite GetSprite( string asset_bundle, string asset, string sprite_name = "" )
    {
        if ( !this.PoolObject.ContainsKey( asset_bundle ) ) return null;
        if ( !this.PoolObject[ asset_bundle ].ContainsKey( asset ) ) return null;

        cObjectPoolData poolData = this.PoolObject[ asset_bundle ][ asset ];

        if ( poolData == null ) return null;

        return poolData.GetLoadData_Sprite( sprite_name );
    }

    //---------------------------------------------------------------------------
    //! @brief      登録してあるMaterial情報を取得する.
    //!
    //! @param[in]  cnxDefine.cAssetBundleInfo asset_bundle_info アセットバンドルの情報.
    //! @retval     Material アセットのオブジェクトプールに登録されているキャッシュ.
    //---------------------------------------------------------------------------
    public Material GetMaterial( cnxDefine.cAssetBundleInfo asset_bundle_info )
    {
        if ( asset_bundle_info == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return null;
        }
        return this.GetMaterial( asset_bundle_info.AssetBundle, asset_bundle_info.Asset );
    }
    //---------------------------------------------------------------------------
    //! @brief      登録してあるMaterial情報を取得する.
    //!
    //! @param[in]  string asset_bundle アセットバンドル.
    //! @param[in]  string asset アセット.
    //! @retval     Material アセットのオブジェクトプールに登録されているキャッシュ.
    //---------------------------------------------------------------------------
    public Material GetMaterial( string asset_bundle, string asset )
    {
        if ( !this.PoolObject.ContainsKey( asset_bundle ) ) return null;
        if ( !this.PoolObject[ asset_bundle ].ContainsKey( asset ) ) return null;

        cObjectPoolData poolData = this.PoolObject[ asset_bundle ][ asset ];

        if ( poolData == null ) return null;

        // The Material is created on the first request and cached on the entry, so later callers
        // for the same bundle and asset get the same LoadMaterial reference.
        if ( poolData.LoadMaterial == null ) poolData.CreateMaterial();
        return poolData.LoadMaterial;
    }

    //---------------------------------------------------------------------------
    //! @brief      登録してあるAudioClipからAudioSourceを生成する.
    //!
    //! @param[in]  cnxDefine.cAssetBundleInfo assetBundleInfo アセットバンドルの情報.
    //! @retval     AudioSource AudioSourceを設定済みのオブジェクト.
    //---------------------------------------------------------------------------
    public AudioSource RegisterAudioSource( cnxDefine.cAssetBundleInfo assetBundleInfo )
    {
        if ( assetBundleInfo == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return null;
        }
        return this.RegisterAudioSource( assetBundleInfo.AssetBundle, assetBundleInfo.Asset );
    }
    //---------------------------------------------------------------------------
    //! @brief      登録してあるAudioClipからAudioSourceを生成する.
    //!
    //! @param[in]  string assetBundle アセットバンドル.
    //! @param[in]  string asset アセット.
    //! @retval     AudioSource AudioSourceを設定済みのオブジェクト.
    //---------------------------------------------------------------------------
    public AudioSource RegisterAudioSource( string assetBundle, string asset )
    {
        if ( !this.PoolObject.ContainsKey( assetBundle ) ) return null;
        if ( !this.PoolObject[ assetBundle ].ContainsKey( asset ) ) return null;

        cObjectPoolData poolData = this.PoolObject[ assetBundle ][ asset ];

        if ( poolData == null ) return null;

        // Each call is forwarded to the entry, which decides whether a new AudioSource is made
        // each time.
        return poolData.RegisterAudioSource();
    }

    ///---------------------------------------------------------------------------
    //! @brief      オブジェクトを格納します。
    //!
    //! @param[in]  cnxDefine.cAssetBundleInfo assetBundleInfo アセットバンドルの情報.
    //! @param[in]  UnityAction< cObjectPoolData > loadComplete 読み込み完了時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > loadError    読み込みエラー時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > loadTimeOut  読み込みタイムアウト時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > destoryAwake 削除準備時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > destory      削除直前時イベント.
    //! @param[in]  object[] argument  実行時に引き渡すパラメータ.
    //! @param[in]  bool     interruptLoad 割り込みで読み込むかどうか.
    //! @param[in]  bool     forthLoad     強制的に読み込み直すかどうか.
    //! @retval     bool 格納できたかどうか.
    //---------------------------------------------------------------------------
    public bool SetObjectPool( cnxDefine.cAssetBundleInfo assetBundleInfo, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadComplete = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadError = null,
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadTimeOut = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > destoryAwake = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > destory = null,
                               object[] argument = null,
                               bool interruptLoad = false,
                               bool forthLoad = false )
    {
        // This null check is the only place these forwarding overloads return false; the string
        // overload they reach returns true on every path.
        if ( assetBundleInfo == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return false;
        }

        return this.SetObjectPool( assetBundleInfo.AssetBundle,
                                   assetBundleInfo.Asset,
                                   loadComplete, 
                                   loadError,
                                   loadTimeOut, 
                                   destoryAwake,
                                   destory,
                                   argument,
                                   interruptLoad,
                                   forthLoad );
    }

    public bool SetObjectPool( string assetBundle, 
                               string asset, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> loadComplete = null, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> loadError = null,
                               UnityEngine.Events.UnityAction<cObjectPoolData> loadTimeOut = null, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> destoryAwake = null, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> destory = null,
                               object[] argument = null,
                               bool interruptLoad = false,
                               bool forthLoad = false )
    {
        // An untyped request: the entry is initialised with typeof(object) and with
        // load_multi_sprite false.
        return this.SetObjectPool( assetBundle,
                                   asset,
                                   typeof( object ),
                                   false,
                                   loadComplete, 
                                   loadError,
                                   loadTimeOut, 
                                   destoryAwake,
                                   destory,
                                   argument,
                                   interruptLoad,
                                   forthLoad );
    }

    /// <summary>
    /// Type has no constraint and reaches the entry only as a System.Type, together with
    /// load_multi_sprite.
    /// </summary>
    public bool SetObjectPool< Type >( cnxDefine.cAssetBundleInfo assetBundleInfo, 
                                       bool load_multi_sprite,
                                       UnityEngine.Events.UnityAction< cObjectPoolData > loadComplete = null, 
                                       UnityEngine.Events.UnityAction< cObjectPoolData > loadError = null,
                                       UnityEngine.Events.UnityAction< cObjectPoolData > loadTimeOut = null, 
                                       UnityEngine.Events.UnityAction< cObjectPoolData > destoryAwake = null, 
                                       UnityEngine.Events.UnityAction< cObjectPoolData > destory = null,
                                       object[] argument = null,
                                       bool interruptLoad = false,
                                       bool forthLoad = false )
    {
        if ( assetBundleInfo == null )
        {
            Log.Warn( "AssetBundleInfoの情報の読み込みに失敗しました。" );
            return false;
        }

        return this.SetObjectPool( assetBundleInfo.AssetBundle,
                                   assetBundleInfo.Asset,
                                   typeof( Type ),
                                   load_multi_sprite,
                                   loadComplete, 
                                   loadError,
                                   loadTimeOut, 
                                   destoryAwake,
                                   destory,
                                   argument,
                                   interruptLoad,
                                   forthLoad );
    }
    
    public bool SetObjectPool( string assetBundle, 
                               string asset, 
                               System.Type type,
                               bool load_multi_sprite,
                               UnityEngine.Events.UnityAction<cObjectPoolData> loadComplete = null, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> loadError = null,
                               UnityEngine.Events.UnityAction<cObjectPoolData> loadTimeOut = null, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> destoryAwake = null, 
                               UnityEngine.Events.UnityAction<cObjectPoolData> destory = null,
                               object[] argument = null,
                               bool interruptLoad = false,
                               bool forthLoad = false )
    {
        // Creates the bundle dictionary the first time a bundle name is used.
        if ( !this.PoolObject.ContainsKey( assetBundle ) )
        {
            this.PoolObject[ assetBundle ] = new Dictionary< string, cObjectPoolData >();
        }

        // An existing non-null entry is reused unless forthLoad is set or the entry reported a
        // load error; a key holding null falls straight through and is overwritten.
        if ( this.PoolObject[ assetBundle ].ContainsKey( asset ) &&
             this.PoolObject[ assetBundle ][ asset ] != null )
        {
            if ( forthLoad == false )
            {
                // Already loaded: returns true without attaching the callbacks passed to this
                // call, so loadComplete and the others given here are not run.
                if ( this.PoolObject[ assetBundle ][ asset ].Data != null ) return true;
                // No data and no load error: also returns true and ignores the new callbacks. With
                // forthLoad false, Data null and IsLoadError true, control falls through and the
                // asset is loaded again.
                if ( !this.PoolObject[ assetBundle ][ asset ].IsLoadError ) return true;
            }

            // Reached for forthLoad or for an errored entry. Release may remove the whole bundle
            // dictionary when this was its last asset, so the dictionary is recreated just below.
            this.Release( assetBundle, asset );

            if ( !this.PoolObject.ContainsKey( assetBundle ) )
            {
                this.PoolObject[ assetBundle ] = new Dictionary<string, cObjectPoolData>();
            }
        }

        // Each entry is a separate cObjectPoolData component on the GameObject reached through
        // m_pInfo, so all entries share the manager's GameObject and its lifetime across scenes.
        cObjectPoolData poolData = this.m_pInfo.GameObject.AddComponent< cObjectPoolData >();
        poolData.Initialize( this, assetBundle, asset, interruptLoad, argument, type, load_multi_sprite );

        poolData.Set( cObjectPoolData.eEvntType.LoadComplete, loadComplete );
        poolData.Set( cObjectPoolData.eEvntType.LoadError   , loadError    );
        poolData.Set( cObjectPoolData.eEvntType.LoadTimeOut   , loadTimeOut    );
        poolData.Set( cObjectPoolData.eEvntType.DestoryAwake, destoryAwake );
        poolData.Set( cObjectPoolData.eEvntType.Destory     , destory      );

        // The load is requested before the entry is stored in the table, so the entry becomes
        // visible to lookups only once RequestLoad returns.
        poolData.RequestLoad();

        this.PoolObject[ assetBundle ][ asset ] = poolData;

        return true;
    }

    /// <summary>
    /// Resources path variant: unlike the bundle overloads it takes no loadTimeOut or interruptLoad
    /// and returns nothing, reporting failure only through loadError.
    /// </summary>
    public void SetObjectPool( string path,
                               bool loadAll = false,
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadComplete = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadError = null,
                               UnityEngine.Events.UnityAction< cObjectPoolData > destoryAwake = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > destory = null,
                               object[] argument = null,
                               bool forthLoad = false )
    {
        // A null or empty path logs a warning and calls loadError with null, because no entry
        // exists to pass.
        if ( string.IsNullOrEmpty( path ) )
        {
            Log.Warn( "リソースファイルのパスが無効な為、オブジェクトプールに格納する事が出来ません。" );
            if( !( loadError == null ) )
            {
                loadError( null );
            }
            return;
        }

        if( loadAll == true )
        {
            // All assets at the path become a single entry keyed by the path itself.
            var objs = Resources.LoadAll( path );
            this.SetObjectPool( objs, path, loadComplete, loadError, destoryAwake, destory, argument ,forthLoad );
        }
        else
        {
            // A single asset is keyed by its own name, not by the path; e.g. path "UI/Icon"
            // loading an object named "Icon" is stored as "Icon". Resources.Load returns null when
            // nothing is found, and the Object overload reports that through loadError.
            var obj = Resources.Load( path );
            this.SetObjectPool( obj, loadComplete, loadError, destoryAwake, destory, argument, forthLoad );
        }
    }

    //---------------------------------------------------------------------------
    //! @brief      オブジェクトを格納します。
    //!
    //! @param[in]  Object Data         格納するオブジェクト.
    //! @param[in]  UnityAction< cObjectPoolData > loadComplete 読み込み完了時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > loadError    読み込みエラー時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > destoryAwake 削除準備時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > destory      削除直前時イベント.
    //! @param[in]  object[] argument  実行時に引き渡すパラメータ.
    //! @retval     なし.
    //---------------------------------------------------------------------------
    public void SetObjectPool( Object data,
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadComplete = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadError = null,
                               UnityEngine.Events.UnityAction< cObjectPoolData > destoryAwake = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > destory = null,
                               object[] argument = null,
                               bool forthLoad = false)
    {
        // Null data logs a warning and calls loadError(null); otherwise the object becomes a
        // one-element array stored under its name.
        if ( data == null )
        {
            Log.Warn( "データがnullの為、オブジェクトプールに格納する事が出来ません。" );
            if( !( loadError == null ) )
            {
                loadError( null );
            }
            return;
        }
        SetObjectPool( new object[]{ data }, data.name, loadComplete, loadError, destoryAwake, destory, argument, forthLoad );
    }

    //---------------------------------------------------------------------------
    //! @brief      オブジェクトを格納します。
    //!
    //! @param[in]  object[] Data       格納するオブジェクト.
    //! @param[in]  string   name       格納するオブジェクトの名前.
    //! @param[in]  UnityAction< cObjectPoolData > loadComplete 読み込み完了時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > loadError    読み込みエラー時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > destoryAwake 削除準備時イベント.
    //! @param[in]  UnityAction< cObjectPoolData > destory      削除直前時イベント.
    //! @param[in]  object[] argument  実行時に引き渡すパラメータ.
    //! @retval     なし.
    //---------------------------------------------------------------------------
    public void SetObjectPool( object[] data,
                               string name,
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadComplete = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > loadError = null,
                               UnityEngine.Events.UnityAction< cObjectPoolData > destoryAwake = null, 
                               UnityEngine.Events.UnityAction< cObjectPoolData > destory = null,
                               object[] argument = null,
                               bool forthLoad = false)
    {
        if ( data == null )
        {
            Log.Warn( "データがnullの為、オブジェクトプールに格納する事が出来ません。" );
            if( !( loadError == null ) )
            {
                loadError( null );
            }
            return;
        }

        // Supplied objects always go under NONE_ASSET_BUNDLE, whose dictionary is created on first
        // use.
        if ( !this.PoolObject.ContainsKey( NONE_ASSET_BUNDLE ) )
        {
            this.PoolObject[ NONE_ASSET_BUNDLE ] = new Dictionary<string, cObjectPoolData>();
        }

        // Only an entry whose Data is already set counts as a hit; a missing key, a null entry or
        // an entry without data is overwritten by a new entry below.
        if ( this.PoolObject[ NONE_ASSET_BUNDLE ].ContainsKey( name ) && 
             this.PoolObject[ NONE_ASSET_BUNDLE ][ name ] != null &&
             this.PoolObject[ NONE_ASSET_BUNDLE ][ name ].Data != null )
        {
            if ( forthLoad == false )
            {
                // Without forthLoad, the existing entry raises LoadComplete again using the
                // callbacks it was given when it was created; the callbacks passed to this call
                // are not attached.
                this.PoolObject[ NONE_ASSET_BUNDLE ][ name ].Invoke( cObjectPoolData.eEvntType.LoadComplete );
                return;
            }
            else
            {
                // With forthLoad, the old entry is fully released first; the check below recreates
                // the NONE_ASSET_BUNDLE dictionary if it is missing.
                this.Release( NONE_ASSET_BUNDLE, name );
                if ( !this.PoolObject.ContainsKey( NONE_ASSET_BUNDLE ) )
                {
                    this.PoolObject[ NONE_ASSET_BUNDLE ] = new Dictionary<string, cObjectPoolData>();
                }
            }
        }

        cObjectPoolData poolData = this.m_pInfo.GameObject.AddComponent< cObjectPoolData >();

        // Unlike the bundle path, the entry is stored in the table before it is initialised and
        // given its data.
        this.PoolObject[ NONE_ASSET_BUNDLE ][ name ] = poolData;

        // Initialised as untyped, with interruptLoad and load_multi_sprite both false.
        poolData.Initialize( this, NONE_ASSET_BUNDLE, name, false, argument, typeof( object ), false );

        poolData.Set( cObjectPoolData.eEvntType.LoadComplete, loadComplete );
        poolData.Set( cObjectPoolData.eEvntType.LoadError   , loadError    );
        // No LoadTimeOut callback is set here; this overload takes none and hands the data over
        // directly instead of calling RequestLoad.
        poolData.Set( cObjectPoolData.eEvntType.DestoryAwake, destoryAwake );
        poolData.Set( cObjectPoolData.eEvntType.Destory     , destory      );

        poolData.SetLoadData( data );
    }

    public bool HasObject( string name )
    {
        // Checks only names stored under NONE_ASSET_BUNDLE. It returns true as soon as the key
        // exists, even if the entry is null or has no data, and never finds bundle-loaded assets.
        if (!this.PoolObject.ContainsKey(NONE_ASSET_BUNDLE))
        {
            return false;
        }

        return this.PoolObject[NONE_ASSET_BUNDLE].ContainsKey(name);
    }

}
