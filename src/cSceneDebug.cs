/*
 * Debug menu scene that shows the member ID and network environment and offers debug actions: a
 * full data reset, a data viewer, setting free LOV, skipping or advancing the prologue, and
 * running a test adventure script. The reset, LOV and prologue actions run only after the user
 * confirms a yes/no dialog. Server changes are posted through the server manager. When debug is
 * not available, the scene sends the user to Title.
 */
using Library;
using UnityEngine;
using UnityEngine.UI;
using static VIP;
using VIPNetworkAPI;

public class cSceneDebug : VIPSceneBase
{
    [Header("Debug")]
    [SerializeField]
    private Text environmentText;
    [SerializeField]
    private Text memberIdText;
    [SerializeField]
    private cDebugDataView dataView;

    protected override void Awake()
    {
        base.Awake();

        // Loads Title when Utils.IsAvailableDebug reports that debug is not available.
        if (!Utils.IsAvailableDebug())
        {
            Log.Warn("not available debug menu");
            Utils.FastLoadScene(cSystem.SceneCtrl, "Title");
        }
    }

    protected override void ReadyToStart()
    {
        cPreferenceManager.cAccountDataInfo account = cSystem.PrefMgr.AccountData;
        memberIdText.text = account.MemberId.ToString();
        environmentText.text = string.Format("{0}", ActiveNetwork.ENV.ToString());

        this.dataView.Close();
    }

    public void OnBack()
    {
        CommonResource.PlayClick();
        Utils.FastLoadScene(cSystem.SceneCtrl, "SystemMenu");
    }

    public void OnAllReset()
    {
        CommonResource.PlayClick();
        // Deletes the preference files and the database and reinitializes the game manager, then
        // loads Title so startup runs on the reset data.
        this.ShowConfirmDialog("全てのデータをリセットします。よろしいですか？", () =>
        {
            cSystem.PrefMgr.ResetAllPreferenceFile();
            DatabaseService.DeleteDatabaseFile();
            cSystem.VIPGameMgr.Initialize();
            Utils.FastLoadScene(cSystem.SceneCtrl, "Title");
        });
    }

    public void OnShowData()
    {
        CommonResource.PlayClick();
        this.dataView.Open();
    }

    public void OnSetFreeLovTo10k()
    {
        CommonResource.PlayClick();
        this.ShowConfirmDialog("無料LOVを10,000にセットします。", () =>
        {
            // The lov game-data request returns the new balance, which VIPSceneBase.Notify stores
            // through SetGameData.
            DebugSetFreeLOV setLOV = new DebugSetFreeLOV();
            setLOV.freeLov = 10000;
            GetGameData getGameData = new GetGameData();
            getGameData.requests.Add("lov");
            cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(setLOV, getGameData),
                cVIPServerConnectManager.AutoIndicator.Full);
        });
    }

    public void OnSkipPrologue()
    {
        CommonResource.PlayClick();
        this.ShowConfirmDialog("プロローグをスキップします。", () =>
        {
            cVIPPrologue.DebugSkipPrologue();
            // Variables are posted only when CreateUpdateVariables returns a non-null change set.
            var updateVariables = VIPNetworkHelper.CreateUpdateVariables();
            if (updateVariables != null)
            {
                cSystem.VIPServerMgr.Post(this, updateVariables, cVIPServerConnectManager.AutoIndicator.Full);
            }
        });
    }

    public void OnNextPrologue()
    {
        CommonResource.PlayClick();
        this.ShowConfirmDialog("プロローグを翌日に進めます。", () =>
        {
            cVIPPrologue.DebugNextPrologue();
            var updateVariables = VIPNetworkHelper.CreateUpdateVariables();
            if (updateVariables != null)
            {
                cSystem.VIPServerMgr.Post(this, updateVariables, cVIPServerConnectManager.AutoIndicator.Full);
            }
        });
    }

    public void OnRunTestScript()
    {
        CommonResource.PlayClick();
        // With skipEndOfScenario set and no variable changes, the adventure ends without a server
        // request.
        var setting = new cVIPSystemManager.AdventureSetting("adv:adv_sample2");
        setting.enableExitButton = true;
        setting.skipEndOfScenario = true;
        setting.nextScene = "Debug";
        cSystem.VIPSystemMgr.StartAdventure(setting);
    }

    /// <summary>
    /// Builds a yes/no dialog with a message only. block runs only on yes, and no has no callback.
    /// </summary>
    private void ShowConfirmDialog(string message, System.Action block)
    {
        cPopup popup = Utils.CreateCommonDialog(this);
        Utils.UseMessage(popup, message, false);
        Utils.UsePositiveButton(popup, "button_yes", () =>
        {
            block();
        });
        Utils.UseNegativeButton(popup, "button_no");
        popup.Open();
    }
}
