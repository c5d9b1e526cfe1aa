/*
 * Shows the LOV cost of speaking as "- N", with the value read once at start, and fades that label
 * in or out on request. `Show` either animates the fade or applies it at once.
 */
using UnityEngine;

public class cTalkUseLovInfo : cMonoBehaviourEx
{
    [SerializeField]
    cText valueTextComp;

    cCanvasFade fade;

    protected override void Awake()
    {
        base.Awake();
        fade = GetComponent<cCanvasFade>();
    }

    protected override void Start()
    {
        base.Start();
        RefreshValue();
    }

    public void Show(bool s, bool immediate=false)
    {
        // True fades in and false fades out.
        var mode = s ? cCanvasFade.Mode.In : cCanvasFade.Mode.Out;
        if (immediate)
        {
            fade.FadeImmediate(mode);
        }
        else
        {
            fade.Fade(mode);
        }
    }

    void RefreshValue()
    {
        var value = cSystem.VIPGameMgr.GetSpeakUseLOV();
        valueTextComp.SetMessage(string.Format("- {0}", value), true);
    }
}
