/*
 * Base for panels that slide in from the right while fading in, and slide back out while fading
 * out. OnOpen activates the panel, animates it over 0.3 seconds and then sends "TRANSITION" to the
 * scene. OnOpened sets the title bar text from the subclass's GetTitle and shows the back button.
 * OnClose runs the subclass's close hook first, then animates out, deactivates the panel and sends
 * "TRANSITION".
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public abstract class cSubPanelBase : cMonoBehaviourEx
{
	[SerializeField]
	private cTitleBar titleBar;

	protected abstract string GetTitle();

	public void OnOpen()
	{
		OpenAction(() => {
			cSystem.SceneCtrl.Scene.TransitionFSM("TRANSITION");
		});
	}

	public void OnOpened()
	{
		titleBar.SetTitleText(GetTitle());
		titleBar.SetBackButtonActivate(true);
	}

	public void OnClose()
	{
		OnCloseHandle();

		CloseAction(() => {
			cSystem.SceneCtrl.Scene.TransitionFSM("TRANSITION");
		});
	}

	public void OnExitScene()
	{
		// Leaving the scene runs the close hook only for a panel that is active, and plays no
		// animation.
		if (this.gameObject.activeSelf) {
			OnCloseHandle();
		}
	}

	protected virtual void OnCloseHandle()
	{
	}

	private void OpenAction(System.Action finishAction = null)
	{
		this.SafeSetActivate(true);
		var tf = transform as RectTransform;
		var group = GetComponent<CanvasGroup>();
		StartCoroutine(Utils.UpdateForSecond(0.3f, t => {
			// The panel moves from x 360 to 0 while its alpha follows the eased progress.
			t = Tween.EaseInQuad(t, 0f, 1f);
			tf.SetAnchoredPositionX(Mathf.Lerp(360f, 0f, t));
			group.alpha = t;
		}, () => {
			if (finishAction != null) {
				finishAction();
			}
		}));
	}

	private void CloseAction(System.Action finishAction = null)
	{
		var tf = transform as RectTransform;
		var group = GetComponent<CanvasGroup>();
		StartCoroutine(Utils.UpdateForSecond(0.3f, t => {
			t = Tween.EaseInQuad(t, 0f, 1f);
			tf.SetAnchoredPositionX(Mathf.Lerp(0f, 360f, t));
			group.alpha = 1f - t;
		}, () => {
			this.SafeSetActivate(false);
			if (finishAction != null) {
				finishAction();
			}
		}));
	}
}
