/*
 * @file     scrollRectFixed.cs
 * @brief    scrollView改修クラス
 */

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Library.Common;

/*
 * @brief	    ScrollRect Fixed
 * @class	    cScrollRectFixed
 * @params      -
 * @return	    -
 */
[AddComponentMenu("UI/Scroll Rect Fixed")]
public class cScrollRectFixed : ScrollRect, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Passed to iTween as "time" in TweenTo, so this is the length in seconds of each snap or page
    /// animation, not a smoothing factor.
    /// </summary>
    [SerializeField]
    private float       m_Smooth = 0.5f;                // ページング時間.
    /// <summary>
    /// Longest time in seconds from press or drag start to drag end that still counts as a swipe
    /// and pages one item; slower drags snap to the nearest item.
    /// </summary>
    [SerializeField]
    private float       m_SwipeTime = 0.5f;             // スワイプ時間.
    /// <summary>
    /// Seconds between automatic pages; zero turns automatic paging off, while PagingForward and
    /// PagingReverse still work.
    /// </summary>
    [SerializeField]
    private float       m_AutoPagingTime;               // 自動ページング時間
    /// <summary>
    /// After every page m_PagingDirection is reset to this, so PagingForward and PagingReverse
    /// change the direction of a single page only.
    /// </summary>
    [SerializeField]
    private cnxDefine.eDirection m_AutoPagingDirection = cnxDefine.eDirection.Forward;

    private cInfiniteScroll m_InfinityScroll        = null;
    private RectTransform   m_RectTransform         = null;

    private Vector2         m_Direction             = Vector2.zero;
    /// <summary>
    /// Holds the time stamp of the press or drag start, not a duration; OnEndDrag subtracts it from
    /// the current time.
    /// </summary>
    private float           m_SwipeDuration         = 0f;
    /// <summary>
    /// Countdown to the next automatic page, refilled on Start, on each page and at every drag end.
    /// </summary>
    private float           m_PagingTime            = 0f;
    /// <summary>
    /// Set by PagingForward or PagingReverse and consumed by the next Update that runs while no
    /// drag is active.
    /// </summary>
    private bool            m_ForcePaging           = false;
    /// <summary>
    /// True from the moment Update starts a page until iTween_ValueToFinished; while it is set,
    /// paging requests are ignored and OnPointerUp snaps.
    /// </summary>
    private bool            m_PagingUpdating        = false;
    private cnxDefine.eDirection m_PagingDirection  = cnxDefine.eDirection.Forward;

    // Viewにあるindex(-10〜10)を0〜20に変換して返す.
    public int Index
    {
        get
        {
            // Wraps negative values up by whole counts: with InstantateItemCount 20, an Index of
            // -3 gives 17.
            var result = InfinityScroll.Index;

            while (result < 0) { result += InfinityScroll.InstantateItemCount; }
            while (result > InfinityScroll.InstantateItemCount) { result -= InfinityScroll.InstantateItemCount; }

            return result;
        }
    }

    // インスタンスを取得する.
    private cInfiniteScroll InfinityScroll
    {
        get
        {
            if (m_InfinityScroll == null)
            {
                m_InfinityScroll = GetComponentInChildren<cInfiniteScroll>();
            }
            return m_InfinityScroll;
        }
    }

    // ドラッグ中.
    public bool IsDrag
    {
        get;
        private set;
    }

    // スワイプ中.
    public bool IsSwipe
    {
        get;
        private set;
    }

    // スクロールRectの加速度取得.
    float Velocity
    {
        get
        {
            // The vertical sign is flipped in step with AnchoredPosition, so positive velocity
            // always points the way the position grows.
            if (InfinityScroll.Direction == global::cInfiniteScroll.eDirection.Vertical)
            {
                return -velocity.y;
            }
            else
            {
                return velocity.x;
            }
        }
    }

    // スクロールRectのアンカーポジションを制御.
    float AnchoredPosition
    {
        get
        {
            // Cached from content, or else from the first child; the setter uses this cache
            // without filling it, which works because TweenTo reads the getter before any tween
            // writes.
            if (m_RectTransform == null)
            {
                if (content)
                {
                    m_RectTransform = content;
                }
                else
                {
                    m_RectTransform = transform.GetChild(0).GetComponent<RectTransform>();
                }
            }

            if (InfinityScroll.Direction == global::cInfiniteScroll.eDirection.Vertical)
            {
                return -m_RectTransform.anchoredPosition.y;
            }
            else
            {
                return m_RectTransform.anchoredPosition.x;
            }
        }
        set
        {
            // Only the scroll axis is written; the other axis is forced to zero.
            if (InfinityScroll.Direction == global::cInfiniteScroll.eDirection.Vertical)
            {
                m_RectTransform.anchoredPosition = new Vector2(0f, -value);
            }
            else
            {
                m_RectTransform.anchoredPosition = new Vector2(value, 0f);
            }
        }
    }

    // 開始処理。
    protected override void Start()
    {
        base.Start();

        // Seeds the countdown and direction from the serialized values.
        m_PagingTime    = m_AutoPagingTime;
        m_PagingDirection = m_AutoPagingDirection;
    }

    // 毎フレーム更新処理.
    void Update()
    {
        // Nothing pages while the user drags; the countdown is also frozen then.
        if (IsDrag == false)
        {
            var delta = cRealTime.DeltaTime;

            // 自動ページング.
            if ((m_AutoPagingTime != 0 && ((m_PagingTime -= delta) < 0)) ||
                m_ForcePaging == true)
            {
                // Blocks further paging requests until the tween finishes.
                m_PagingUpdating    = true;
                m_PagingTime        = m_AutoPagingTime;
                m_ForcePaging       = false;
                // Cancels ScrollRect inertia so it cannot fight the tween.
                StopMovement();

                // C# % keeps the sign of the dividend, so off is negative for negative positions.
                var off = AnchoredPosition % InfinityScroll.ItemScale;
                var to = AnchoredPosition;

                // With ItemScale 100 at 250 (off 50): Forward gives 300, then 400 after the
                // one-item minimum below; Reverse gives 250 - 150 = 100.
                to += (m_PagingDirection == cnxDefine.eDirection.Reverse) ? -(InfinityScroll.ItemScale + off) : InfinityScroll.ItemScale - off;
                // When already aligned or close to the boundary, the computed step can be shorter
                // than one item; adding a full item makes every page at least one item long. The
                // item is added in the paging direction.
                if (Mathf.Abs(to - AnchoredPosition) < InfinityScroll.ItemScale) { to += (m_PagingDirection == cnxDefine.eDirection.Reverse) ? -InfinityScroll.ItemScale : InfinityScroll.ItemScale; }

                // Stops any running tween so that two ValueTo calls never drive the position at
                // once.
                iTween.Stop(this.gameObject);
                TweenTo(to);

                m_PagingDirection = m_AutoPagingDirection;
            }
        }
    }

    /*
	 * @brief	    前の項目にページング.
	 * @class	    PagingForward
	 * @param       -
	 * @return	    -
	*/
    public void PagingForward()
    {
        // The request is applied by the next Update, and is dropped while a page is still
        // animating.
        if (m_PagingUpdating == true) { return; }

        m_ForcePaging = true;
        m_PagingDirection = cnxDefine.eDirection.Forward;
    }

    /*
	 * @brief	    次の項目にページング.
	 * @class	    PagingReverse
	 * @param       -
	 * @return	    -
	*/
    public void PagingReverse()
    {
        if (m_PagingUpdating == true) { return; }

        m_ForcePaging = true;
        m_PagingDirection = cnxDefine.eDirection.Reverse;
    }

    // ポインタ押下時イベント.
    public void OnPointerDown(PointerEventData e)
    {
        // Halting the tween here skips its completion callback, so IsSwipe and m_PagingUpdating
        // keep their values until a later tween finishes.
        iTween.Stop(this.gameObject);
        m_SwipeDuration = cRealTime.Time;
    }

    // ポインタ解放時イベント.
    public void OnPointerUp(PointerEventData e)
    {
        // A tap without a drag that stopped a paging tween snaps to the nearest item and lets
        // that tween's completion re-enable paging requests.
        if (IsDrag == true || m_PagingUpdating == false) { return; }

        // Rounds to the nearest item: with ItemScale 100, 260 goes to 300 and -260 goes to -300,
        // while 240 goes to 200.
        var off = AnchoredPosition % InfinityScroll.ItemScale;
        var to  = AnchoredPosition - off;
        if (Mathf.Abs(off) > InfinityScroll.ItemScale / 2f) { to += InfinityScroll.ItemScale * ((off > 0f) ? 1 : -1); }

        iTween.Stop(this.gameObject);
        TweenTo(to);
    }

    // ドラッグビギン時のイベント.
    public override void OnBeginDrag(PointerEventData e)
    {
        // Setting IsDrag suspends paging in Update; the time is stamped again for the swipe check.
        base.OnBeginDrag(e);
        IsDrag = true;
        m_SwipeDuration = cRealTime.Time;
    }

    // ドラッグエンド時のイベント.
    public override void OnEndDrag(PointerEventData e)
    {
        base.OnEndDrag(e);
        IsDrag = false;
        m_PagingTime = m_AutoPagingTime;

        // Read before StopMovement, which clears the velocity.
        var dir = (Velocity > 0f) ? 1 : -1;

        StopMovement();
        // Cleared by iTween_ValueToFinished.
        IsSwipe = true;

        var to          = 0f;
        var off         = AnchoredPosition % InfinityScroll.ItemScale;

        // Quick release: move to the next item boundary in the velocity direction. With ItemScale
        // 100 at 230 (off 30): dir +1 gives 300; dir -1 gives 100, which the check below trims to
        // 200.
        if (cRealTime.Time - m_SwipeDuration <= m_SwipeTime)
        {
            var result  = InfinityScroll.ItemScale * ((dir > 0f) ? 1 : -1);
            to          = AnchoredPosition + (result - off);

            // Uses the raw content anchored position, without the vertical sign flip of
            // AnchoredPosition.
            var contentSize     = (vertical) ? content.sizeDelta.y          : content.sizeDelta.x;
            var contentPos      = (vertical) ? content.anchoredPosition.y   : content.anchoredPosition.x;
            var epsilon         = 0.01f;

            // 先端・末端時のスワイプ時のページング無効処理.
            if (movementType == ScrollRect.MovementType.Clamped)
            {
                // With clamped movement, a swipe at the start, or within one item of the end,
                // returns without a tween and leaves the content where it stopped.
                if (contentPos <= epsilon || contentPos >= contentSize - epsilon - InfinityScroll.ItemScale)
                {
                    return;
                }
            }

            if (Mathf.Abs(to - AnchoredPosition) > InfinityScroll.ItemScale)
            {
                if (to > AnchoredPosition)
                {
                    to -= InfinityScroll.ItemScale;
                }
                else
                {
                    to += InfinityScroll.ItemScale;
                }
            }
        }
        else
        {
            // Slow drag: snap to the nearest item; at 260 with ItemScale 100, off 60 exceeds 50,
            // so the target is 260 + 40 = 300.
            if (Mathf.Abs(off) > InfinityScroll.ItemScale / 2f)
            {
                var result = InfinityScroll.ItemScale * ((AnchoredPosition > 0f) ? 1 : -1);
                to = AnchoredPosition + (result - off);
            }
            else
            {
                to = AnchoredPosition - off;
            }
        }        

        TweenTo(to);
    }

    // The position eases from where it is to the given one; iTween calls back by name each frame
    // and at the end.
    void TweenTo(float to)
    {
        // The two strings must match iTween_ValueToUpdate and iTween_ValueToFinished; renaming
        // either stops the movement or leaves paging locked.
        var viTween = new System.Collections.Hashtable();
        viTween.Add("From", AnchoredPosition);
        viTween.Add("To", to);
        viTween.Add("easetype", iTween.EaseType.easeOutCirc);
        viTween.Add("time", m_Smooth);
        viTween.Add("onupdate", "iTween_ValueToUpdate");
        viTween.Add("oncomplete", "iTween_ValueToFinished");
        iTween.ValueTo(this.gameObject, viTween);
    }

    /// <summary>
    /// アニメーション処理.
    /// </summary>
    /// <param name="value">Value.</param>
    public void iTween_ValueToUpdate(float value)
    {
        AnchoredPosition = value;
    }

    /// <summary>
    /// 完了処理.
    /// </summary>
    void iTween_ValueToFinished()
    {
        // Clears both flags, which lets paging requests and OnPointerUp snapping work again.
        IsSwipe = false;
        m_PagingUpdating = false;
    }
}
