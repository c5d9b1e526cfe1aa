/*
 * Adventure scene that plays the novel script named in the system manager's adventure setting and
 * reports its end to the server. ReadyToStart sets up the buttons and message window, maps *name*
 * to the player's name and starts the script. Update moves the FSM to TO_FINISH once the script
 * has ended and no popup is open. OnFinish records UpdateVariables and EndOfScenario as
 * uncompleted APIs in saved system data and posts them, and Notify removes those records when the
 * connection finishes. Any error in this scene leads to the title.
 */
using System.Collections.Generic;
using UnityEngine;
using Library.DesignPattern;
using Library;
using UnityEngine.UI;
using static VIP;

[DisallowMultipleComponent()]
public class cSceneAdventure : VIPSceneBase
{
    /// <summary>
    /// Appended to scriptPath unless it already ends with it: "adv:adv_sample2" becomes
    /// "adv:adv_sample2.vipscript.bytes".
    /// </summary>
    const string DefaultExt = ".vipscript.bytes";

    cADVNovelEngine engine;
    cADVController controller;
    /// <summary>
    /// IDs returned by AddUncompleteAPI for requests posted in OnFinish. They are cleared when the
    /// connection finishes.
    /// </summary>
    List<int> uapiIds;

    [Header("Adventure")]
    public cNovelBackLog backLog;
    public Button backLogButton;
    public Button exitButton;

    protected override void Awake()
    {
        base.Awake();
        engine = GetComponentInChildren<cADVNovelEngine>(true);
        controller = GetComponentInChildren<cADVController>(true);
        uapiIds = new List<int>();
    }

    protected override void ReadyToStart()
    {
        cVIPSystemManager.AdventureSetting setting = cSystem.VIPSystemMgr.adventureSetting;
        backLog.SafeSetActivate(false);
        backLogButton.SafeSetActivate(true);
        exitButton.SafeSetActivate(setting.enableExitButton);
        controller.SetActiveMessageWindow(setting.messageType);
        cNovelText novelText = GetComponentInChildren<cNovelText>();
        novelText.RegisterWordMap("*name*", cSystem.VIPGameMgr.playerProfile.name);
        // Without a script path, the load-error dialog opens at once. The FSM still moves to
        // TRANSITION below.
        if (setting.scriptPath != null)
        {
            string scriptName = setting.scriptPath;
            if (!scriptName.EndsWith(DefaultExt))
            {
                scriptName = scriptName + DefaultExt;
            }
            engine.PlayNovel(scriptName, OnLoadError);
        }
        else
        {
            OnLoadError();
        }
        TransitionFSM("TRANSITION");
    }

    protected override void Update()
    {
        base.Update();
        // The CurrentPopupCount check keeps the finish transition waiting while any dialog is
        // open.
        if (engine.EndOfNovel() && (CurrentPopupCount <= 0))
        {
            TransitionFSM("TO_FINISH");
        }
    }

    public void BackLog_OnClose()
    {
        // Restores what BackLogButton_OnClick hid. The exit button comes back only if the setting
        // enables it.
        controller.GetActivateMessageWindow().SafeSetActivate(true);
        backLogButton.SafeSetActivate(true);
        exitButton.SafeSetActivate(cSystem.VIPSystemMgr.adventureSetting.enableExitButton);
    }

    public void BackLogButton_OnClick()
    {
        CommonResource.PlayClick();
        controller.GetActivateMessageWindow().SafeSetActivate(false);
        backLogButton.SafeSetActivate(false);
        exitButton.SafeSetActivate(false);
        backLog.Open();
    }

    public void ExitButton_OnClick()
    {
        CommonResource.PlayClick();
        cPopup popup = Utils.CreateCommonDialog(this);
        Utils.UseCaption(popup, "popup_ask_close_adv_caption", true);
        Utils.UseMessage(popup, "popup_ask_close_adv_body", true);
        Utils.UseNegativeButton(popup, "button_no", null, true);
        Utils.UsePositiveButton(popup, "button_yes", () =>
        {
            TransitionFSM("TO_FINISH");
        }, true);
        popup.Open();
    }

    public void OnFinish()
    {
        controller.StopBgm();
        cVIPPrologue.OnEndOfAdventure();
        VIPNetworkAPI.UpdateVariables updatevariables = VIPNetworkHelper.CreateUpdateVariables();
        // With no variable changes and EndOfScenario skipped, nothing is sent and the scene moves
        // on directly.
        if (updatevariables == null && cSystem.VIPSystemMgr.adventureSetting.skipEndOfScenario)
        {
            TransitionFSM("TRANSITION");
            return;
        }
        VIPNetworkAPI.EndOfScenario endOfScenario = null;
        if (!cSystem.VIPSystemMgr.adventureSetting.skipEndOfScenario)
        {
            var charMaster = cSystem.VIPGameMgr.GetCharacterData(cSystem.VIPSystemMgr.talkCharId);
            endOfScenario = new VIPNetworkAPI.EndOfScenario();
            // -1 stands for an unknown character when talkCharId has no master data.
            endOfScenario.charMemberId = charMaster == null ? -1: charMaster.CharMemberId;
            endOfScenario.filename = cSystem.VIPSystemMgr.adventureSetting.scriptPath;
        }
        VIPNetworkAPI.GetGameData gameData = new VIPNetworkAPI.GetGameData();
        gameData.requests.Add("variables");
        // The requests are recorded as uncompleted APIs before they are posted, and Notify clears
        // the records when the connection finishes.
        Utils.SaveSystemTransaction(data =>
            {
                if (updatevariables != null)
                {
                    this.uapiIds.Add(data.AddUncompleteAPI(updatevariables));
                }
                if (endOfScenario != null)
                {
                    this.uapiIds.Add(data.AddUncompleteAPI(endOfScenario));
                }
            }, true);
        cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(updatevariables, endOfScenario, gameData),
            cVIPServerConnectManager.AutoIndicator.Full);
    }

    public override bool Notify(cMonoBehaviourEx subject)
    {
        // Runs for any finished connection of this scene: removes every recorded uncompleted API,
        // clears uapiIds and moves the FSM to TRANSITION.
        VIPNetworkHelper.EachConnectFinishSubject(subject, responses =>
        {
            Utils.SaveSystemTransaction(data =>
            {
                foreach (var n in this.uapiIds)
                {
                    data.RemoveUncompleteAPI(n);
                }
                this.uapiIds.Clear();
            }, true);
            TransitionFSM("TRANSITION");
        });

        return base.Notify(subject);
    }

    public void OnChangeToNextScene()
    {
        cSystem.VIPSystemMgr.FinishAdventure();
    }

    /// <summary>
    /// Routes every error to the title whatever its request, and never calls
    /// base.FilterErrorHandle.
    /// </summary>
    protected override cScene.ErrorHandle FilterErrorHandle(cScene.ErrorHandle errorHandle)
    {
        errorHandle.ToTitle();
        return errorHandle;
    }

    /// <summary>
    /// Opened when the script can't load or has no path. The only button leads to the title.
    /// </summary>
    private void OnLoadError()
    {
        cPopup popup = Utils.CreateCommonDialog(this);
        Utils.UseCaption(popup, "popup_adv_load_error_caption", true);
        Utils.UseMessage(popup, "popup_adv_load_error_body", true);
        Utils.UsePositiveButton(popup, "button_title", ErrorToTitle, true);
        popup.Open();
    }
}
