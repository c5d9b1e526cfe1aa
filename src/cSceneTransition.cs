/*
 * Acts as an intermediate scene between two scenes. It raises the frame rate, switches to the
 * transition audio snapshot, and maps the pending next scene name to an FSM event. The FSM then
 * calls Transition or CommonOnTo, and CommonOnTo loads that named scene and fires TRANSITION.
 */
using UnityEngine;
using Library.Common;
using static VIP;

/// <summary>
/// 次の場面への遷移を担当する。
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/Scene/Scene Transition")]
public class cSceneTransition : VIPSceneBase 
{
	protected override void Awake()
	{
		base.Awake();
		Log.Info(" ------=== Transition : " + cSystem.SceneCtrl.NextSceneName + " ===------");
		cSystem.SceneCtrl.SetFrameRate(cnxDefine.HI_SPEED_FPS);
	}

	protected override void ReadyToStart()
	{
		base.ReadyToStart();

		// BGMを小さくする
		cSystem.AudioMgr.ChangeSnapshot(cAudioManager.eSnapshot.Transition, 0.0f);//fadeTime

		cSystem.AudioMgr.ActiveListener(true);

		// Names must match exactly. Any unlisted name logs an error and fires ERROR.
		switch (cSystem.SceneCtrl.NextSceneName)
		{
			case "Caution":
				this.TransitionFSM("TO_CAUTION"); 
				break;
			case "Title":
				this.TransitionFSM("TO_TITLE");
				break;
			case "Loading":
				TransitionFSM("TO_LOADING");
				break;
			case "Prologue":
				this.TransitionFSM("TO_PROLOGUE");
				break;
			case "Home":
				this.TransitionFSM("TO_HOME");
				break;
			case "Profile":
				this.TransitionFSM("TO_PROFILE");
				break;
			case "Talk":
				this.TransitionFSM("TO_TALK");
				break;
			case "Shop":
				this.TransitionFSM("TO_SHOP");
				break;
			case "SystemMenu":
				this.TransitionFSM("TO_SYSTEMMENU");
				break;
			case "Adventure":
				this.TransitionFSM("TO_ADVENTURE");
				break;
			default:
				Log.Error("不明な遷移です！");
				this.TransitionFSM("ERROR");
				break;
		}
	}

	#region Callbacks

    /// <summary>
    /// 遷移を開始する（FSMから外部アクセス用）
    /// </summary>
    public void Transition()
	{
		cSystem.SceneCtrl.Transition();
	}

	/// <summary>
	/// 次のシーンを読み込んで遷移する共通処理
	/// </summary>
	public void CommonOnTo()
	{
        // Loads whatever scene name is still pending in SceneCtrl, then fires TRANSITION after the
        // load has been requested.
        cSystem.SceneCtrl.LoadScene(cSystem.SceneCtrl.NextSceneName,false);
        TransitionFSM("TRANSITION");
    }
	
	#endregion
}
