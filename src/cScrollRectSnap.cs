/* 
 * @file     scrollRectSnap.cs
 * @brief    scrollView改修クラス
 */

using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using Library.Common;

/*
 * @brief	    ScrollRect Snap
 * @class	    cScrollRectSnap
 * @params      -
 * @return	    -
 */
[AddComponentMenu("UI/Scroll Rect Snap")]
public class cScrollRectSnap : ScrollRect
{
    /// <summary>
    /// Serializable so that listeners taking the new index can be set in the Inspector.
    /// </summary>
    [Serializable]
    public class OnIndexChanged : UnityEvent<Point>
    { }

    /// <summary>
    /// The current page on each axis; it drives SnapPosition.
    /// </summary>
    [SerializeField, Compact]
    private Point       m_Index     = new Point();
    /// <summary>
    /// Number of pages per axis; each axis needs at least two pages for the spacing in Awake to be
    /// finite.
    /// </summary>
    [SerializeField, Compact]
    private Point       m_Pages     = new Point(3, 3);

    /// <summary>
    /// Lerp rate: each frame covers m_Smooth * deltaTime of the remaining distance; at 10 and 0.016
    /// s that is 16%.
    /// </summary>
    [SerializeField]
    private float       m_Smooth    = 10f;
    /// <summary>
    /// Per-axis interval between automatic pages in seconds; zero turns that axis off.
    /// </summary>
    [SerializeField]
    private Vector2     m_AutoPagingTime = Vector2.zero;

    [SerializeField, Space(10f)]
    private float       m_SwipeTime = 0.5f;
    /// <summary>
    /// Minimum pointer travel, in screen pixels, for a quick release to count as a swipe.
    /// </summary>
    [SerializeField]
    private float       m_SwipeRadius = 50f;

    /// <summary>
    /// One-shot request: the next Update retargets to SnapPosition and clears it.
    /// </summary>
    [SerializeField]
    private bool        m_ForcePositionUpdate = false;

    [SerializeField]
    private OnIndexChanged   m_OnIndexChanged;

    /// <summary>
    /// True between drag begin and end; it suspends automatic paging and interpolation.
    /// </summary>
    private bool        m_DraggingSnap;
    private Vector2     m_TargetPosition    = Vector2.zero;
    /// <summary>
    /// Normalized distance between pages: 3 pages give 0.5, placing the pages at 0, 0.5 and 1.
    /// </summary>
    private PointF      m_PageValue         = new PointF(0f, 0f);
    private Vector2     m_PagingTime        = Vector2.zero;
    private float       m_SwipeStartTime    = 0f;
    private Vector2     m_SwipeStartPosition = Vector2.zero;

    public Point Index { get { return m_Index; } }

    private Vector2 SnapPosition
    {
        get
        {
            // Per axis, the normalized position of m_Index; a disabled axis keeps its current
            // position. Index 2 of 3 pages gives 1.0.
            return new Vector2((horizontal && m_Pages.x > 0) ? m_Index.x * m_PageValue.x : normalizedPosition.x, (vertical && m_Pages.y > 0) ? m_Index.y * m_PageValue.y : normalizedPosition.y);
        }
    }

    // 生成処理.
    protected override void Awake()
    {
        base.Awake();
        m_PageValue.x = 1f / (m_Pages.x - 1);
        m_PageValue.y = 1f / (m_Pages.y - 1);
    }

    // 開始処理.
    protected override void Start()
    {
        base.Start();
        // Aligns the target with the starting index.
        m_TargetPosition = SnapPosition;
    }

    // 毎フレーム更新処理.
    void Update()
    {
        if (m_DraggingSnap == false)
        {
            var isChangeIndex = false;
            var delta = cRealTime.DeltaTime;

            // 自動ページング.
            if (m_AutoPagingTime.x != 0 && ((m_PagingTime.x -= delta) < 0))
            {
                m_PagingTime.x = m_AutoPagingTime.x;
                // Wraps after the last page: with 3 pages the order is 0, 1, 2, 0.
                if ((++m_Index.x) >= m_Pages.x)
                {
                    m_Index.x = 0;
                }
                m_TargetPosition = SnapPosition;
                isChangeIndex = true;
            }
            if (m_AutoPagingTime.y != 0 && ((m_PagingTime.y -= delta) < 0))
            {
                m_PagingTime.y = m_AutoPagingTime.y;
                if ((++m_Index.y) >= m_Pages.y)
                {
                    m_Index.y = 0;
                }
                m_TargetPosition = SnapPosition;
                isChangeIndex = true;
            }

            // コールバック.
            if (m_OnIndexChanged != null)
            {
                // Fires once even when both axes changed in this frame.
                if (isChangeIndex == true)
                {
                    m_OnIndexChanged.Invoke(m_Index);
                }
            }
        }

        // 目標位置へ補間.
        if ((m_DraggingSnap == false) &&
            (normalizedPosition != m_TargetPosition))
        {
            normalizedPosition = Vector2.Lerp(normalizedPosition, m_TargetPosition, m_Smooth * Time.deltaTime);
            // Jumps to the target once it is within 0.009, since the lerp alone only approaches
            // it.
            if (Vector2.Distance(normalizedPosition, m_TargetPosition) < 0.009f)
            {
                normalizedPosition = m_TargetPosition;
            }
        }

        if (m_ForcePositionUpdate == true)
        {
            m_ForcePositionUpdate = false;
            // Applied after interpolation, so it first takes effect on the next frame.
            m_TargetPosition = SnapPosition;
        }
    }

    // インデックス更新.
    void UpdateIndex()
    {
        bool change = false;

        // Starts at (-1, -1); only enabled axes with pages are written.
        var idx = Point.One * -1;
        if (horizontal && m_Pages.x > 0)
        {
            // Nearest page: with 3 pages, 0.7 / 0.5 = 1.4 rounds to 1.
            idx.x = Mathf.RoundToInt(normalizedPosition.x / m_PageValue.x);
            // A drag past either end (elastic) still lands on the first or last page.
            idx.x = Mathf.Clamp(idx.x, 0, m_Pages.x - 1);
            if (idx.x != m_Index.x)
            {
                change = true;
            }
            m_Index.x = idx.x;
        }
        if (vertical && m_Pages.y > 0)
        {
            idx.y = Mathf.RoundToInt(normalizedPosition.y / m_PageValue.y);
            idx.y = Mathf.Clamp(idx.y, 0, m_Pages.y - 1);
            if (idx.y != m_Index.y)
            {
                change = true;
            }
            m_Index.y = idx.y;
        }

        if (m_OnIndexChanged != null)
        {
            if (change == true)
            {
                m_OnIndexChanged.Invoke(m_Index);
            }
        }
    }

    /*
	 * @brief	    インデックス変更時のイベントを破棄する.
	 * @class	    ClearIndexChangedCallBack
	 * @param       -
	 * @return	    -
	*/
    public void ClearIndexChangedCallBack()
    {
        if (m_OnIndexChanged != null)
        {
            // UnityEvent.RemoveAllListeners removes only listeners added at runtime, not those set
            // in the Inspector.
            m_OnIndexChanged.RemoveAllListeners();
        }
    }

    /*
	 * @brief	    インデックス変更時のイベントを削除する.
	 * @class	    RemoveIndexChangedCallBack
	 * @param       -
	 * @return	    -
	*/
    public void RemoveIndexChangedCallBack(params UnityAction<Point>[] calls)
    {
        if (m_OnIndexChanged == null) { return; }

        foreach (var call in calls)
        {
            m_OnIndexChanged.RemoveListener(call);
        }
    }

    /*
	 * @brief	    インデックス変更時のイベントを追加する.
	 * @class	    AddIndexChangedCallBack
	 * @param       -
	 * @return	    -
	*/
    public void AddIndexChangedCallBack(params UnityAction<Point>[] calls)
    {
        if (m_OnIndexChanged == null) { return; }

        foreach (var call in calls)
        {
            m_OnIndexChanged.AddListener(call);
        }
    }

    /*
	 * @brief	    インデックス変更時のイベントを設定する.
	 * @class	    SetIndexChangedCallBack
	 * @param       -
	 * @return	    -
	*/
    public void SetIndexChangedCallBack(params UnityAction<Point>[] calls)
    {
        if (m_OnIndexChanged == null) { return; }

        // Replaces every runtime listener with the given ones.
        ClearIndexChangedCallBack();
        foreach (var call in calls)
        {
            AddIndexChangedCallBack(call);
        }
    }

    // ドラッグビギン時のイベント.
    public override void OnBeginDrag(PointerEventData e)
    {
        base.OnBeginDrag(e);
        m_DraggingSnap  = true;
        m_SwipeStartTime = cRealTime.Time;
        m_SwipeStartPosition = e.position;
    }

    // ドラッグエンド時のイベント.
    public override void OnEndDrag(PointerEventData e)
    {
        base.OnEndDrag(e);

        // Quick swipe: v is start minus end, so moving the pointer left gives a positive v.x and
        // the next page. Both axes step, clamped without wrapping.
        if (cRealTime.Time - m_SwipeStartTime <= m_SwipeTime)
        {
            var v = m_SwipeStartPosition - e.position;
            if (v.magnitude >= m_SwipeRadius)
            {
                if (v.x > 0f)
                {
                    if (++m_Index.x >= m_Pages.x)
                    {
                        m_Index.x = m_Pages.x - 1;
                    }
                }
                else if (v.x < 0f)
                {
                    if (--m_Index.x < 0)
                    {
                        m_Index.x = 0;
                    }
                }
                if (v.y > 0f)
                {
                    if (++m_Index.y >= m_Pages.y)
                    {
                        m_Index.y = m_Pages.y - 1;
                    }
                }
                else if (v.y < 0f)
                {
                    if (--m_Index.y < 0)
                    {
                        m_Index.y = 0;
                    }
                }
            }
            if (m_OnIndexChanged != null)
            {
                // Fires on every quick release, even when the index did not move.
                m_OnIndexChanged.Invoke(m_Index);
            }
        }
        else
        {
            // Slower drags take the page nearest to where the content rests.
            UpdateIndex();
        }
        // Retargets, restarts the automatic countdown and resumes interpolation.
        m_TargetPosition    = SnapPosition;
        m_PagingTime        = m_AutoPagingTime;
        m_DraggingSnap      = false;
    }
}
