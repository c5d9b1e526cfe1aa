/*
 * Shows or hides target and registers or clears the Indicator touch-area entry on the current
 * scene. OnReady hides the target and disables the entry. OnStartBlock shows the target and
 * enables the entry. OnStartNonblock only shows the target.
 */
using UnityEngine;

/// <summary>
/// インジケータ
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(PlayMakerFSM))]
public class Indicator : cMonoBehaviourEx
{
	/// <summary>
	/// 対象オブジェクト
	/// </summary>
	public GameObject target;

	private PlayMakerFSM _fsm;

	/// <summary>
	/// FSM
	/// </summary>
	private PlayMakerFSM fsm
	{
		get
		{
			// The PlayMakerFSM is looked up once on first access and cached. RequireComponent
			// guarantees one exists on this object.
			if (_fsm == null) {
				_fsm = GetComponent<PlayMakerFSM>();
			}
			return _fsm;
		}
	}
	
	public void OnReady()
	{
		target.SafeSetActivate(false);

		// DisableIgnoreTouchAreaを呼んでおく
		cSystem.SceneCtrl.Scene.DisableIgnoreTouchArea(IgnoreTouchTask.Indicator);
	}

	public void OnStartBlock()
	{
		target.SafeSetActivate(true);

		// EnableIgnoreTouchAreaを呼んでおく
		cSystem.SceneCtrl.Scene.EnableIgnoreTouchArea(IgnoreTouchTask.Indicator);
	}

	/// <summary>
	/// Unlike OnStartBlock, this leaves the scene's ignore-touch area unchanged.
	/// </summary>
	public void OnStartNonblock()
	{
		target.SafeSetActivate(true);
	}
}
