/*
 * Shows the total unread message count over every other contactable character, excluding the one
 * currently being talked to. The count is computed at start and again whenever the scene reports a
 * "talkList" game update, and the label is hidden when the total is zero.
 */
using System.Linq;
using UnityEngine;

public class cTalkOtherUnreadNotification : cMonoBehaviourEx
{
    cText textComp;

    protected override void Start()
    {
        base.Start();
        textComp = GetComponentInChildren<cText>(true);

        // The current scene must be a `VIPSceneBase` for the observer to be attached.
        VIPSceneBase scene = cSystem.SceneCtrl.Scene as VIPSceneBase;
        scene.AttachGameUpdatedObserver("talkList", reason =>
        {
            UpdateNotification();
        });

        UpdateNotification();
    }

    void UpdateNotification()
    {
        var nowTarget = cSystem.VIPSystemMgr.talkCharId;
        var unreadCount = cSystem.VIPGameMgr.GetAllHomeEntries()
            .Where(n => n.charId != nowTarget && cVIPPrologue.IsContactableChar(n.charId))
            .Sum(n => n.unreadCount);
        textComp.SafeSetActivate(unreadCount > 0);
        textComp.SetMessage(unreadCount);
    }
}
