/*
 * Shared scene base that adds game behaviour to cScene: startup gating, the back key, keyed
 * observers for game-data updates, app and resource version checks, and the in-app purchase flow.
 * Network results arrive through Notify, which runs the version check, stores returned game data
 * and passes any IAP result to ApplyResIap. Purchase manager events go to ApplyPurchaseManager. A
 * purchase is saved as a stored receipt before anything is sent, and events that change the stored
 * receipts schedule SendReceipt for a later frame. SendReceipt works on the first stored receipt.
 * The connect overlay raised at IAPBlockLevel when a purchase starts is hidden again on the
 * cancel, error and server-result paths.
 */
using Library;
using Library.Common;
using static Library.Common.cnxDefine;
using Library.DesignPattern;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static VIP;
using VIPNetworkAPI;
using Debug = UnityEngine.Debug;

public abstract class VIPSceneBase : cScene
{
    /// <summary>
    /// Block level passed to VisibleConnectWithTouchNG when a purchase starts and to every
    /// InvisibleConnect in the purchase flow, so the show and hide calls must use the same level.
    /// </summary>
    private const int IAPBlockLevel = 3;

    protected VIPSceneBase()
    {
    }

    /// <summary>
    /// Callbacks keyed by data-area name. A key can hold several callbacks, which NotifyGameUpdated
    /// calls in the order they were registered. This class never removes entries.
    /// </summary>
    private Dictionary<string, List<System.Action<GameUpdatedReason>>> gameUpdatedObserver =
        new Dictionary<string, List<System.Action<GameUpdatedReason>>>();

    protected override void Start()
    {
        base.Start();
        // When DebugInit returns true, the scene skips both ReadyToStart and the start action.
        if (cSystem.VIPSystemMgr.DebugInit())
        {
            return;
        }

        // ReadyToStart runs before RunActionOnStartScene, so subclass setup is already in place
        // when the start action for NextSceneName runs.
        this.ReadyToStart();
        cSystem.VIPSystemMgr.RunActionOnStartScene(cSystem.SceneCtrl.NextSceneName);
    }

    protected virtual void ReadyToStart()
    {
    }

    protected override void Update()
    {
        base.Update();

        // GetKeyDown is true only on the frame the key is pressed, so OnBackKey runs once per
        // press.
        if (Input.GetKeyDown(KeyCode.Escape) && CanBackKey())
        {
            OnBackKey();
        }
    }

    public cFade GetSceneFade()
    {
        // Returns null when there is no direct child named FadeCanvas. FindChild looks only at
        // immediate children.
        Transform canvas = transform.FindChild("FadeCanvas");
        if (canvas == null)
        {
            return null;
        }

        return canvas.GetComponentInChildren<cFade>();
    }

    public void OnChangeToTitle()
    {
        Utils.FastLoadScene(cSystem.SceneCtrl, "Title");
    }

    /// <summary>
    /// Coroutine that checks every frame until the active state name of m_PmFsm equals state, then
    /// calls finish if it is non-null. Start it with StartCoroutine.
    /// </summary>
    protected IEnumerator WaitForFSMState(string state, System.Action finish)
    {
        yield return new WaitUntil(() => m_PmFsm.ActiveStateName == state);

        if (finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// Runs action after waitFrame frames through a coroutine, so the work leaves the current
    /// callback. Purchase events use this to send receipts on a later frame.
    /// </summary>
    protected void NextAction(System.Action action, int waitFrame = 1)
    {
        StartCoroutine(Utils.DelayForFrame(waitFrame, action));
    }

    protected void ErrorToTitle()
    {
        TransitionFSM(cPlayMaker.ERROR_TO_TITLE);
    }

    protected void OnIllegalError(string msg)
    {
        Log.Error(msg);
        // OK clears pending server requests before moving to the title.
        cPopup popup = Utils.CreateCommonDialog(this);
        Utils.UseCaption(popup, "popup_unknown_error_caption");
        Utils.UseMessage(popup, "popup_unknown_error_body");
        Utils.UsePositiveButton(popup, "button_ok", () =>
        {
            cSystem.VIPServerMgr.ClearRequest();
            this.ErrorToTitle();
        });
        popup.Open();
    }

    /// <summary>
    /// The purchase starts only when IAP is enabled and no stored receipt is waiting. If a receipt
    /// is left over, the dialog's OK button sends it and the new purchase is not started.
    /// </summary>
    public void StartPurchase(string productId)
    {
        if (cSystem.VIPGameMgr.GetCoreMaster().IAPDisabled)
        {
            Utils.ShowErrorMessage("IAP Disabled");
            return;
        }

        if (cSystem.PrefMgr.ReceiptData.HasReceipt())
        {
            Utils.CreateMessageDialogWithLocalize(this, "popup_purchase_caption",
                    "popup_purchase_has_receipt_body", "button_ok", this.SendReceipt)
                .Open();
            return;
        }

        // The overlay raised here is hidden by ApplyPurchaseManager, OnIAPError or ApplyResIap.
        VisibleConnectWithTouchNG(IAPBlockLevel);
        cSystem.PurchaseMgr.Purchase(this, productId, string.Empty);
    }

    /// <summary>
    /// The default lets a tab change go ahead at once. Overrides can delay onOk or hold it back.
    /// </summary>
    public virtual void OnWillTabChange(System.Action onOk)
    {
        onOk();
    }

    protected virtual void OnGameUpdated()
    {
    }

    protected override ErrorHandle FilterErrorHandle(ErrorHandle errorHandle)
    {
        if (errorHandle.reasonSubject != null)
        {
            // A network error from an Iap, ResUpdateVariables or EndOfScenario request forces a
            // title transition before the base filter runs.
            var isCriticalError = VIPNetworkHelper.AnyNetwotkError(errorHandle.reasonSubject,
                n => n is Iap || n is ResUpdateVariables || n is EndOfScenario);
            if (isCriticalError)
            {
                errorHandle.ToTitle();
            }
        }

        return base.FilterErrorHandle(errorHandle);
    }

    public virtual bool CanDirectTalk(int charId)
    {
        return false;
    }

    /// <summary>
    /// True only while no connection view is shown and s holds. Subclasses pass their own condition
    /// as s.
    /// </summary>
    protected bool CanDirectTalkCommon(bool s = true)
    {
        return !this.IsViewConnect() && s;
    }

    public virtual void OnReceivedMessageByPushNotification(List<int> charIds)
    {
    }

    /// <summary>
    /// Blocks the back key while any child of the popup target is active in the hierarchy or a
    /// connection view is shown, so Escape never acts behind an open dialog.
    /// </summary>
    public virtual bool CanBackKey()
    {
        Transform popupTarget = GetPopupTarget().transform;
        for (int i = 0; i < popupTarget.childCount; i++)
        {
            if (popupTarget.GetChild(i).gameObject.activeInHierarchy)
                return false;
        }

        return !this.IsViewConnect();
    }

    public virtual void OnBackKey()
    {
        TransitionFSM("BACK");
    }

    /// <summary>
    /// Creates the list the first time a key is used. Registering the same callback twice makes it
    /// fire twice.
    /// </summary>
    public void AttachGameUpdatedObserver(string key, System.Action<GameUpdatedReason> callback)
    {
        if (!this.gameUpdatedObserver.ContainsKey(key))
        {
            this.gameUpdatedObserver[key] = new List<System.Action<GameUpdatedReason>>();
        }

        this.gameUpdatedObserver[key].Add(callback);
    }

    /// <summary>
    /// Calls every callback for each listed key and skips keys with no observers. A key listed
    /// twice fires its callbacks twice. If talkList is among the keys, the badge is then refreshed,
    /// and OnGameUpdated runs once at the end. Example: keys {"talkList"} with home entries of 2
    /// and 3 unread set the badge to 5.
    /// </summary>
    public void NotifyGameUpdated(List<string> keys, GameUpdatedReason reason)
    {
        foreach (var key in keys)
        {
            if (this.gameUpdatedObserver.ContainsKey(key))
            {
                foreach (var callback in this.gameUpdatedObserver[key])
                {
                    callback(reason);
                }
            }
        }

        if (keys.Contains("talkList"))
        {
            var unreadCount = cSystem.VIPGameMgr.GetAllHomeEntries().Sum(m => m.unreadCount);
            cSystem.NotificationMgr.SetBadge(unreadCount);
        }

        this.OnGameUpdated();
    }

    /// <summary>
    /// Compares the client against the ResCheckVersion in responses. finishAction runs at once when
    /// there is no check, when the app is current, or when the optional-update notice was already
    /// shown. It runs after OK when the notice is shown now. It never runs when a forced app update
    /// or, unless ignoreResource is set, a newer resource version sends the user to the title.
    /// </summary>
    protected void HandleResVersionUp(List<VIPNetworkAPI.APIObject> responses, bool ignoreResource,
        UnityEngine.Events.UnityAction finishAction)
    {
        VIPNetworkAPI.ResCheckVersion checkVersion =
            VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResCheckVersion>(responses);
        if (checkVersion == null)
        {
            if (finishAction != null)
            {
                finishAction();
            }

            return;
        }

        var appVersion = VIPNetworkHelper.GetAppVersionValue(100, 3);
        // The app is older than requiredAppVersion, so the update is forced. A server message is
        // used over the localized default, and the store button clears requests, moves to the
        // title and opens the store page.
        if (appVersion < checkVersion.requiredAppVersion)
        {
            string message = checkVersion.message;
            if (string.IsNullOrEmpty(message))
            {
                message = Localize.S("popup_required_versionup_body");
            }

            cPopup popup = Utils.CreateCommonDialog(this);
            Utils.UseCaption(popup, "popup_versionup_caption");
            Utils.UseMessage(popup, message, false);
            Utils.UsePositiveButton(popup, "button_store",
                () =>
                {
                    cSystem.VIPServerMgr.ClearRequest();
                    this.ErrorToTitle();
                    // Update
                    Application.OpenURL(VIP.GetStoreUrl());
                });
            popup.Open();
        }
        else
        {
            // The resource check runs only when no forced update applies. A newer server resource
            // version ends at the title, and finishAction is not called.
            if (!ignoreResource)
            {
                var resourceVersion = cSystem.VIPGameMgr.GetCoreMaster().ResourceVersion;
                if (resourceVersion < checkVersion.lastestResourceVersion)
                {
                    cPopup popup = Utils.CreateCommonDialog(this);
                    Utils.UseCaption(popup, "popup_newresource_caption");
                    Utils.UseMessage(popup, "popup_newresource_body");
                    Utils.UsePositiveButton(popup, "button_title", () =>
                    {
                        cSystem.VIPServerMgr.ClearRequest();
                        this.ErrorToTitle();
                    });
                    popup.Open();

                    return;
                }
            }

            // lastestCheckVersion holds the last optional-update check that showed a notice.
            // Example: with 5 recorded, a later check that reports 5 goes straight to
            // finishAction, while one that reports 6 shows the notice again.
            var beforeVersion = cSystem.VIPSystemMgr.lastestCheckVersion;
            if (appVersion < checkVersion.lastestAppVersion)
            {
                if (beforeVersion == null || beforeVersion.lastestAppVersion < checkVersion.lastestAppVersion)
                {
                    // 最新バージョンは一回だけ出す
                    cSystem.VIPSystemMgr.lastestCheckVersion = checkVersion;

                    string message = checkVersion.message;
                    if (string.IsNullOrEmpty(message))
                    {
                        message = Localize.S("popup_versionup_body");
                    }

                    cPopup popup = Utils.CreateCommonDialog(this);
                    Utils.UseCaption(popup, "popup_versionup_caption");
                    Utils.UseMessage(popup, message, false);
                    Utils.UsePositiveButton(popup, "button_ok", finishAction);
                    popup.Open();
                }
                else
                {
                    if (finishAction != null)
                    {
                        finishAction();
                    }
                }
            }
            else
            {
                if (finishAction != null)
                {
                    finishAction();
                }
            }
        }
    }

    public override bool Notify(cMonoBehaviourEx subject)
    {
        // Runs for each finished connection: the version check outside the Loading scene, storing
        // returned game data, and passing an IAP result to ApplyResIap. Purchase manager events
        // are handled after that, before the base Notify.
        VIPNetworkHelper.EachConnectFinishSubject(subject, responses =>
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Loading")
            {
                // finishAction is null here, so only the version dialogs have any effect.
                this.HandleResVersionUp(responses, false, null);
            }

            ResGetGameData gameData = VIPNetworkHelper.GetAPI<ResGetGameData>(responses);
            if (gameData != null)
            {
                cSystem.VIPGameMgr.SetGameData(gameData);
            }

            var resIap = VIPNetworkHelper.GetAPI<ResIap>(responses);
            if (resIap != null)
            {
                this.ApplyResIap(resIap);
            }
        });

        Utils.EachSubject<cPurchaseManager>(subject, this.ApplyPurchaseManager);
        return base.Notify(subject);
    }

    /// <summary>
    /// Each purchase success path saves its receipt change first and only then schedules
    /// SendReceipt, so the next send reads the updated receipts.
    /// </summary>
    private void ApplyPurchaseManager(Library.DesignPattern.cSubjectData.cData data)
    {
        switch (data.Command)
        {
            case eSendType.ReceiptSucceeded:
                break;
            case eSendType.BillingNotSupported:
                this.InvisibleConnect(IAPBlockLevel);
                this.OnIAPError("popup_purchase_error_caption", "popup_purchase_unsupport_body");
                break;
            case eSendType.PurchaseCancelled:
                this.InvisibleConnect(IAPBlockLevel);
                break;
            // These failures don't hide the overlay here; OnIAPError does that.
            case eSendType.PurchaseFailed:
            case eSendType.ConsumePurchaseFailed:
                this.OnIAPError("popup_purchase_error_caption", "popup_purchase_failed_body");
                break;
            case eSendType.PurchaseItemAlreadyOwned:
                // productId is null when data[0] is not a string.
                var productId = data[0] as string;
                cSystem.PurchaseMgr.ConsumePurchase(this, productId);
                break;
            // The store no longer owns the product, so its stored receipt is marked consumed and
            // SendReceipt can post it to the server.
            case eSendType.PurchaseItemNotOwned:
                productId = data[0] as string;
                Utils.SaveReceiptTransaction(receiptData =>
                {
                    receiptData.ConsumedReceiptByProductId(productId);
                }, true);
                this.NextAction(this.SendReceipt);
                break;
            // Stores the new receipt and reports the product to cVIPFoxManager before SendReceipt
            // handles the first stored receipt.
            case eSendType.PurchaseSucceeded:
                var receipt = data[0] as cPurchaseManager.ReceiptData;
                Utils.SaveReceiptTransaction(receiptData => { receiptData.AddReceipt(receipt); }, true);
                cVIPFoxManager.OnIAP(receipt.productId);
                this.NextAction(this.SendReceipt);
                break;
            // Marking the receipt consumed lets the next SendReceipt post it with an Iap request.
            case eSendType.ConsumePurchaseSucceeded:
                receipt = data[0] as cPurchaseManager.ReceiptData;
                Utils.SaveReceiptTransaction(receiptData => { receiptData.ConsumedReceipt(receipt); }, true);
                this.NextAction(this.SendReceipt);
                break;
        }
    }

    /// <summary>
    /// Probes this scene's error filter with an empty handle to learn whether errors lead to the
    /// title. In the base filter a null reason subject never does, but cSceneAdventure's filter
    /// always does, so there the button moves to the title.
    /// </summary>
    private void OnIAPError(string caption, string message)
    {
        InvisibleConnect(IAPBlockLevel);
        ErrorHandle errorHandle = FilterErrorHandle(new ErrorHandle(null, null));
        if (errorHandle.useTransition)
        {
            Utils.CreateMessageDialogWithLocalize(this, caption, message, "button_title", this.ErrorToTitle).Open();
        }
        else
        {
            Utils.CreateMessageDialogWithLocalize(this, caption, message, "button_ok").Open();
        }
    }

    /// <summary>
    /// Server result for the first stored receipt. Statuses 1 and 2 remove that receipt and end in
    /// OnCompleteResIAP. Status 3 keeps it and offers a retry or the title. Any other status is
    /// logged and moves to the title.
    /// </summary>
    private void ApplyResIap(ResIap resIap)
    {
        this.InvisibleConnect(IAPBlockLevel);
        switch (resIap.status)
        {
            case 1:
                cPopup popup;
                // 成功時はローカルの購買情報を削除する
                var productName = "LOV";
                var first = cSystem.PrefMgr.ReceiptData.GetFirst();
                if (first != null)
                {
                    var item = cSystem.VIPGameMgr.GetIAPProductData(first.productId);
                    if (item !=  null) {
                        productName = item.name;
                    }
                }

                Utils.SaveReceiptTransaction(n => n.RemoveFirst(), true);
                popup = Utils.CreateCommonDialog(this);
                Utils.UseCaption(popup, "popup_purchase_caption");
                Utils.UseMessage(popup, Localize.S("popup_purchase_succeeded_body_format", productName), false);
                Utils.UsePositiveButton(popup, "button_ok", this.OnCompleteResIAP);
                popup.Open();
                break;
            case 2:
                Utils.SaveReceiptTransaction(n => n.RemoveFirst(), true);
                Utils.CreateMessageDialogWithLocalize(this,
                        "popup_purchase_error_caption", "popup_purchase_invalid_receipt_body",
                        "button_ok", this.OnCompleteResIAP)
                    .Open();
                break;
            case 3:
                var pendingPopup = Utils.CreateCommonDialog(this);
                Utils.UseCaption(pendingPopup, "popup_purchase_error_caption");
                Utils.UseMessage(pendingPopup, "popup_purchase_pending_receipt_body");
                Utils.UsePositiveButton(pendingPopup, "button_retry", delegate
                {
                    this.SendReceipt();
                });
                Utils.UseNegativeButton(pendingPopup, "button_title",
                    delegate
                    {
                        cSystem.VIPServerMgr.ClearRequest();
                        this.ErrorToTitle();
                    });
                pendingPopup.Open();
                break;
            default:
                Log.Error("invalid resIAP code:" + resIap.status);
                this.ErrorToTitle();
                break;
        }
    }

    /// <summary>
    /// Called when a server result dialog is dismissed or no receipt is left. The base only hides
    /// the purchase overlay.
    /// </summary>
    protected virtual void OnCompleteResIAP()
    {
        this.InvisibleConnect(IAPBlockLevel);
    }

    /// <summary>
    /// Works on the first stored receipt. A consumed one is posted as an Iap request together with
    /// a lov game-data refresh. An unconsumed one is consumed first. With no receipt left, the flow
    /// completes. In the Caution, Title and Transition scenes nothing happens, and the receipts
    /// stay stored.
    /// </summary>
    protected void SendReceipt()
    {
        var currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (currentScene == "Caution" || currentScene == "Title" || currentScene == "Transition")
        {
            return;   
        }
        
        var receiptData = cSystem.PrefMgr.ReceiptData.GetFirst();
        if (receiptData != null)
        {
            if (receiptData.consumed)
            {
                Iap iap = new Iap();
                iap.platform = VIPNetworkHelper.GetPlatform();
                iap.receipt = receiptData.receipt;
                iap.originalJson = receiptData.originalJson;
                iap.signature = receiptData.signature;
                iap.iapItemId = receiptData.productId;
                GetGameData gameData = new GetGameData();
                gameData.requests.Add("lov");
                cSystem.VIPServerMgr.Post(this, VIPNetworkHelper.APIs(iap, gameData),
                    cVIPServerConnectManager.AutoIndicator.Full);
            }
            else
            {
                cSystem.PurchaseMgr.ConsumePurchase(this, receiptData.productId);
            }
        }
        else
        {
            this.OnCompleteResIAP();
        }
    }
}
