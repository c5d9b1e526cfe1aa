/*
 * Plays the start logo once per session: Run skips and hides it once the system flag is set,
 * otherwise it sets the flag and runs a fade-in, hold, fade-out timeline before hiding.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[DisallowMultipleComponent]
public class cStartLogo : cMonoBehaviourEx
{
	const float WaitTime = 0.3f;
	const float LogoShowTime = 0.5f;
	const float ShownWaitTime = 2f;
	const float FadeOutTime = 0.3f;

	[SerializeField]
	Image logo;

	public void Run()
	{
		if (cSystem.VIPSystemMgr.logoShown)
		{
			this.SafeSetActivate(false);
			return;
		}
		// Set before the animation starts, so a second Run during playback hides the logo.
		cSystem.VIPSystemMgr.logoShown = true;

		this.SafeSetActivate(true);
		StartCoroutine(StartAnimation());
	}

	IEnumerator StartAnimation()
	{
		var canvasGroup = GetComponent<CanvasGroup>();

		logo.SetAlpha(0f);
		canvasGroup.alpha = 1f;

		// Total timeline is 0.3 wait, 0.5 fade-in, 2 hold, 0.3 fade-out, 3.1 seconds in all.
		yield return Utils.DelayForSecond(WaitTime);

		yield return Utils.UpdateForSecond(LogoShowTime, p =>
			{
				logo.SetAlpha(p);
			});
		// Pins the logo at full alpha after the fade-in.
		logo.SetAlpha(1f);

		yield return Utils.DelayForSecond(ShownWaitTime);

		yield return Utils.UpdateForSecond(FadeOutTime, p =>
			{
				canvasGroup.alpha = 1f - p;
			});

		this.SafeSetActivate(false);
	}
}
