/*
 * Connects the UTNotifications push service to the game. Awake hooks three handlers to the Manager
 * singleton and then initializes it. Registration ids arrive per provider and are cached for
 * GetDeviceToken. Received and clicked notifications are reduced to character ids through their
 * charMemberId payload and the game manager's character table, then handed to the active
 * VIPSceneBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Library.DesignPattern;
using UTNotifications;
using static VIP;

[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Manager/NotificationManager")]
public class cNotificationManager : cSingleton<cNotificationManager> {
    /// <summary>
    /// Key in a notification's userData whose value is parsed as a character member id.
    /// </summary>
    private const string CharMemberIdKey = "charMemberId";

    /// <summary>
    /// Registration ids keyed by provider name; a later id for the same provider overwrites the
    /// earlier one.
    /// </summary>
    Dictionary<string, string> registrationIds;

    override protected void Awake() {
        registrationIds = new Dictionary<string, string>();

        if (IsAvailable()) {
            Manager manager = Manager.Instance;
            // Handlers are attached before Initialize so any event the manager raises from then on
            // reaches them.
            manager.OnSendRegistrationId += OnSendRegistrationId;
            manager.OnNotificationsReceived += OnNotificationsReceivedHandler;
            manager.OnNotificationClicked += OnNotificationClickedHandler;

            manager.Initialize(
                true, // autoLoadNotificationText,
                0, // defaultIconResId,
                false // processNotificationIfAppNotRunning
                );
        }
    }

    private void OnSendRegistrationId(string providerName, string registrationId) {
        Log.Info("OnSendRegistrationId: " + providerName + " = " + registrationId);
        registrationIds[providerName] = registrationId;
        
        // Once a provider id arrives, the saved notification preference is reapplied, but only if
        // preference data is already loaded.
        if (this.GetSaveDate() != null) {
            this.SetEnabled(this.GetSaveDate().IsNotification);
        }
    }

    private void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications) {
        // Notifications with no charMemberId, an unparsable one or no matching character are
        // dropped; the query is deferred and only runs in ToList when a scene exists.
        var charIds = receivedNotifications
            .Select(n => this.GetCharId(n))
            .Where(n => n.HasValue)
            .Select(n => n.Value);

        VIPSceneBase scene = this.GetActiveScene();
        if (scene != null) {
            scene.OnReceivedMessageByPushNotification(charIds.ToList());
        }
    }

    private void OnNotificationClickedHandler(ReceivedNotification notification) {
        int? _charId = this.GetCharId(notification);
        if (!_charId.HasValue) return;
        int charId = _charId.Value;

        VIPSceneBase scene = this.GetActiveScene();
        if (scene != null) {
            // The talk target is stored before the Talk scene loads so the new scene can read it;
            // nothing happens if the current scene refuses direct talk.
            if (scene.CanDirectTalk(charId)) {
                cSystem.VIPSystemMgr.talkCharId = charId;
                Utils.FastLoadScene(cSystem.SceneCtrl, "Talk");
            }
        }
    }

    /// <summary>
    /// Maps the platform to the provider name used as key in registrationIds, e.g. "android" reads
    /// the "GooglePlay" entry; an unknown platform or a missing id gives String.Empty.
    /// </summary>
    public string GetDeviceToken() {
        string deviceToken = null;
        string platform = VIPNetworkHelper.GetPlatform();
        if (platform != null) {
            switch (platform) {
                case "ios":
                    deviceToken = "iOS";
                    break;
                case "android":
                    deviceToken = "GooglePlay";
                    break;
            }
        }
        if ((deviceToken != null) &&registrationIds.ContainsKey(deviceToken)) {
            return registrationIds[deviceToken];
        }
        return String.Empty;
    }
    
    // 本体バッチ機能を無効化
    public void SetBadge(int value) {
    }

    public void SetEnabled(bool s) {
        if (IsAvailable()) {
            Manager.Instance.SetNotificationsEnabled(s);
        }
    }

    private int? GetCharId(ReceivedNotification notification) {
        // Returns null at each failed step: missing key, non-integer value, or a member id with no
        // character.
        if (!notification.userData.ContainsKey(CharMemberIdKey)) return null;

        int charMemberId;
        if (!int.TryParse(notification.userData[CharMemberIdKey], out charMemberId)) return null;

        cCharMasterSetting.CharMaster character = cSystem.VIPGameMgr.GetCharacterDataByMemberId(charMemberId);
        if (character == null) return null;

        return character.CharId;
    }

    private VIPSceneBase GetActiveScene() {
        if (cSystem.SceneCtrl != null) {
            return cSystem.SceneCtrl.Scene as VIPSceneBase;
        }
        return null;
    }

    private cPreferenceManager.cSaveDataInfo GetSaveDate() {
        if (cSystem.PrefMgr != null) {
            return cSystem.PrefMgr.SaveData;
        }
        return null;
    }

    private static bool IsAvailable() {
        return true;
    }
}
