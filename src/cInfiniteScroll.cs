/*
 * Keeps a fixed pool of cloned item views and recycles them as the content scrolls, so a long list
 * needs only m_InstantateItemCount objects. OnEnable clones the base item and lays the clones out
 * one ItemScale apart. It hands each clone to every IInfiniteScrollSetup component on the same
 * object, then calls their OnPostSetupItems. Each Update compares the content offset with
 * m_DiffPreFramePosition, moves the pool item that left the view to the other end, and reports its
 * new data index through OnUpdateItem. cItemControllerLimited caps the list at m_Max entries: it
 * sizes the content, clamps the ScrollRect and hides items whose index lies outside 0 to m_Max-1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using Library.Common;

/// <summary>
/// 無限スクロールリスト.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Script/Behaviour/UserInterface/InfiniteScroll")]
public class cInfiniteScroll : UIBehaviour
{
    #region public -

    /// <summary>
    /// インスタンス生成時の数.
    /// </summary>
    [SerializeField]
    [Tooltip("初期設置アイテム数")]
    [Range(0, 999)]
    int m_InstantateItemCount = 9;

    /// <summary>
    /// インスタンス生成の元とするアイテムを設定します.
    /// </summary>
    [SerializeField]
    [Tooltip("複製元")]
    RectTransform m_ItemBase;

    /// <summary>
    /// スクロールの方向.
    /// </summary>
    [Tooltip("スクロール方向")]
    [SerializeField]
    eDirection m_Direction;

    /// <summary>
    /// アイテム同士の空白.
    /// </summary>
    [SerializeField]
    [Tooltip("空白")]
    float m_Spacing;

    /// <summary>
    /// アイテムの設置の方向を逆転させます (上方向のみ対応).
    /// </summary>
    [SerializeField]
    [Tooltip("設置方向反転")]
    bool m_ReverseInstall = false;

    /// <summary>
    /// [OnUpdateItem].
    /// </summary>
    [SerializeField]
    [Tooltip("アイテム更新時")]
    OnItemPositionChange m_OnUpdateItem = new OnItemPositionChange();

    /// <summary>
    /// Pool items in on-screen order: index 0 is the item nearest the start of the list, because
    /// Update rotates entries between the two ends as it recycles them. Update assumes the list
    /// holds exactly m_InstantateItemCount items.
    /// </summary>
    [System.NonSerialized]
    public List<RectTransform> m_ItemList = new List<RectTransform>();

    /// <summary>
    /// Cached item stride; -1 means not yet computed, see ItemScale.
    /// </summary>
    float m_ItemScale = -1.0f;
    /// <summary>
    /// Lets OnEnable build the pool only once unless IsCreateMulti is set; in that mode OnDisable
    /// sets it back to true.
    /// </summary>
    bool m_FirstEnable = true; // 最初のOnEnable()のフラグ.
    OnCenterChange m_OnCenterChangeItem = new OnCenterChange();
    /// <summary>
    /// World position of the parent captured in OnEnable, with y negated; the centre check measures
    /// each item's distance from it.
    /// </summary>
    Vector2 m_DefaultCenterPosition = Vector2.zero;

    #endregion

    #region protected -

    /// <summary>
    /// RectTransformへアクセスします.
    /// </summary>
    protected RectTransform RectTransform
    {
        get
        {
            if (m_RectTransform == null)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }

            return (m_RectTransform);
        }
    }

    /// <summary>
    /// Content offset along the scroll axis at which the pool was last in step with the data. Each
    /// forward recycle lowers it by ItemScale and each backward recycle raises it by ItemScale.
    /// </summary>
    protected float m_DiffPreFramePosition;
    /// <summary>
    /// Data index of the item at the front of the pool; it can go below zero when no
    /// cItemControllerLimited is present.
    /// </summary>
    protected int m_CurrentItemNo;

    #endregion

    #region private -

    RectTransform m_RectTransform;
    /// <summary>
    /// True when a cItemControllerLimited is on this object; Update then stops recycling backward
    /// at index 0.
    /// </summary>
    bool m_Limited = false;
    /// <summary>
    /// Item last reported as nearest the centre, so OnCenterChangeItem fires only when the nearest
    /// item changes.
    /// </summary>
    RectTransform m_CenterItem;

    /// <summary>
    /// AnchoredPositionを取得する.
    /// </summary>
    /// <value>The anchored position.</value>
    private float AnchoredPosition
    {
        get
        {
            // The sign flip makes both axes go negative as the user moves toward later items: a
            // vertical content moves up (y grows) while a horizontal one moves left (x shrinks).
            return (m_Direction == eDirection.Vertical ? -RectTransform.anchoredPosition.y : RectTransform.anchoredPosition.x);
        }
    }
    #endregion

    #region インターフェース -

    public float ItemScale
    {
        get
        {
            // Computed on first read only, as the base item's size along the scroll axis plus
            // m_Spacing; a height of 100 with spacing 10 gives 110. Later changes to Direction,
            // spacing or the base size are not picked up, and the value stays -1 while m_ItemBase
            // is null.
            if (m_ItemBase != null && m_ItemScale == -1.0f)
            {
                m_ItemScale = (m_Direction == eDirection.Vertical ? m_ItemBase.sizeDelta.y : m_ItemBase.sizeDelta.x) + m_Spacing;
            }


            return (m_ItemScale);
        }
    }

    public eDirection Direction
    {
        get { return m_Direction; }
        set { m_Direction = value; }
    }

    public OnItemPositionChange OnUpdateItem
    {
        get { return m_OnUpdateItem; }
        set { m_OnUpdateItem = value; }
    }

    public OnCenterChange OnCenterChangeItem
    {
        get { return m_OnCenterChangeItem; }
        set { m_OnCenterChangeItem = value; }
    }

    public int InstantateItemCount
    {
        get { return (m_InstantateItemCount); }
        set { m_InstantateItemCount = value; }
    }

    /// <summary>
    /// Called the create items before.
    /// </summary>
    public System.Action OnBeforeCreateItems { private get; set; }

    /// <summary>
    /// Created the items callback.
    /// </summary>
    public System.Action<RectTransform[]> OnCreatedItems { private get; set; }

    /// <summary>
    /// Gets the item base.
    /// </summary>
    /// <value>The item base.</value>
    public RectTransform ItemBase
    {
        get
        {
            return m_ItemBase;
        }
    }

    /// <summary>
    /// 選択中のアイテム番号.
    /// </summary>
    public int Index
    {
        get { return (m_CurrentItemNo); }
    }

    /// <summary>
    /// マルチで作成するか.
    /// </summary>
    public bool IsCreateMulti { private get; set; }

    /// <summary>
    /// Center表示中のオブジェクト監視.
    /// </summary>
    public bool IsCheckCenter { private get; set; }

    /// <summary>
    /// OnEnable
    /// </summary>
    protected override void OnEnable()
    {
        // IsCreateMulti系のフラグの場合は常に動作させる.
        if (!IsCreateMulti && !m_FirstEnable)
        {
            return;
        }

        // Cleared before building, so re-enabling the object without IsCreateMulti keeps the pool
        // already built instead of cloning a second set.
        m_FirstEnable = false;

        // Setup components are collected from this GameObject only; cItemControllerLimited is one
        // of them. They receive each new item before OnCreatedItems runs, and OnPostSetupItems
        // after it.
        var comps = 
        GetComponents<MonoBehaviour>()
            .Where((item) => item is IInfiniteScrollSetup)
            .Select((item) => item as IInfiniteScrollSetup)
            .ToList();


        ScrollRect scrollRect = GetComponentInParent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.horizontal = (m_Direction == eDirection.Horizontal);
            scrollRect.vertical = m_Direction == eDirection.Vertical;
            // Locks the parent ScrollRect to the configured axis and makes this RectTransform its
            // content, so the offset read in Update is this object's anchoredPosition.
            scrollRect.content = RectTransform;
        }

        if (OnBeforeCreateItems != null)
        {
            OnBeforeCreateItems();
        }

        if (m_ItemBase != null)
        {
            // The template stays in the hierarchy but hidden; only its clones are shown, and
            // OnDisable skips it when clearing children.
            m_ItemBase.gameObject.SetActive(false);

            for (int i = 0; i < m_InstantateItemCount; i++)
            {
                RectTransform item = Instantiate(m_ItemBase) as RectTransform;

                item.gameObject.AddComponent<cAutoDestroyMaterials>();
                item.SetParent(transform, false);
                // Clone i starts at data index i and sits i strides from the origin: with a stride
                // of 110, clone 3 is at y = -330 when vertical or x = 330 when horizontal.
                item.name = i.ToString();
                item.anchoredPosition = (m_Direction == eDirection.Vertical ? new Vector2(0, -ItemScale * i) : new Vector2(ItemScale * i, 0));
                m_ItemList.Add(item);

                item.gameObject.SetActive(true);

                foreach (var comp in comps)
                {
                    // Initial items go straight to the setup components, not through
                    // m_OnUpdateItem, so listeners added only to that event do not see indices 0
                    // to m_InstantateItemCount-1 here.
                    comp.OnUpdateItem(i, item.gameObject);
                }
            }

        }

        if (OnCreatedItems != null)
        {
            OnCreatedItems(m_ItemList.ToArray());
        }

        foreach (var comp in comps)
        {
            comp.OnPostSetupItems();
        }

        // Checked after OnPostSetupItems, each time OnEnable builds the pool.
        if (GetComponent<cItemControllerLimited>())
        {
            m_Limited = true;
        }
        else
        {
            m_Limited = false;
        }


        // The centre reference is the parent's world position at enable time, with y negated to match
        // the item positions compared in Update. The parent must be a RectTransform.
        m_DefaultCenterPosition = (transform.parent as RectTransform).position;
        m_DefaultCenterPosition.y = m_DefaultCenterPosition.y * -1;
    }

    /// <summary>
    /// OnDisable.
    /// </summary>
    protected void OnDisable()
    {

        // Without IsCreateMulti the pool survives disabling and is reused on the next enable.
        if (!IsCreateMulti)
        {
            return;
        }


        // Resets the scroll bookkeeping so the next OnEnable rebuilds the pool from data index 0.
        m_FirstEnable = true;
        m_CurrentItemNo = 0;
        m_DiffPreFramePosition = 0;

        //
        // item_base以外の削除.
        //
        for (int i = (transform.childCount - 1); i >= 0; i--)
        {
            // Children are visited from last to first, and every child other than the template is
            // destroyed, including any not created by this component.
            var child = transform.GetChild(i);

            if (child == m_ItemBase)
                continue;

            Destroy(child.gameObject);
        }

        // Emptied at once because Destroy takes effect later in the frame, and Update skips all
        // work while the list is empty.
        m_ItemList.Clear();

    }

    /// <summary>
    /// Update.
    /// </summary>
    void Update()
    {

        // Nothing to recycle until OnEnable has created items.
        if (m_ItemList == null ||
            m_ItemList.Count <= 0)
            return;

        // 下部 <= -----()-----> 上部

        while (AnchoredPosition - m_DiffPreFramePosition <= -ItemScale * 2.0f)
        {
            // Forward recycle, one stride per pass. Example with stride 100, 9 items, front index
            // 0 and offset 0: a vertical content at y = 200 gives AnchoredPosition -200, so the
            // front item moves to the end at 100*9 + 100*0 = 900 (y = -900) and is reported as
            // data index 9. The front index becomes 1 and the offset -100, and the loop stops
            // because -200 - (-100) = -100.
            m_DiffPreFramePosition -= ItemScale;

            var itemRectTransform_ = m_ItemList[0];
            m_ItemList.RemoveAt(0);   // 先頭のアイテム
            m_ItemList.Add(itemRectTransform_); // 末尾に追加

            float posXorY_ = ItemScale * m_InstantateItemCount + ItemScale * m_CurrentItemNo;

            UnityEngine.UI.LayoutGroup layout = GetComponent<UnityEngine.UI.LayoutGroup>();
            // A LayoutGroup on this object adds its top padding (vertical) or left padding
            // (horizontal) to a recycled item's coordinate.
            itemRectTransform_.anchoredPosition = (m_Direction == eDirection.Vertical
                ? new Vector2(itemRectTransform_.anchoredPosition.x, -posXorY_ + (!layout ? 0 : layout.padding.top))
                : new Vector2(posXorY_ + (!layout ? 0 : layout.padding.left), itemRectTransform_.anchoredPosition.y)); // LEFTは逆です

            // Listeners receive the data index the recycled item now shows, which is the front
            // index plus the pool size.
            m_OnUpdateItem.Invoke(m_CurrentItemNo + m_InstantateItemCount, itemRectTransform_.gameObject);

            m_CurrentItemNo++;
        }

        // 下部 <-----()-----> 上部 =>

        while (AnchoredPosition - m_DiffPreFramePosition > 0)
        {
            // Backward recycle runs while the content is past the last step point toward earlier
            // items. With a cItemControllerLimited present it stops at front index 0, so no
            // negative indices are produced.
            if (m_Limited && m_CurrentItemNo <= 0)
                break;

            m_DiffPreFramePosition += ItemScale;

            // The last pool item moves to the front and takes the data index one below the old
            // front. Continuing the example from offset -100 and front index 1, returning to y = 0
            // gives 0 - (-100) = 100 > 0. The offset becomes 0 and the front index 0, and the item
            // is placed at 0 and reported as index 0.
            int lastIndex_ = m_InstantateItemCount - 1;
            RectTransform itemRectTransform_ = m_ItemList[lastIndex_];
            m_ItemList.RemoveAt(lastIndex_);
            m_ItemList.Insert(0, itemRectTransform_);

            m_CurrentItemNo--;

            float posXorY_ = ItemScale * m_CurrentItemNo;

            UnityEngine.UI.LayoutGroup layout = GetComponent<UnityEngine.UI.LayoutGroup>();
            itemRectTransform_.anchoredPosition = (m_Direction == eDirection.Vertical
                ? new Vector2(itemRectTransform_.anchoredPosition.x, -posXorY_ + (!layout ? 0 : layout.padding.top))
                : new Vector2(posXorY_ + (!layout ? 0 : layout.padding.left), itemRectTransform_.anchoredPosition.y)); // LEFTは逆です

            m_OnUpdateItem.Invoke(m_CurrentItemNo, itemRectTransform_.gameObject);
        }

        // When IsCheckCenter is set, the whole pool is scanned each frame, comparing world
        // positions (y negated like m_DefaultCenterPosition) with the centre captured at enable
        // time. On equal distance the later item in the pool wins.
        if (IsCheckCenter)
        {
            var isNotify = false;
            float diff = -1;
            RectTransform nearItem = null;
            foreach (var item in m_ItemList)
            {
                Vector2 pos = Vector2.zero;
                pos = item.position;
                pos.y = pos.y * -1;

                if (nearItem == null)
                {
                    nearItem = item;
                    diff = Vector2.Distance(pos, m_DefaultCenterPosition);
                }
                else
                {
                    var current = Vector2.Distance(pos, m_DefaultCenterPosition);

                    if (diff != -1 && current > diff)
                    {
                        continue;
                    }

                    diff = current;
                    nearItem = item;
                }
            }

            // OnCenterChangeItem fires only when the nearest item differs from the one last
            // reported.
            if (nearItem != m_CenterItem && nearItem != null)
            {
                m_CenterItem = nearItem;
                isNotify = true;
            }

            if (isNotify)
            {
                m_OnCenterChangeItem.Invoke(m_CenterItem.gameObject);
            }
        }
    }

    public RectTransform GetItem(int idx)
    {
        // idx is a position in the pool's current order, not a data index; out-of-range values
        // return null.
        if (idx < 0 || idx >= m_ItemList.Count)
        {
            return null;
        }

        return m_ItemList[idx];
    }

    public enum eDirection
    {
        Vertical, // 縦方向スクロール.
        Horizontal, // 横方向スクロール.
    };

    /// <summary>
    /// アイテム位置が変更になった時のイベント.
    /// </summary>
    [System.SerializableAttribute]
    public class OnItemPositionChange : UnityEvent<int, GameObject>
    {
    }

    /// <summary>
    /// 中央に来たObjのイベント.
    /// </summary>
    [System.SerializableAttribute]
    public class OnCenterChange : UnityEvent<GameObject>
    {
    }
    #endregion
}

/// <summary>
/// 制限されたItemController.
/// </summary>
[AddComponentMenu("Script/Behaviour/UserInterface/ItemControllerLimited")]
[RequireComponent(typeof(cInfiniteScroll))]
public class cItemControllerLimited : UIBehaviour, IInfiniteScrollSetup
{
    protected cInfiniteScroll m_InfiniteScroll;
    ScrollRect m_ScrollRect;

    /// <summary>
    /// OnUpdateItem reads LimitCount live, but the content size only follows it on the next
    /// OnPostSetupItems call.
    /// </summary>
    public int LimitCount { get { return m_Max; } set { m_Max = value; } }

    /// <summary>
    /// Becomes true after the first OnPostSetupItems and keeps the OnUpdateItem listener from being
    /// added twice when the pool is rebuilt.
    /// </summary>
    public bool IsSetup { get; private set; }

    [SerializeField]
    [Range(1, 999)]
    protected int m_Max = 30;

    protected cInfiniteScroll InfiniteScroll
    {
        get
        {
            if (m_InfiniteScroll)
                return m_InfiniteScroll;

            m_InfiniteScroll = GetComponent<cInfiniteScroll>();
            return m_InfiniteScroll;
        }
    }

    [Range(0, 10)]
    [SerializeField]
    int m_OverflowCount = 2;

    float m_ScaleValue = 1f;
    /// <summary>
    /// Called by cInfiniteScroll after each pool build. The first call hooks OnUpdateItem into the
    /// scroll's event so recycled items are filtered too. It also switches the ScrollRect to
    /// clamped movement so the content cannot be dragged past its ends.
    /// </summary>
    public virtual void OnPostSetupItems()
    {
        if (!m_ScrollRect) { m_ScrollRect = GetComponentInParent<ScrollRect>(); }

        //
        // これが最初の呼び出しであれば.
        //
        if (!IsSetup)
        {
            // 更新時のアクション登録.
            InfiniteScroll.OnUpdateItem.AddListener(OnUpdateItem);

            // ScrollRectのMovementTypeをClampedにする.
            if (m_ScrollRect)
            {
                m_ScrollRect.movementType = ScrollRect.MovementType.Clamped;
            }
        }

        //
        // スケーラ取得.
        //
        var scaler = GetComponentInParent<CanvasScaler>();

        //
        // ScrollRectのエリア取得.
        //
        var isHorizontal = (InfiniteScroll.Direction == cInfiniteScroll.eDirection.Horizontal);
        // The visible length is the parent's size along the scroll axis; the parent must be a
        // RectTransform.
        var area = Mathf.Abs(isHorizontal ? (transform.parent as RectTransform).sizeDelta.x : (transform.parent as RectTransform).sizeDelta.y);

        // 自動リサイズを切る.
        var sizeFitter = GetComponent<ContentSizeFitter>();
        // The fitter is made unconstrained on the scroll axis so it does not override the size set
        // below.
        if (sizeFitter)
        {
            if (InfiniteScroll.Direction == cInfiniteScroll.eDirection.Horizontal)
            {
                sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
            else
            {
                sizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
        }

        // 最終的なScrollRectのサイズを確定.
        var rt = GetComponent<RectTransform>();
        var sd = rt.sizeDelta;
        // Content length covers exactly m_Max items: stride 100 and m_Max 30 give 3000. With m_Max
        // 5, the 500 falls below an 800 area and becomes 0.
        var length = (InfiniteScroll.ItemScale * (float)m_Max);

        // rtの値が移動域以下ならサイズの指定を無効にする.
        if (length < area)
        {
            // Content shorter than the parent area gets size 0 along the scroll axis.
            length = 0;
        }

        if (isHorizontal)
        {
            sd.x = length;
        }
        else
        {
            sd.y = length;
        }

        // 更新をかける.
        rt.sizeDelta = sd;

        IsSetup = true;
    }

    /// <summary>
    /// [virtual] [public] アイテム更新時.
    /// </summary>
    public virtual void OnUpdateItem(int itemCount, GameObject obj)
    {
        //
        // 範囲内ならアクティブ化、そうでなければ非アクティブ化する.
        //
        if (itemCount >= 0 && itemCount < m_Max)
        {
            // Only indices 0 to m_Max-1 are shown. With m_Max 30, a recycled item reported as
            // index 30 or -1 is hidden, so pool items beyond the list's ends stay invisible.
            obj.SafeSetActivate(true);
        }
        else
        {
            obj.SafeSetActivate(false);
        }
    }

    public virtual void OnCenterChanged(GameObject go)
    {
    }
}
