/*
 * Text window that fades its CanvasGroup in or out a fixed step per frame and starts hidden. When
 * the window is inactive, alpha is set directly because a coroutine cannot run there. Start
 * derives MaxLine from the text box height when MaxLine is zero.
 */
using UnityEngine;
using System.Collections;
using Library.Common;

[DisallowMultipleComponent, RequireComponent(typeof(CanvasGroup))]
public class cNovelTextWindow : cMonoBehaviourEx
{
	public GameObject namePane;
	public cNovelText novelText;
	public GameObject touchSuggestion;

	const float FadeTime = 0.2f;

	CanvasGroup canvasGroup;
	float fadeStep;

	protected override void Awake()
	{
		base.Awake();

		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		// The step per frame makes a fade last FadeTime at DEFAULT_FPS; at 60 fps this gives
		// 1/60/0.2 ≈ 0.083, about 12 frames.
		fadeStep = 1f / telvarenDefine.DEFAULT_FPS / FadeTime;
	}

	protected override void Start()
	{
		base.Start();

		if (novelText.MaxLine == 0)
		{
			var windowRect = novelText.transform as RectTransform;
			var windowHeight = windowRect.rect.height;
			var text = novelText.GetComponent<UnityEngine.UI.Text>();
			var fontSize = text.fontSize * 0.953;
			var rate = text.lineSpacing;
			// n lines take fontSize*rate*n minus one gap of fontSize*(rate-1), and this solves for
			// n. With a height of 200, an effective size of 20 and a rate of 1, that gives 10.
			novelText.MaxLine = (int)((windowHeight + (fontSize * (rate - 1f))) / (fontSize * rate));
		}
	}

	public void Show()
	{
		// Stopping any running fade first keeps an earlier fade from working against this one.
		StopAllCoroutines();
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeIn ());
		}
		else
		{
			canvasGroup.alpha = 1;
		}
	}

	public void Hide()
	{
		StopAllCoroutines();
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine( FadeOut() );
		}
		else
		{
			canvasGroup.alpha = 0;
		}
	}

	IEnumerator FadeIn()
	{
		yield return null;

		while( canvasGroup.alpha < 1 )
		{
			canvasGroup.alpha += fadeStep;
			yield return null;
		}
		canvasGroup.alpha = 1;
	}

	IEnumerator FadeOut()
	{
		yield return null;

		while( canvasGroup.alpha > 0 )
		{
			canvasGroup.alpha -= fadeStep;
			yield return null;
		}
		canvasGroup.alpha = 0;
	}
}
