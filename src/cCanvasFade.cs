/*
 * Fades a CanvasGroup's alpha toward maxAlpha (In) or minAlpha (Out) with an iTween value tween.
 * The tween's per-frame callback OnFadeUpdate writes the alpha, and its completion callback raises
 * onCompleteListeners. lastParam keeps the last tween's parameters, so a repeated Fade call with
 * the same target and duration leaves the running tween alone, while a different one stops it and
 * starts anew.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// CanvasGroupのフェードイン・アウトを行う
/// </summary>
[DisallowMultipleComponent]
public class cCanvasFade : cMonoBehaviourEx
{
    public enum Mode
    {
        In,
        Out,
    }

    public CanvasGroup target;
    public float maxAlpha = 1.0f;
    public float minAlpha = 0.0f;
    public float timeSecond = 0.5f;
    public iTween.EaseType easeType = iTween.EaseType.linear;
    public UnityEvent onCompleteListeners;
    Hashtable lastParam;

    protected override void Awake()
    {
        base.Awake();

        if (target == null)
        {
            target = GetComponent<CanvasGroup>();
        }
    }

    /// <summary>
    /// 不透明度を設定する
    /// </summary>
    /// <param name="alpha">不透明度</param>
    public void SetAlpha(float alpha)
    {
        StopFade();
        // Stops any running fade, then clamps: with minAlpha 0.2, SetAlpha(0) gives 0.2.
        target.alpha = Mathf.Clamp(alpha, minAlpha, maxAlpha);
    }

    /// <summary>
    /// フェードを開始する
    /// </summary>
    /// <param name="mode">フェードモード</param>
    public void Fade(Mode mode)
    {
        float alpha = ToLastValue(mode);
        // iTween.Count and StopFade act on every iTween on this GameObject, not only fades.
        if (iTween.Count(gameObject) > 0)
        {
            // スタッツが同じなら何もしない
            if ((float)lastParam["to"] == alpha && (float)lastParam["time"] == timeSecond)
            {
                return;
            }

            // iTweenが再生されている
            StopFade();
        }

        // 同じステータスならフェードを開始しない
        if (target.alpha == alpha)
        {
            return;
        }

        Hashtable param = new Hashtable();
        param.Add("from", target.alpha);
        param.Add("to", alpha);
        param.Add("time", timeSecond);
        param.Add("easetype", easeType);
        param.Add("onupdatetarget", gameObject);
        // Callbacks are named by string, so renaming OnFadeUpdate or OnComplete breaks the fade.
        param.Add("onupdate", "OnFadeUpdate");
        param.Add("oncompletetarget", gameObject);
        param.Add("oncomplete", "OnComplete");

        iTween.ValueTo(gameObject, param);
        lastParam = param;
    }

    /// <summary>
    /// フェードを即適応する
    /// </summary>
    /// <param name="mode">フェードモード</param>
    public void FadeImmediate(Mode mode)
    {
        SetAlpha(ToLastValue(mode));
    }

    /// <summary>
    /// フェードを停止する
    /// </summary>
    public void StopFade()
    {
        iTween.Stop(gameObject);
    }

    float ToLastValue(Mode mode)
    {
        switch (mode)
        {
            case Mode.In:
                return maxAlpha;

            case Mode.Out:
                return minAlpha;
        }
        // Only reached for an enum value other than In or Out; it keeps the current alpha.
        return target.alpha;
    }

    /// <summary>
    /// フェード
    /// </summary>
    private void OnFadeUpdate(float value)
    {
        target.alpha = value;
    }

    private void OnComplete()
    {
        onCompleteListeners.Invoke();
    }

}
