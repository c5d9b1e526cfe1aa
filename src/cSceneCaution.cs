/*
 * Caution scene that sends a conversion event on start and loads Title once the user proceeds and
 * the FSM calls OnChangeNextScene.
 */
using Library;
using UnityEngine;

[DisallowMultipleComponent()]
public class cSceneCaution : VIPSceneBase
{
    protected override void ReadyToStart()
    {
        cVIPFoxManager.SendConversion();
        TransitionFSM("TRANSITION");
    }

    public void ToNext()
    {
        CommonResource.PlayClick();
        TransitionFSM("TO_NEXT");
    }

    public void OnChangeNextScene()
    {
        Utils.FastLoadScene(cSystem.SceneCtrl, "Title");
    }
}
