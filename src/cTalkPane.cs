/*
 * Lays out one chat message pane holding either text or an image. The text or image sets its own
 * size, the balloon is that size plus fixed padding, and the pane height follows the balloon with
 * a minimum of 100. A pane is reused after `Clear`, which also undoes the transparent balloon an
 * image applies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/VIP/Profile/TalkPane")]
[DisallowMultipleComponent]
public class cTalkPane : MonoBehaviour
{
    const float MinPaneHeight = 100;
    const float PanePaddingY = 20;
    const float MaxTextWidth = 470;
    const float TextMarginX = 12;
    const float TextMarginY = 4;
    static readonly Vector2 BalloonPadding = new Vector2(50, 20);
    [SerializeField]
    Image balloonNode;
    [SerializeField]
    HyphenationJpn textNode;
    [SerializeField]
    Image imageNode;
    [SerializeField]
    Text timeNode;
    [SerializeField]
    Image faceNode;
    public bool compactLine;
    /// <summary>
    /// Height cap for the text or image; 0 or less disables the cap.
    /// </summary>
    public float maxElementHeight;
    public bool visibleTime;
    public long messageId { get; set; }

    public int token { get; set; }

    public DateTime sourceTime { get; private set; }

    /// <summary>
    /// Balloon colour saved the first time an image hides the balloon, and restored by `Clear`.
    /// </summary>
    Color? originalBalloonColor;

    public void Clear()
    {
        textNode.text = string.Empty;
        textNode.SafeSetActivate(true);
        imageNode.sprite = null;
        imageNode.SafeSetActivate(true);
        timeNode.text = string.Empty;
        if (faceNode != null)
        {
            faceNode.sprite = null;
        }
        messageId = 0;
        token = 0;
        // Resets to tick 0, the `DateTime` minimum.
        sourceTime = new DateTime(0);
        if (originalBalloonColor.HasValue)
        {
            balloonNode.color = originalBalloonColor.Value;
        }
    }

    public bool IsDataSet()
    {
        return !string.IsNullOrEmpty(textNode.text) ||
            imageNode.sprite != null;
    }

    public void SetTime(DateTime time, bool sending)
    {
        if (sending)
        {
            timeNode.text = Localize.S("now_sending");
        }
        else if (visibleTime)
        {
            timeNode.text = VIP.TimeDisplay(time);
        }
        else
        {
            timeNode.text = string.Empty;
        }
        sourceTime = time;
    }

    /// <summary>
    /// Starts the text at the full 470 width with zero height, so that the preferred size is
    /// measured against the widest allowed box. Sizing runs again two frames later with the same
    /// steps.
    /// </summary>
    public void SetText(string text)
    {
        textNode.disableHyphenation = true;
        imageNode.SafeSetActivate(false);

        if (compactLine)
        {
            // HyphenationJpn が \n を考慮してくれないので...
            text = text.Replace("\n", " ");
        }


        var textGen = textNode.GetComponent<Text>();
        textGen.resizeTextForBestFit = false;

        var tf = textNode.transform as RectTransform;
        tf.sizeDelta = new Vector2(MaxTextWidth, 0);
        textNode.text = text;
        UpdateTextSize();
        UpdateSize(tf);
        StartCoroutine(Utils.DelayForFrame(2, () =>
        {
            UpdateTextSize();
            UpdateSize(tf);
        }));
    }

    /// <summary>
    /// The image is shown at its native size, scaled down in proportion if it is taller than the
    /// cap; a 400x600 sprite with a cap of 300 becomes 200x300. The sprite must not be null. The
    /// balloon is made transparent so that only the image shows.
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        textNode.SafeSetActivate(false);

        imageNode.sprite = sprite;
        var tf = imageNode.transform as RectTransform;
        tf.sizeDelta = sprite.rect.size;
        if (maxElementHeight > 0 && tf.sizeDelta.y > maxElementHeight)
        {
            var x = tf.sizeDelta.x * (maxElementHeight / tf.sizeDelta.y);
            tf.sizeDelta = new Vector2(x, maxElementHeight);
        }
        UpdateSize(tf);
        if (!originalBalloonColor.HasValue)
        {
            originalBalloonColor = balloonNode.color;
        }
        balloonNode.color = Color.clear;
    }

    public void SetFace(Sprite sprite)
    {
        if (faceNode != null)
        {
            faceNode.sprite = sprite;
        }
    }

    /// <summary>
    /// Example: a 200x30 element gives a 250x50 balloon, and the pane height is max(100, 50 + 20) =
    /// 100.
    /// </summary>
    void UpdateSize(RectTransform referenceTransform)
    {
        var balloonTransform = balloonNode.rectTransform;
        balloonTransform.sizeDelta = referenceTransform.rect.size + BalloonPadding;

        var panelTransform = transform as RectTransform;
        var height = Mathf.Max(MinPaneHeight, balloonTransform.rect.height + PanePaddingY);
        panelTransform.SetSizeDeltaY(height);
    }

    void UpdateTextSize()
    {
        var tf = textNode.transform as RectTransform;
        var textGen = textNode.GetComponent<Text>();
        // Width is the preferred width capped by the current box width, plus a 12-unit margin;
        // height is the preferred height plus 4.
        var width = Mathf.Min(tf.sizeDelta.x, textGen.preferredWidth) + TextMarginX;
        var height = textGen.preferredHeight + TextMarginY;
        tf.sizeDelta = new Vector2(width, height);
        
        // When the text is taller than the cap, the box is clamped to the cap and best fit is
        // allowed to shrink the font, from its current size down to 1, until the text fits.
        if (maxElementHeight > 0 && height > maxElementHeight)
        {
            tf.sizeDelta = new Vector2(width, maxElementHeight);
            // 高さが足らなくなったので、テキストを調整してみる
            textGen.resizeTextForBestFit = true;
            textGen.resizeTextMinSize = 1;
            textGen.resizeTextMaxSize = textGen.fontSize;

        }
    }
}
