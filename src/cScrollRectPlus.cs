/* 
 * @file    scrollRectPlus.cs
 * @brief   scrollView改修クラス
 */

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/*
 * @brief	    ScrollRect Plus
 * @class	    cScrollRectPlus
 * @params      -
 * @return	    -
 */
[AddComponentMenu("UI/Scroll Rect Plus")]
public class cScrollRectPlus : ScrollRect
{
    /// <summary>
    /// The Image on the vertical scrollbar object or its first child that has one; scroll is the
    /// handle's image.
    /// </summary>
    private Image        scrollHandle;
    private bool         isScroll;
    private bool         isDrag;
    private Image        scroll;

    protected override void Awake()
    {
        base.Awake();
        // Requires an assigned verticalScrollbar with a child at "Sliding Area/Handle", or Awake
        // throws.
        scrollHandle = verticalScrollbar.gameObject.GetComponentInChildren<Image>();
        scroll = verticalScrollbar.transform.Find("Sliding Area/Handle").gameObject.GetComponentInChildren<Image>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Hides both images at once whenever the component is enabled.
        scrollHandle.CrossFadeAlpha(0, 0, true);
        scroll.CrossFadeAlpha(0, 0, true);
    }

    void Update()
    {
        // Fades out once the drag has ended and vertical speed drops under 10; isScroll makes the
        // fade start only once.
        if (Mathf.Abs(velocity.y) < 10 && !isDrag && isScroll)
        {
            scrollHandle.CrossFadeAlpha(0, 0.25f, true);
            scroll.CrossFadeAlpha(0, 0.25f, true);
            isScroll = false;
        }
    }

    public override void OnBeginDrag (PointerEventData eventData)
    {
        base.OnBeginDrag(eventData); 
        isDrag = true;
        isScroll = true;
        // Shows the bar at half opacity over 0.25 seconds.
        scrollHandle.CrossFadeAlpha(0.5f, 0.25f, true);
        scroll.CrossFadeAlpha(0.5f, 0.25f, true);
    }

    public override void OnEndDrag (PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        isDrag = false;
    }
}
