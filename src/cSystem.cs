/*
 * Acts as the persistent root of the game: Awake keeps this object across scene loads, loads the
 * global key/value settings asset, and publishes each manager singleton through static properties
 * after passing it through AttachManager. Start then restores saved preferences and applies their
 * volume, language, notification and sound values to the managers. Update can force a garbage
 * collection on a frame interval read from the settings. Static helpers share one Mersenne Twister
 * generator for random numbers, a screen-size type for size and aspect queries, and a server time
 * anchored to Time.realtimeSinceStartup.
 */
using UnityEngine;

using System;

using Library.Common;

/// <summary>
/// ゲームシステム
/// </summary>
[AddComponentMenu("Scripts/Manager/System")]
[DisallowMultipleComponent]
public class cSystem : cMonoBehaviourEx
{
	public static cPrefabFactory			PrefabFty				{ get; private set; }
	public static cThreadManager			ThreadMgr				{ get; private set; }
	public static cRealTime				RealTime				{ get; private set; }
	public static cIOManager				IOMgr					{ get; private set; }
	public static cConnectionManager		ConnectMgr				{ get; private set; }
	public static cAudioManager			AudioMgr				{ get; private set; }
	public static cSceneController			SceneCtrl				{ get; private set; }
	public static cAssetBundleManager		AssetBundleMgr			{ get; private set; }
	public static cDatabaseManager			DatabaseMgr				{ get; private set; }
	public static cLocalizeManager			LocalizeMgr				{ get; private set; }
	public static cLobiManagerManager		LobiMgr					{ get; private set; }
	public static cObjectPoolManager		ObjPoolMgr				{ get; private set; }
	public static cDebugManager			DebugMgr				{ get; private set; }
	public static cCameraManager			CameraMgr				{ get; private set; }
	public static cTouchManager			TouchMgr				{ get; private set; }
	public static cVIPGameManager			VIPGameMgr				{ get; private set; }
	public static cVIPServerConnectManager	VIPServerMgr			{ get; private set; }
	public static cVIPSystemManager		VIPSystemMgr			{ get; private set; }
	public static cVIPSocketManager		VIPSocketMgr			{ get; private set; }
	public static cPreferenceManager		PrefMgr					{ get; private set; }
	public static cPurchaseManager			PurchaseMgr				{ get; private set; }
	public static cNotificationManager		NotificationMgr			{ get; private set; }
	public static cSystemSEManager			SystemSEMgr				{ get; private set; }
	public static cLogManager				LogManager				{ get; private set; }
		
	public static cSceneSetting GlobalDefine							{ get; private set; }
	
	/// <summary>
	/// Seeded from the tick count when the class is initialized; CheckAndCreateRandomPtr builds a
	/// new generator only if this field is null, so the seeding branch in Awake runs only in that
	/// case.
	/// </summary>
	private static PseudoRandom.MersenneTwister m_pRandMT	= new PseudoRandom.MersenneTwister((ulong)Environment.TickCount);

	//===========================================
	// 定数・列挙型
	//===========================================
	public enum eScreenSizeType
	{
		Type1080x1920,
		Type720x1280
	};

	// 背景透過テクスチャ情報
	public sealed class cTextureInfo
	{
		public Texture2D Texture			{ get; private set; }
		public Sprite Sprite				{ get; private set; }

		/// <summary>
		/// Loads the same Resources path twice, once as a Texture2D and once as a Sprite; either
		/// property is null when nothing of that type is found at the path.
		/// </summary>
		public cTextureInfo(string resources_path)
		{
			this.Texture	= Resources.Load<Texture2D>(resources_path);
			this.Sprite		= Resources.Load<Sprite>(resources_path);
		}
	};

	/// <summary>
	/// Set to Type720x1280 in Awake and read by the parameterless size and aspect helpers.
	/// </summary>
	private static eScreenSizeType			m_eScreenSizeType;			//表示方法

	public static string					ApplicationVersion			{ get; private set; }
	/// <summary>
	/// This and m_pAppTime form one anchor: the server time and the realtimeSinceStartup value at
	/// which it was received, from which GetServerDate advances.
	/// </summary>
	private static DateTime					m_pServerTime				= new DateTime();
	private static float					m_pAppTime					= 0;

	public static cTextureInfo				TransparencyImage			{ get; private set; }

	// ガベージコレクション強制実行間隔 - int
	private static int						m_GabageCollectionInterval	= 0;
			
	//=================================
	// public関数
	//=================================
	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(this);

		m_eScreenSizeType	= eScreenSizeType.Type720x1280;
		PrefabFty		= new cPrefabFactory();

		// 初期シード値の設定
		if (CheckAndCreateRandomPtr())
		{
			SetRandomSeed((ulong)Environment.TickCount);
		}

		// グローバル設定のロード
		GlobalDefine = Resources.Load<cSceneSetting>("Settings/GlobalSetting");
		if (GlobalDefine)
		{
			// TryParse leaves the interval at 0 when the key is missing or not a number, which
			// turns off the forced collection in Update.
			int.TryParse(GlobalDefine.GetValue("GABAGE_COLLECTION_INTERVAL"), out m_GabageCollectionInterval);
		}

		// 「透明」スプライトの作成
		cSystem.TransparencyImage	= new cTextureInfo(GlobalDefine.GetValue("TRANSPARENT_TEXTURE_PATH"));

		// 各クラスの初期化
		LogManager			= AttachManager(LogManager, cLogManager.Instance);
		ThreadMgr			= AttachManager(ThreadMgr, cThreadManager.Instance);
		RealTime			= AttachManager(RealTime, cRealTime.Instance);
		IOMgr				= AttachManager(IOMgr, cIOManager.Instance);
		ConnectMgr			= AttachManager(ConnectMgr, cConnectionManager.Instance);
		AudioMgr			= AttachManager(AudioMgr, cAudioManager.Instance);
		SceneCtrl			= AttachManager(SceneCtrl, cSceneController.Instance);
		AssetBundleMgr		= AttachManager(AssetBundleMgr, cAssetBundleManager.Instance);
		DatabaseMgr		= AttachManager(DatabaseMgr, cDatabaseManager.Instance);
		LocalizeMgr		= AttachManager(LocalizeMgr, cLocalizeManager.Instance);
		LobiMgr			= AttachManager(LobiMgr, cLobiManagerManager.Instance);
		ObjPoolMgr			= AttachManager(ObjPoolMgr, cObjectPoolManager.Instance);
		CameraMgr			= AttachManager(CameraMgr, cCameraManager.Instance);
		TouchMgr			= AttachManager(TouchMgr, cTouchManager.Instance);
		VIPGameMgr			= AttachManager(VIPGameMgr, cVIPGameManager.Instance);
		VIPServerMgr		= AttachManager(VIPServerMgr, cVIPServerConnectManager.Instance);
		VIPSystemMgr		= AttachManager(VIPSystemMgr, cVIPSystemManager.Instance);
		VIPSocketMgr		= AttachManager(VIPSocketMgr, cVIPSocketManager.Instance);
		PrefMgr			= AttachManager(PrefMgr, cPreferenceManager.Instance);
		PurchaseMgr		= AttachManager(PurchaseMgr, cPurchaseManager.Instance);
		NotificationMgr	= AttachManager(NotificationMgr, cNotificationManager.Instance);
		SystemSEMgr		= AttachManager(SystemSEMgr, cSystemSEManager.Instance);
		DebugMgr			= AttachManager(DebugMgr, cDebugManager.Instance);

		// 必ず書き出してほしい
		if (Utils.IsAvailableDebug())
		{
			LogManager.AutoToFile = true;
		}

		// ネットワーク設定
		{
			int auto_try_count;
			// AutoRetryCount is changed only when the setting parses as an int; otherwise the
			// manager keeps its own value.
			if(int.TryParse(GlobalDefine.GetValue("NETWORK_HIDE_RETRY_COUNT"), out auto_try_count))
			{
				ConnectMgr.AutoRetryCount = auto_try_count;
			}
		}

		// ローカライズ設定
		Entity_Localize localize_setting = Resources.Load<Entity_Localize>("Settings/Localize");
		// A missing Localize asset is logged, and startup goes on without InitDefineData.
		if(localize_setting)
		{
			cSystem.LocalizeMgr.InitDefineData(localize_setting);
		}
		else
		{
			Log.Error("[ERROR] System => Localizeの設定データがありません。以下のフォルダにScriptableObjectを設置してください(Resource/Settings/)");
		}
		
		this.DebugStart();
	}

	protected override void Start()
	{
		base.Start();

		// 設定復元
		PrefMgr.Initialize();
		// The volume, language, notification and sound values below are all read from
		// PrefMgr.SaveData after these load calls.
		PrefMgr.LoadSystem();
		PrefMgr.LoadAccount();
		PrefMgr.LoadReceipt();

		// 音量設定
		AudioMgr.SetVolume(cAudioManager.eSoundType.BGM,	PrefMgr.SaveData.VolumeBGM);
		AudioMgr.SetVolume(cAudioManager.eSoundType.SE,	PrefMgr.SaveData.VolumeSE);
		AudioMgr.SetVolume(cAudioManager.eSoundType.Voice, PrefMgr.SaveData.VolumeVoice);
		AudioMgr.SetVolume(cAudioManager.eSoundType.Jingle, PrefMgr.SaveData.VolumeJingle);

		// 言語設定
		LocalizeMgr.Language = PrefMgr.SaveData.Language;

		// プッシュ通知設定
		NotificationMgr.SetEnabled(PrefMgr.SaveData.IsNotification);

		// 音を有効にする
		AudioMgr.ActiveListener(PrefMgr.SaveData.IsSound);
		
		// ベーシックリソースのロード
		CommonResource.LoadOnInit();
	}

	protected override void Update()
	{
		base.Update();

		// ガベージコレクション強制実行
		if(m_GabageCollectionInterval > 0)
		{
			// Example: an interval of 300 collects on frames 300, 600, 900 and so on.
			if(Time.frameCount % m_GabageCollectionInterval == 0)
			{
				cSystem.CollectGarbage(false);
			}
		}
	}

	// Managerクラスアタッチ関数
	private T AttachManager<T>(T target, T instance) where T : Library.DesignPattern.cSingleton<T>
	{
		// The incoming target value is discarded; the result is always the instance, and
		// SafeSetParent is called only when it tests true.
		target = instance;
		if(target)
		{
			target.SafeSetParent(this);
		}
		return target;
	}

	/// <summary>
	/// ガベージコレクト強制実行
	/// </summary>
	public static void CollectGarbage(bool is_show_log = true)
	{
		System.GC.Collect();
	}

	/// <summary>
	/// マネージャリセット
	/// </summary>
	public static void ResetManager()
	{
		// Only the camera and audio managers are disposed here.
		cSystem.CameraMgr.DisposeAll();
		cSystem.AudioMgr.DisposeAll();
	}

	//=================================
	// private関数
	//=================================

	// MathRand初期化
	private static bool CheckAndCreateRandomPtr()
	{
		// クラスが作成されているかどうか
		if(m_pRandMT == null)
		{
			m_pRandMT = new PseudoRandom.MersenneTwister();
		}
		else
		{
			// 作成済み
			return false;
		}
		return true;
	}

	// デバックコード
	private void DebugStart()
	{
	}

	//=================================
	// public +static関数
	//=================================
	/// <summary>
	/// ランダムのシードを設定
	/// </summary>
	public static void SetRandomSeed(ulong seed)
	{
		// MathRand初期化
		CheckAndCreateRandomPtr();
		// シード値の設定
		m_pRandMT.SetSeed(seed);
	}

	/// <summary>
	/// サーバー時間を設定
	/// </summary>
	public static void SetServerTime(string timeStamp)
	{
		m_pServerTime = cUnixTimeUtility.ConvertToDateTime(timeStamp);
		m_pAppTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// 画面サイズを取得する
	/// </summary>
	public static Size GetScreenSize()
	{
		return GetScreenSize(m_eScreenSizeType);
	}

	/// <summary>
	/// 画面サイズを取得する
	/// </summary>
	public static Size GetScreenSize(eScreenSizeType type)
	{
		switch (type)
		{
		case eScreenSizeType.Type1080x1920:
			return new Size(1080, 1920);

		case eScreenSizeType.Type720x1280:
			return new Size(720, 1280);

		default:
			return new Size(0, 0);
		}
	}

	/// <summary>
	/// サイズの縦横比を取得する
	/// </summary>
	public static Size GetAspect()
	{
		return GetAspect(m_eScreenSizeType);
	}

	/// <summary>
	/// サイズの縦横比を取得する
	/// </summary>
	public static Size GetAspect(eScreenSizeType type)
	{
		switch (type)
		{
		case eScreenSizeType.Type1080x1920:
		case eScreenSizeType.Type720x1280:
			return new Size(9, 16);
		}
		return new Size();
	}
	/// <summary>
	/// 端末の縦横比を想定サイズの「倍」で取得
	/// </summary>
	public static Vector2 GetTargetAspect()
	{
		// Example: a 1080x2340 portrait screen against the 720x1280 layout gives (1.5, about
		// 1.83).
		Size	size = GetScreenSize();
		float	width = (float)Screen.width;
		float	height = (float)Screen.height;

		// 縦横が逆の場合スワップ
		bool	is_swap = false;
		// 考慮サイズが縦持ち
		if (size.w > size.h && width < height)
		{
			is_swap = true;
		}
		// 考慮サイズが横持ち
		if (size.w < size.h && width > height)
		{
			is_swap = true;
		}
		// The swap happens only when layout and screen differ in orientation, so a landscape
		// 2340x1080 screen gives the same result as its portrait form.
		if (is_swap)
		{
			var temp = width;
			width = height;
			height = temp;
		}

		return new Vector2(width / size.w, height / size.h);
	}

	/// <summary>
	/// プラットフォームの名前を取得
	/// </summary>
	public static string GetPlatformName()
	{
		// Returns the same name whatever the platform.
		return "Android";
	}
	
	/// <summary>
	/// 指定した範囲の内の整数の乱数を返す
	/// </summary>
	public static int GetRandom(int min, int max)
	{
		// MathRand初期化
		CheckAndCreateRandomPtr();

		// Both ends are inclusive. The draw is scaled onto the range size, counted in 64 bits so
		// the whole int range fits: min 1 and max 6 gives 6 values.
		long range = (long)max - min + 1;
		// Example with min 1 and max 6: a draw of 0 gives 1; a draw of 2147483648 gives 3.0,
		// truncated to 3, plus 1 is 4; the largest draw, 4294967295, gives about 5.9999, truncated
		// to 5, so 6 is the top.
		return (int)((long)(m_pRandMT.GetRand_uint32() * (range / 4294967296.0)) + min);
	}

	/// <summary>
	/// 指定した範囲の内の実数の乱数を返す
	/// </summary>
	public static float GetRandom(float min, float max)
	{
		// Scales the unit draw onto the span: min 2, max 4 and a draw of 0.25 give 2.5.
		return GetRandom() * (max - min) + min;
	}

	/// <summary>
	/// 0.0～1.0の実数の乱数を返す
	/// </summary>
	public static float GetRandom()
	{
		// MathRand初期化
		CheckAndCreateRandomPtr();

		return (float)m_pRandMT.GetRand_real2();
	}

	/// <summary>
	/// 乱数を真偽値で返す
	/// </summary>
	public static bool GetRandomBoolean()
	{
		// True only when the draw is above 0.5.
		return (cSystem.GetRandom() <= 0.5f ? 0 : 1) != 0;
	}

	/// <summary>
	/// サーバ時間を返す。
	/// </summary>
	public static DateTime GetServerDate()
	{
		// Before SetServerTime is called, the anchor is the default DateTime with an app time of
		// 0, so the result is that default advanced by the seconds since startup.
		return cUnixTimeUtility.AddDateTime(m_pServerTime, Time.realtimeSinceStartup - m_pAppTime);
	}

	public override bool Notify(cMonoBehaviourEx subject)
	{
		return base.Notify(subject);
	}
};
