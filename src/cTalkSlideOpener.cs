/*
 * Slides a UI element between `from` and `to` by linearly interpolating the opener's progress;
 * with progress 0.5 from (0,-100) to (0,0) it sits at (0,-50). The element starts at `from`.
 */
using UnityEngine;

public class cTalkSlideOpener : cOpener
{
    public Vector2 from;
    public Vector2 to;

    protected override void Awake()
    {
        base.Awake();
        var tf = Utils.GetRectTransform(this);
        tf.anchoredPosition = from;
        onUpdate.AddListener(p =>
        {
            var x = Mathf.Lerp(from.x, to.x, p);
            var y = Mathf.Lerp(from.y, to.y, p);
            Utils.GetRectTransform(this).anchoredPosition = new Vector2(x, y);
        });
    }

    /// <summary>
    /// Disabling snaps the element to its end position.
    /// </summary>
    public void OnDisable()
    {
        Utils.GetRectTransform(this).anchoredPosition = to;
    }
}
