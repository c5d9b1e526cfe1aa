/*
 * Easing helpers and a UI move coroutine. UIMoveTo records the anchored start position and returns
 * Utils.UpdateForSecond, whose callback eases x and y toward the target, linearly when no easing
 * is given.
 */
using System.Collections;
using UnityEngine;

public static class Tween
{
    public delegate float Easing(float a, float b, float t);

    public static IEnumerator UIMoveTo(
        RectTransform target,
        Vector2 to,
        float second,
        Easing easing = null,
        System.Action finishAction = null)
    {
        if (easing == null)
        {
            easing = Liner;
        }

        var from = target.anchoredPosition;
        return Utils.UpdateForSecond(second,
            now =>
            {
                // The callback's value is the progress argument, with from and to as start and
                // end.
                var x = easing(now, from.x, to.x);
                var y = easing(now, from.y, to.y);
                target.anchoredPosition = new Vector2(x, y);
            },
            finishAction
        );
    }

    public static float Liner(float p, float start = 0, float end = 1)
    {
        return Mathf.Lerp(start, end, p);
    }

    public static float EaseInQuad(float p, float start = 0, float end = 1)
    {
        var change = end - start;
        return change * p * (p) + start;
    }

    public static float EaseOutQuad(float p, float start = 0, float end = 1)
    {
        var change = end - start;
        return -change * p * (p - 2) + start;
    }

    public static float EaseInOutQuad(float p, float start = 0, float end = 1)
    {
        var change = end - start;
        // Doubling p lets each half of the curve run over 0 to 1; for example, p 0.25 becomes 0.5
        // and yields start plus an eighth of the change.
        p /= .5f;
        if (p < 1) return change / 2 * p * p + start;
        p--;
        return -change / 2 * (p * (p - 2) - 1) + start;
    }
}
