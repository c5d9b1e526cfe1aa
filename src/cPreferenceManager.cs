/*
 * Keeps three data sets on disk in the persistent directory: settings and progress, account
 * identity, and purchase receipts. Each set is held in memory as one IDataInfo object. Awake
 * creates the objects, Initialize resets them, and each Load method swaps in the loaded object
 * only when LoadBase returns verified data, so a missing or rejected file leaves the current
 * object in place. SaveBase stamps the version, a random value and a hash before writing. LoadBase
 * recomputes that hash the same way. It moves any file that fails to read, lacks the Init flag or
 * has a mismatched hash to a timestamped backup.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using Library.Common;
using System.Collections.Generic;
using MiniJSON;
using VIPNetworkAPI;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Manager/PreferenceManager")]
public sealed class cPreferenceManager : Library.DesignPattern.cSingleton<cPreferenceManager>
{
	// 以下は各データのセーブバージョンを表す変数
	//--------------------------------------------------------------------
	public const int AccountDataVersion = 0;
	public const int ReceiptDataVersion = 0;
	public const int SaveDataVersion = 0;
	//--------------------------------------------------------------------

	public cSaveDataInfo SaveData { get; private set; }
	public cAccountDataInfo AccountData { get; private set; }
	public cReceiptDataInfo ReceiptData { get; private set; }

	static string GetAccountFileName()
	{
		return GetFilename("account");
	}

	static string GetReceiptFileName()
	{
		return GetFilename("receipt");
	}

	static string GetSaveFileName()
	{
		return GetFilename("save");
	}
	
    /// <summary>
    /// キー作成ユーティリティ
    /// </summary>
    public static string MakeKey(params object[] keys)
    {
        // Joins each argument's ToString with slashes, e.g. MakeKey("stage", 3) gives "stage/3". A
        // null argument throws, because ToString is called on it.
        return string.Join("/", keys.Select(n => n.ToString()).ToArray());
    }

    protected override void Awake()
    {
        base.Awake();

        // Only the account class calls Initialize from its constructor. The save and receipt
        // objects keep null lists until Initialize runs, so call it before using their list
        // members.
        this.SaveData = new cSaveDataInfo();
        this.AccountData = new cAccountDataInfo();
        this.ReceiptData = new cReceiptDataInfo();
    }

    public void Initialize()
    {
        // Resets the existing objects in place rather than creating new ones.
        this.SaveData.Initialize();
        this.AccountData.Initialize();
        this.ReceiptData.Initialize();
    }

	/// <summary>
	/// 本体データのロード
	/// </summary>
	public void LoadSystem()
    {
        // A null result keeps the current SaveData. That covers no file, a read error, a missing
        // flag or a hash mismatch.
        var save = this.LoadBase<cSaveDataInfo>(GetSaveFileName());
        if(save != null)
        {
            this.SaveData = save;
        }
    }

	/// <summary>
	/// 本体データの保存
	/// </summary>
	public void SaveSystem()
    {
        SaveBase<cSaveDataInfo>(this.SaveData, SaveDataVersion, GetSaveFileName());
    }

	/// <summary>
	/// アカウント情報のロード
	/// </summary>
	public void LoadAccount()
    {
        // As with LoadSystem, a rejected or absent file leaves the existing account object
        // untouched.
        var data = this.LoadBase<cAccountDataInfo>(GetAccountFileName());
        if (data != null)
        {
            this.AccountData = data;
        }
    }
	
	/// <summary>
	/// アカウント情報の保存
	/// </summary>
	public void SaveAccount()
    {
        SaveBase<cAccountDataInfo>(this.AccountData, AccountDataVersion, GetAccountFileName());
    }
	
	public void LoadReceipt()
	{
		var data = this.LoadBase<cReceiptDataInfo>(GetReceiptFileName());
		if (data != null)
		{
			this.ReceiptData = data;
		}
	}
	
	public void SaveReceipt()
	{
		SaveBase<cReceiptDataInfo>(this.ReceiptData, ReceiptDataVersion, GetReceiptFileName());
	}

	public static string GetAccountFilePath()
	{
		// This builds the same path as SaveBase and DeleteFile. The directory string is joined
		// straight to the file name, so the directory value is expected to end with a separator.
		return cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent) + GetAccountFileName();
	}

	/// <summary>
	/// データの保存
	/// </summary>
	static void SaveBase<T>(T data, int version, string filename) where T : class, IDataInfo
    {
        // A null object is skipped without writing or logging.
        if (data == null)
        {
            return;
        }

        string persistentDataPath = cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent);
        if (!Directory.Exists(persistentDataPath))
        {
            // The directory is created on the first save if it is absent.
            Directory.CreateDirectory(persistentDataPath);
        }

        string path = persistentDataPath + filename;
        data.Version = version;
        // A new random value is written on every save, so ManageValue changes even when nothing
        // else does.
        data.ManageValue = cSystem.GetRandom(int.MinValue, int.MaxValue);
		// Hash is blanked before hashing, so the stored hash covers every other field with an
		// empty Hash. LoadBase blanks it the same way before recomputing, and the two must stay in
		// step or every file fails verification.
		data.Hash = string.Empty;

        int _;
        data.Hash = cSystem.IOMgr.GetHash<T>(data, out _);

        cSystem.IOMgr.Write<T>(path, data, true);
        Log.Info("[SAVE] データ保存 (" + path + ")");
    }

	/// <summary>
	/// データのロード
	/// </summary>
	/// <param name="filename">ファイル名</param>
	/// <returns>ロードしたデータ（失敗時はnull）</returns>
	T LoadBase<T>(string filename) where T : class, IDataInfo
	{
		// Returns null when the directory or file is missing, when Read throws, when the Init flag
		// is absent or when the hash differs. Only the last three move the file aside.
		T returnValue = null;
		
		string persistentDataPath = cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent);
		if (Directory.Exists(persistentDataPath))
		{
			persistentDataPath += filename;
			if (File.Exists(persistentDataPath))
			{
				string errMsg = null;
				try
				{
					returnValue = cSystem.IOMgr.Read<T>(persistentDataPath, true);
				}
				catch (Exception ex)
				{
					// The unreadable file is renamed, so later loads no longer find it and the
					// next save writes a fresh one.
					MoveToBackup(persistentDataPath);
					errMsg = "[ERROR] ロードエラー (" + persistentDataPath + ") " + ex.ToString();
				}
				
				if (errMsg != null)
				{
					Log.Error(errMsg);
				}
			}
		}
		
		if (returnValue != null)
		{
			// フラグが有効かチェック
			if (IDataInfoFunc.IsManageFlag(returnValue, eFlag.Init))
			{
				// ハッシュを一旦取得
				var hash = returnValue.Hash;
				
				// ハッシュ安全化
				returnValue.Hash = string.Empty;
				
				// ハッシュ値を取得
				var newHash = cSystem.IOMgr.GetHash<T>(returnValue);
				
				// OnLoaded runs only after the hash matches, so any cleanup it does never touches
				// rejected data.
				if (newHash.Equals(hash))
				{
					returnValue.OnLoaded();
					Log.Info("[LOAD] ロード完了 (" + persistentDataPath + ")");
				}
				else
				{
					// A mismatch discards the object and renames the file, just as a read failure
					// does.
					MoveToBackup(persistentDataPath);
					Log.Error("[ERROR] ハッシュ値異常 (" + persistentDataPath + ")");
					returnValue = null;
				}
			}
			else
			{
				// A file whose ManageFlag does not report Init is treated like a corrupt one.
				MoveToBackup(persistentDataPath);
				Log.Error("[ERROR] フラグ異常 (" + persistentDataPath + ")");
				returnValue = null;
			}
		}
		
		return returnValue;
	}

	/// <summary>
	/// 指定ファイルを日付バックアップして移動
	/// </summary>
	void MoveToBackup(string path)
	{
		// Renames rather than deletes, so the rejected file stays beside the original with a dot
		// and a 14-digit timestamp added.
		if (File.Exists(path))
		{
			// Appends a timestamp suffix (24-hour clock) to the file name.
			File.Move(path, path + DateTime.Now.ToString(".yyyyMMddHHmmss"));
		}
	}

	/// <summary>
	/// ファイル名を取得
	/// </summary>
	public static string GetFilename(string name)
	{
        // Joins the lowercased environment name, an underscore, the data name and the binary
        // extension. For example, an ENV printing as Dev with "save" gives "dev_save" plus the
        // extension, so each environment keeps its own files.
        return ActiveNetwork.ENV.ToString()
                                .ToLower()
            + "_" + name + telvarenDefine.BIN_EXTENSION;
    }
	
	/// <summary>
	/// 全てのファイルを初期化
	/// </summary>
	public void ResetAllPreferenceFile()
	{
		// Deletes all three files, then resets the in-memory objects. Files that do not exist are
		// skipped inside DeleteFile.
		var files = new[]{ GetSaveFileName(), GetReceiptFileName(), GetAccountFileName() };
		foreach (var file in files)
		{
			DeleteFile(file);
		}
		
		Initialize();
	}

	/// <summary>
	/// レシートファイルの初期化
	/// </summary>
	public void ResetReceiptFile()
	{
		DeleteFile(GetReceiptFileName());
        // Only the receipt object is reset; save and account data stay as they are.
        this.ReceiptData.Initialize();
    }

	/// <summary>
	/// ファイル削除
	/// </summary>
	private static void DeleteFile(string filename)
	{
		string path = cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent) + filename;
		if (File.Exists (path)) {
			File.Delete (path);
		}
	}

    
    /// <summary>
    /// アカウントデータ
    /// </summary>
    public sealed class cAccountDataInfo : IDataInfo
    {
        public int Version { get; set; }
        public eFlag ManageFlag { get; set; }
        public int ManageValue { get; set; }
        public string Hash { get; set; }
        public int MemberId { get; set; }
        public string MemberRandKey { get; set; }

        public cAccountDataInfo()
        {
			// Calling Initialize here means a freshly built account object has no account yet.
			Initialize();
        }

        public void Initialize()
        {
			this.Version = AccountDataVersion;
            IDataInfoFunc.AddManageFlag(this, eFlag.Init);

            // -1 marks "no account"; HasAccount tests exactly this value.
            this.MemberId = -1;
            this.MemberRandKey = string.Empty;
        }

        public void OnLoaded()
        {
        }

        public bool HasAccount()
        {
            return this.MemberId != -1;
        }
    }
    
    /// <summary>
    /// IAPデータ
    /// </summary>
    public sealed class cReceiptDataInfo : IDataInfo
    {
        public int Version { get; set; }
        public eFlag ManageFlag { get; set; }
        public int ManageValue { get; set; }
        public string Hash { get; set; }

        /// <summary>
        /// Kept in insertion order; GetFirst and RemoveFirst use it as a queue from the front.
        /// </summary>
        List<cPurchaseManager.ReceiptData> receipts;
        
        public cReceiptDataInfo()
        {
        }
		
        public void Initialize()
        {
			this.Version = ReceiptDataVersion;
			IDataInfoFunc.AddManageFlag(this, eFlag.Init);

            receipts = new List<cPurchaseManager.ReceiptData>();
        }

        public void OnLoaded()
        {
            // ゴミを除去
            receipts.RemoveAll(n => n == null);
        }

        public void AddReceipt(cPurchaseManager.ReceiptData receipt)
        {
            if (receipt == null)
            {
                Log.Error("receipt was null");
                return;
            }

            // A receipt whose orderId is already stored is ignored, so each order appears at most
            // once through this path.
            var found = receipts.Find(n => n.orderId == receipt.orderId);
            if (found == null)
            {
                receipts.Add(receipt);
            }
        }

        public void ConsumedReceipt(cPurchaseManager.ReceiptData receipt)
        {
            if (receipt == null)
            {
                Log.Error("receipt was null");
                return;
            }

            // Every stored entry with the same orderId is flagged. An unknown receipt is stored
            // already flagged consumed, so the order is still recorded.
            var found = receipts.FindAll(n => n.orderId == receipt.orderId);
            if(found.Count > 0)
            {
                    foreach(var r in found)
                    {
                        r.consumed = true;
                    }
            }
            else
            {
                receipt.consumed = true;
                receipts.Add(receipt);                
            }
        }

        public void ConsumedReceiptByProductId(string productId)
        {
            foreach (var r in receipts)
            {
                r.consumed = true;
            }
        }

        /// <summary>
        /// レシートがあるか
        /// </summary>
        public bool HasReceipt()
        {
            return receipts.Count > 0;
        }

        public cPurchaseManager.ReceiptData GetFirst()
        {
            // Returns null when the list is empty.
            return receipts.FirstOrDefault();
        }

        public void RemoveFirst()
        {
            // Does nothing on an empty list.
            if (HasReceipt())
            {
                receipts.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// One pending API call: the token id, the API name and the JSON of its packed values.
    /// AddUncompleteAPI writes these and Parser.Parse reads them back.
    /// </summary>
    private class SerializedAPI
    {
        public int id;
        public string name;
        public string value;

        public SerializedAPI(int id, string name, string value)
        {
            this.id = id;
            this.name = name;
            this.value = value;
        }
    }

    /// <summary>
    /// A key/value pair stored as text; the typed getters parse the value back.
    /// </summary>
    private class ExtraData
    {
        public string key;
        public string value;
    }
    
    /// <summary>
    /// セーブデータ
    /// </summary>
    public sealed class cSaveDataInfo : IDataInfo
	{
		public int Version { get; set; }
		public eFlag ManageFlag { get; set; }
		public int ManageValue { get; set; }
		public string Hash { get; set; }
		
		public SystemLanguage Language { get; set; }
		public float VolumeBGM { get; set; }
		public float VolumeSE { get; set; }
        public float VolumeVoice { get; set; }
        public float VolumeJingle { get; set; }
		public cVIPPrologue.eFirstStep FirstStep { get; set; }

		public bool IsSound { get; set; }
		public bool IsNotification { get; set; }

		public bool IsShowAllocator { get; set; }
        public bool IsShowDebugLog { get; set; }
        public bool IsShowManagerInfo { get; set; }
        public bool IsShowUserInfo { get; set; }

        List<SerializedAPI> uncompleteAPIs;

        /// <summary>
        /// Tokens from this generator are the ids that RemoveUncompleteAPI and GetUncompleteAPI
        /// look up.
        /// </summary>
        TokenGenerator uncompleteAPIsTokenGenerator;

        List<ExtraData> extraData;

		public void Initialize()
		{
			Version = SaveDataVersion;
			IDataInfoFunc.AddManageFlag(this, eFlag.Init);
			
			Language = Application.systemLanguage;
			// Any system language other than Japanese or English falls back to Japanese.
			if (Language != SystemLanguage.Japanese && Language != SystemLanguage.English)
			{
				Language = SystemLanguage.Japanese;
			}
			Log.Info("Language : " + Language.ToString());

            float f;
            // Each volume is set only when its define parses as a float. Otherwise the field keeps
            // its current value, which is 0 on a new object.
            if (float.TryParse(cSystem.GlobalDefine.GetValue("DEFAULT_BGM_VOLUME"), out f))
			{
				VolumeBGM = f;
			}
			if (float.TryParse(cSystem.GlobalDefine.GetValue("DEFAULT_SE_VOLUME"), out f))
			{
				VolumeSE = f;
			}
            if (float.TryParse(cSystem.GlobalDefine.GetValue("DEFAULT_VOICE_VOLUME"), out f))
            {
                VolumeVoice = f;
            }
            if (float.TryParse(cSystem.GlobalDefine.GetValue("DEFAULT_JINGLE_VOLUME"), out f))
            {
                VolumeJingle = f;
            }
            FirstStep = cVIPPrologue.eFirstStep.None;
			IsSound = true;
			IsNotification = true;
            
            uncompleteAPIs = new List<SerializedAPI>();
            uncompleteAPIsTokenGenerator = new TokenGenerator(false);

            extraData = new List<ExtraData>();
        }
		
		public void OnLoaded()
		{
		}

        public int AddUncompleteAPI(APIObject api)
        {
            // The returned token is the only handle the caller gets for removing or fetching this
            // entry later.
            var token = uncompleteAPIsTokenGenerator.Next();
            uncompleteAPIs.Add(new SerializedAPI(token, api.GetName(), Json.Serialize(api.PackValue())));
            return token;
        }

        public void RemoveUncompleteAPI(int id)
        {
            // Removes only the first entry with this id; an unknown id is ignored.
            var index = uncompleteAPIs.FindIndex(n => n.id == id);
            if (index >= 0)
            {
                uncompleteAPIs.RemoveAt(index);
            }
        }

        public bool HasUncompleteAPI()
        {
            return uncompleteAPIs.Count > 0;
        }

        public APIObject GetUncompleteAPI(int id)
        {
            // Returns null for an unknown id. Each call parses a new object from the stored JSON.
            var index = uncompleteAPIs.FindIndex(n => n.id == id);
            if (index >= 0)
            {
                var api = uncompleteAPIs[index];
                return Parser.Parse(api.name, Json.Deserialize(api.value));
            }
            return null;
        }

        public List<APIObject> GetUncompleteAPIs()
        {
            var apis = new List<APIObject>();
            foreach (var api in uncompleteAPIs)
            {
                apis.Add(Parser.Parse(api.name, Json.Deserialize(api.value)));
            }
            return apis;
        }

        public void ClearUncompleteAPIs()
        {
            uncompleteAPIs.Clear();
        }

        public void SetExtraData(string key, object value)
        {
            // The first entry with this key is overwritten, otherwise a new entry is added. The
            // value is stored via ToString, so a null value throws.
            var find = extraData.Find(n => n.key == key);
            if (find != null)
            {
                find.value = value.ToString();
            }
            else
            {
                extraData.Add(new ExtraData { key = key, value = value.ToString() });
            }
        }

        public bool HasExtraData(string key)
        {
            return extraData.Any(n => n.key == key);
        }

        public void RemoveExtraData(string key)
        {
            // Removes every entry with this key.
            extraData.RemoveAll(n => n.key == key);
        }

        public string GetStringExtraData(string key, string defval)
        {
            var find = extraData.Find(n => n.key == key);
            if (find != null)
            {
                return find.value;
            }
            return defval;
        }

        /// <summary>
        /// The signature matches the TryParse methods, so int.TryParse, bool.TryParse and
        /// float.TryParse can be passed directly.
        /// </summary>
        private delegate bool ExtraDataConverter<T>(string key, out T output);

        public int GetIntExtraData(string key, int defval)
        {
            return GetExtraData<int>(key, defval, int.TryParse);
        }

        public bool GetBoolExtraData(string key, bool defval)
        {
            return GetExtraData<bool>(key, defval, bool.TryParse);
        }

        public float GetFloatExtraData(string key, float defval)
        {
            return GetExtraData<float>(key, defval, float.TryParse);
        }

        private T GetExtraData<T>(string key, T defval, ExtraDataConverter<T> converter)
        {
            T tmp;
            // A missing key passes null to the converter, and TryParse returns false for null, so
            // defval comes back. Example: after SetExtraData("n", 5), GetIntExtraData("n", 0)
            // gives 5, while GetBoolExtraData("n", true) gives true because "5" is not a boolean.
            if (converter(GetStringExtraData(key, null), out tmp))
            {
                return tmp;
            }
            
            return defval;
        }
	}
	
	/// <summary>
	/// [EXCEPT] 管理系の列挙型
	/// </summary>
	[Flags]
	public enum eFlag
	{
		None =   0,			// なし
		/// <summary>
		/// Each Initialize adds this flag, and LoadBase rejects data for which IsManageFlag does
		/// not report it.
		/// </summary>
		Init =   1 << 0,	// 初期化済みフラグ
	}
	
	/// <summary>
	/// [EXCEPT] 保存管理インターフェイス
	/// </summary>
	public interface IDataInfo
	{
		/// <summary>
		/// These four members are the bookkeeping that SaveBase fills and LoadBase checks.
		/// Initialize resets defaults, and OnLoaded runs after a verified load.
		/// </summary>
		int Version { get; set; }
		eFlag ManageFlag { get; set; }
		int ManageValue { get; set; }
		string Hash { get; set; }
		void Initialize();
		void OnLoaded();
	}
}
