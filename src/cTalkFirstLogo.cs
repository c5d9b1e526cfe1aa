/*
 * Logo overlay that fades out when `Bye` is called and deactivates its own object once the fade
 * completes.
 */
using UnityEngine;

public class cTalkFirstLogo : cMonoBehaviourEx
{
    cCanvasFade logo;

    protected override void Start()
    {
        base.Start();
        logo = GetComponent<cCanvasFade>();
        logo.onCompleteListeners.AddListener(() =>
        {
            this.SafeSetActivate(false);
        });
    }

    public void Bye()
    {
        if (gameObject.activeSelf)
        {
            logo.Fade(cCanvasFade.Mode.Out);
        }
    }
}
