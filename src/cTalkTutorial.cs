/*
 * Tutorial overlay that fades in before talking and handles message or stamp sends while it is
 * active.
 */
using UnityEngine;

public class cTalkTutorial : cMonoBehaviourEx
{
    public void RunBeforeTalk()
    {
        this.SafeSetActivate(true);
        // The alpha starts at 0 and follows the opener's progress, starting after a 0.3 delay.
        var cg = Utils.GetOrAddComponent<CanvasGroup>(gameObject);
        cg.alpha = 0;
        var opener = Utils.GetOrAddComponent<cOpener>(gameObject);
        opener.delay = 0.3f;
        opener.onUpdate.AddListener(p =>
        {
            cg.alpha = p;
        });
    }

    public void OnSendingMessageOrStamp()
    {
        // Does nothing while the tutorial is not active in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        cSystem.SceneCtrl.Scene.VisibleConnectWithTouchNG(0);
    }
}
