/*
 * Holds the client's game state: master tables, in-app product data, LOV balance, item stocks,
 * script variables, closeness, home entries and date status. Initialize fills every field with
 * empty or default values. The Set*Master methods and SetGameData then replace these with loaded
 * or server data, and the query methods read from them. Local changes to LOV, items, profile or
 * variables, and each SetGameData call, are reported to the active VIPSceneBase through
 * NotifyGameUpdated along with the keys that changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Library.DesignPattern;
using NovelEngine;
using static VIP;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/VIPGameManager")]
public class cVIPGameManager : cSingleton<cVIPGameManager> {

    private cCoreMasterSetting coreMaster;
    private cCharMasterSetting characterMaster;
    private cStampMasterSetting stampMaster;
    private cItemMasterSetting itemMaster;
    private cBackgroundMasterSetting backgroundMaster;
    private cEpisodeMasterSetting episodeMaster;
    private List<IAPProductData> iapProductData;
    /// <summary>
    /// Server-supplied tunables; until SetGameMaster runs it holds the defaults set in Initialize.
    /// </summary>
    private VIPNetworkAPI.ResGetGameMaster gameMaster;

    private List<ItemStock> itemStocks;

    /// <summary>
    /// Script variables by name. modifiedScriptVariables holds the names changed locally since the
    /// last variables sync or explicit clear. Each of those names is also a key here, because only
    /// SetScriptVariable adds to the set and it writes both.
    /// </summary>
    private Dictionary<string, VarEntry> scriptVariables;
    private HashSet<string> modifiedScriptVariables;

    private List<VIPNetworkAPI.Closeness> closeness;

    private List<HomeEntry> homeEntries;

    /// <summary>
    /// Current date status; UpdateDateInfo keeps state within its checked range, and it starts at
    /// 1.
    /// </summary>
    private DateInfo dateInfo;

    public VIP.PlayerProfile playerProfile { get; private set; }
    public LOVCount lovCount { get; private set; }
    public int unreadNewsCount { get; private set; }
    public int giftCount { get; private set; }
    public int unreadContactCount { get; private set; }
    public long newestGiftId { get; private set; }
    public VIPNetworkAPI.NewestNewsId newestNewsId { get; private set; }

    override protected void Awake()
	{
		Initialize();
	}

    /// <summary>
    /// Resets all state to empty masters and defaults; speakLOV 48, dateLOV 500 and dateTime 300
    /// apply until SetGameMaster replaces the game master.
    /// </summary>
    public void Initialize() {
        coreMaster = ScriptableObject.CreateInstance<cCoreMasterSetting>();
        characterMaster = ScriptableObject.CreateInstance<cCharMasterSetting>();
        stampMaster = ScriptableObject.CreateInstance<cStampMasterSetting>();
        itemMaster = ScriptableObject.CreateInstance<cItemMasterSetting>();
        backgroundMaster = ScriptableObject.CreateInstance<cBackgroundMasterSetting>();
        episodeMaster = ScriptableObject.CreateInstance<cEpisodeMasterSetting>();
        iapProductData = new List<IAPProductData>();
        gameMaster = new VIPNetworkAPI.ResGetGameMaster() {
            speakLOV = 48,
            dateLOV = 500,
            dateTime = 300
        };
        playerProfile = new VIP.PlayerProfile();
        lovCount = new VIP.LOVCount();
        unreadNewsCount = 0;
        giftCount = 0;
        newestGiftId = 0;
        newestNewsId = new VIPNetworkAPI.NewestNewsId();
        itemStocks = new List<ItemStock>();
        scriptVariables = new Dictionary<string, VarEntry>();
        modifiedScriptVariables = new HashSet<string>();
        closeness = new List<VIPNetworkAPI.Closeness>();
        homeEntries = new List<HomeEntry>();
        dateInfo = new DateInfo() { state = 1 };
    }

    public cCoreMasterSetting GetCoreMaster() {
        return coreMaster;
    }

    public cBackgroundMasterSetting GetBackgroundMaster() {
        return backgroundMaster;
    }

    public cCharMasterSetting.CharMaster GetCharacterData(int charId) {
        return characterMaster.Data.Find(n => n.CharId == charId);
    }

    public cCharMasterSetting.CharMaster GetCharacterDataByMemberId(int memberId) {
        return characterMaster.Data.Find(n => n.CharMemberId == memberId);
    }

    /// <summary>
    /// A missing name gives a fresh VarEntry instead of null, so callers can read Type without a
    /// null check.
    /// </summary>
    public VarEntry GetScriptVariable(string name) {
        if (scriptVariables.ContainsKey(name)) {
            return scriptVariables[name];
        }
        return new VarEntry();
    }

    public bool IsScriptVariableModified() {
        return modifiedScriptVariables.Count > 0;
    }

    public IAPProductData GetIAPProductData(string iapProductId) {
        return iapProductData.Find(n => n.productId == iapProductId);
    }

    public cItemMasterSetting.ItemMaster GetItemData(int itemId) {
        return itemMaster.Data.Find(n => n.ItemId == itemId);
    }

    public int GetItemStockCount(int itemId) {
        ItemStock itemStock = itemStocks.Find(n => n.itemId == itemId);
        if (itemStock != null) {
            return itemStock.count;
        }
        return 0;
    }

    public cStampMasterSetting.StampMaster GetStampData(int stampId) {
        return stampMaster.Data.Find(n => n.StampId == stampId);
    }

    /// <summary>
    /// Closeness entries are keyed by member id, so the char id is translated first; an unknown
    /// character or no entry gives an empty list.
    /// </summary>
    public List<int> GetCloseness(int charId) {
        cCharMasterSetting.CharMaster charData = GetCharacterData(charId);
        if (charData == null) return new List<int>();

        VIPNetworkAPI.Closeness result = closeness.Find(n => n.charMemberId == charData.CharMemberId);
        if (result == null) return new List<int>();

        return result.closeness;
    }

    public DateInfo GetDateInfo() {
        return dateInfo;
    }

    public ICollection<cEpisodeMasterSetting.EpisodeMaster> GetOpenedEpisodes(int charId) {
        // NOTE: クライアントで未開放エピソードへ移動できた時の対策として、クライアント側でも開放チェックする
        Func<cEpisodeMasterSetting.EpisodeMaster, bool> IsOpen = episode => {
            // The core master's EpisodeDisabled flag closes every episode.
            if (coreMaster.EpisodeDisabled) {
                return false;
            }

            // An episode with no OpenVarName is open without any variable check.
            if (string.IsNullOrEmpty(episode.OpenVarName)) {
                return true;
            }

            VarEntry scriptVariable = this.GetScriptVariable(episode.OpenVarName);
            // Only integer variables can open an episode: with OpenVarValue 3, a value of 5 opens
            // it and 2 does not; any other type keeps it closed.
            switch (scriptVariable.Type) {
                case VarEntry.VarType.Integer:
                    return scriptVariable.IntValue >= episode.OpenVarValue;
            }

            return false;
        };

        return episodeMaster.Data
            .Where(n => n.CharId == charId && IsOpen(n))
            .ToList();
    }

    public ICollection<cCharMasterSetting.CharMaster> GetAllCharacterData() {
        return characterMaster.Data;
    }

    public ICollection<HomeEntry> GetAllHomeEntries() {
        return homeEntries;
    }

    /// <summary>
    /// With IAP disabled in the core master, callers get an empty list while iapProductData itself
    /// is kept.
    /// </summary>
    public ICollection<IAPProductData> GetAllIAPProductData() {
        if (coreMaster.IAPDisabled) {
            return new List<IAPProductData>();
        }
        return iapProductData;
    }

    /// <summary>
    /// Excludes items whose ShopStatus is Hidden and returns a new list.
    /// </summary>
    public ICollection<cItemMasterSetting.ItemMaster> GetAllShopItemData() {
        return itemMaster.Data
            .Where(n => n.ShopStatus != cItemMasterSetting.ItemShopState.Hidden)
            .ToList();
    }

    public ICollection<ItemStock> GetAllItemStocks() {
        return itemStocks;
    }

    public ICollection<cStampMasterSetting.StampMaster> GetAllStampData() {
        return stampMaster.Data;
    }

    public Dictionary<string, VarEntry> GetAllScriptVariables() {
        return scriptVariables;
    }

    /// <summary>
    /// Builds a new dictionary with the current values of only the variables marked as modified.
    /// </summary>
    public Dictionary<string, VarEntry> GetModifiedScriptVariables() {
        Dictionary<string, VarEntry> result = new Dictionary<string, VarEntry>();

        foreach (string key in modifiedScriptVariables) {
            result[key] = scriptVariables[key];
        }

        return result;
    }

    /// <summary>
    /// Returns -1 when no character has this member id; ToMemberId mirrors this in the other
    /// direction.
    /// </summary>
    public int ToCharId(int charMemberId) {
        cCharMasterSetting.CharMaster charData = characterMaster.Data.Find(n => n.CharMemberId == charMemberId);
        if (charData != null) {
            return charData.CharId;
        }
        return -1;
    }

    public int ToMemberId(int charId) {
        cCharMasterSetting.CharMaster charData = characterMaster.Data.Find(n => n.CharId == charId);
        if (charData != null) {
            return charData.CharMemberId;
        }
        return -1;
    }

    public VIPNetworkAPI.ResGetGameMaster GetGameMaster() {
        return gameMaster;
    }

    /// <summary>
    /// Speaking is free while dateInfo.state is 4; otherwise it costs the game master's speakLOV,
    /// 48 by default.
    /// </summary>
    public int GetSpeakUseLOV() {
        if (dateInfo.state == 4) {
            return 0;
        }
        return gameMaster.speakLOV;
    }

    /// <summary>
    /// E.g. with 40 LOV and default costs this is false in state 1 and true in state 4, where the
    /// cost is 0.
    /// </summary>
    public bool CanSpeak() {
        return lovCount.totalCount >= GetSpeakUseLOV();
    }

    /// <summary>
    /// Invite type 2 that is not a continued date needs no LOV; every other case needs at least
    /// dateLOV, 500 by default.
    /// </summary>
    public bool CanDate(int inviteType, bool continueDate) {
        if ((inviteType == 2) && !continueDate) {
            return true;
        }
        return lovCount.totalCount >= gameMaster.dateLOV;
    }

    public string GetTermText() {
        var asset = Resources.Load<TextAsset>("Text/term");
        return asset.text;
    }

    public string GetLegalText() {
        var asset = Resources.Load<TextAsset>("Text/legal");
        return asset.text;
    }

    public void SetCoreMaster(cCoreMasterSetting coreMaster) {
        this.coreMaster = coreMaster;
    }

    public void SetCharacterMaster(cCharMasterSetting characterMaster) {
        this.characterMaster = characterMaster;
    }

    public void SetStampMaster(cStampMasterSetting stampMaster) {
        this.stampMaster = stampMaster;
    }

    public void SetItemMaster(cItemMasterSetting itemMaster) {
        this.itemMaster = itemMaster;
    }

    public void SetBackgroundMaster(cBackgroundMasterSetting backgroundMaster) {
        this.backgroundMaster = backgroundMaster;
    }

    public void SetEpisodeMaster(cEpisodeMasterSetting episodeMaster) {
        this.episodeMaster = episodeMaster;
    }

    public void SetGameMaster(VIPNetworkAPI.ResGetGameMaster gameMaster) {
        this.gameMaster = gameMaster;
    }

    /// <summary>
    /// Replaces the whole product list from the server LOV master; call this before
    /// SetLOVMasterOfPlatform, which only updates entries already in the list.
    /// </summary>
    public void SetLOVMasterOfServer(List<VIPNetworkAPI.LOVMaster> lovMaster) {
        iapProductData = lovMaster
            .Select(n => VIPConvert.ToIAPProductData(n))
            .ToList();
    }

    /// <summary>
    /// Overwrites each matching product's price with the platform's formatted price string;
    /// platform products missing from the server list are ignored.
    /// </summary>
    public void SetLOVMasterOfPlatform(List<cPurchaseManager.ProductInfo> products) {
        foreach (cPurchaseManager.ProductInfo product in products) {
            IAPProductData productData = iapProductData.Find(m => m.productId == product.productId);
            if (productData != null) {
                productData.price = product.formattedPrice;
            }
        }
    }

    /// <summary>
    /// Applies only the fields named in gameData.keys and skips unknown keys, though all keys are
    /// still passed on in the notification.
    /// </summary>
    public void SetGameData(VIPNetworkAPI.ResGetGameData gameData) {
        foreach (string key in gameData.keys) {
            switch (key) {
                case "lov":
                    lovCount = VIPConvert.ToLOVCount(gameData.lov);
                    break;
                case "itemList":
                    // The item list is rebuilt from scratch, so stocks absent from the response
                    // are dropped.
                    this.itemStocks.Clear();
                    foreach (VIPNetworkAPI.ItemStock itemStock in gameData.itemList) {
                        this.itemStocks.Add(VIPConvert.ToItemStock(itemStock));
                    }
                    break;
                case "profile":
                    this.playerProfile = VIPConvert.ToPlayerProfile(gameData.profile);
                    break;
                case "giftCount":
                    this.giftCount = gameData.giftCount;
                    break;
                case "newestGiftId":
                    this.newestGiftId = gameData.newestGiftId;
                    break;
                case "unreadNewsCount":
                    this.unreadNewsCount = gameData.unreadNewsCount;
                    break;
                case "newestNewsId":
                    this.newestNewsId = gameData.newestNewsId;
                    break;
                case "closeness":
                    this.closeness = gameData.closeness;
                    break;
                case "variables":
                    // Server variables are merged into the existing dictionary, so names absent
                    // from the response keep their values; all modified marks are then cleared,
                    // including those for variables not in the response.
                    foreach (VIPNetworkAPI.Variable variable in gameData.variables) {
                        this.scriptVariables[variable.name] = VIPConvert.ToScriptVariable(variable);
                    }
                    this.modifiedScriptVariables.Clear();
                    break;
                case "talkList":
                    this.homeEntries = VIPConvert.ToHomeEntries(gameData.talkList);
                    break;
                case "unreadContactCount":
                    this.unreadContactCount = gameData.unreadContactCount;
                    break;
            }
        }
        SendNotifyUpdate(gameData.keys, GameUpdatedReason.GameData);
    }

    public void SetPlayerProfile(VIP.PlayerProfile playerProfile) {
        this.playerProfile = playerProfile;
        SendNotifyUpdate("profile");
    }

    /// <summary>
    /// Marks the name as modified, so IsScriptVariableModified and GetModifiedScriptVariables
    /// report it until the next variables sync or ClearModifiedMarkOfAllScriptVariable.
    /// </summary>
    public void SetScriptVariable(string name, VarEntry value) {
        this.scriptVariables[name] = value;
        this.modifiedScriptVariables.Add(name);
        SendNotifyUpdate("variables");
    }

    public void ClearModifiedMarkOfAllScriptVariable() {
        this.modifiedScriptVariables.Clear();
    }

    /// <summary>
    /// An out-of-range state is logged and replaced by 1. inviteType and remainTime are applied
    /// only when given, and a new remainTime also resets the countdown base to the current local
    /// time.
    /// </summary>
    public void UpdateDateInfo(int state, int? inviteType, int? remainTime) {
        if (!Utils.IsBetween(state, 1f, 5f)) {
            Log.Warn("invalid date state:" + state);
            state = 1;
        }

        dateInfo.state = state;
        if (inviteType != null) {
            dateInfo.inviteType = (int)inviteType;
        }
        if (remainTime != null) {
            dateInfo.baseTime = DateTime.Now;
            dateInfo.limitSecond = (int)remainTime;
        }
    }

    /// <summary>
    /// Refuses, with an error log, to take more than the current total, so the balance cannot go
    /// below zero here.
    /// </summary>
    public void ReduceLOV(int count) {
        if (lovCount.totalCount < count) {
            Log.Error("no lov");
            return;
        }

        lovCount.ReduceLOV(count);
        SendNotifyUpdate("lov");
    }

    /// <summary>
    /// Takes one unit of the item; a missing stock or a count of zero is logged and left unchanged.
    /// </summary>
    public void ReduceItem(int itemId) {
        ItemStock itemStock = this.itemStocks.Find(n => n.itemId == itemId);
        if (itemStock == null || itemStock.count <= 0) {
            Log.Error("no item");
            return;
        }

        itemStock.count--;
        SendNotifyUpdate("itemList");
    }

    /// <summary>
    /// Accepts a server LOV value only if it does not exceed the local total, e.g. local 100 and
    /// server 80 updates the free and paid counts, while server 120 is ignored; increases come
    /// through SetGameData.
    /// </summary>
    public void UpdateLOVWhereReduceOnly(VIPNetworkAPI.Lov src) {
        if (src.total > this.lovCount.totalCount) {
            return;
        }

        this.lovCount.freeCount = src.free;
        this.lovCount.payedCount = src.payed;
        SendNotifyUpdate("lov");
    }

    /// <summary>
    /// Same rule per item: an unknown item or a higher server count is ignored, so local counts can
    /// only fall here.
    /// </summary>
    public void UpdateItemCountWhereReduceOnly(VIPNetworkAPI.ItemStock src) {
        ItemStock stock = this.itemStocks.Find(n => n.itemId == src.itemId);
        if (stock == null) {
            return;
        }

        if (src.count > stock.count) {
            return;
        }

        stock.count = src.count;
        SendNotifyUpdate("itemList");
    }

    /// <summary>
    /// Single-key form with reason Other, used by the local update methods.
    /// </summary>
    private void SendNotifyUpdate(string key, GameUpdatedReason reason = GameUpdatedReason.Other) {
        List<string> keys = new List<string> { key };
        SendNotifyUpdate(keys, reason);
    }

    private void SendNotifyUpdate(List<string> keys, GameUpdatedReason reason) {
        var scene = (cSystem.SceneCtrl.Scene as VIPSceneBase);
        scene.NotifyGameUpdated(keys, reason);
    }
}
