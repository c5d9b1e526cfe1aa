/*
 * Fires a callback after a pointer has been held down for a number of frames, and can repeat it at
 * that interval while the hold lasts. OnPointerDown loads the countdown with Interval. Update
 * decrements it each frame and invokes m_Event with EventParam when it reaches zero. Releasing the
 * pointer or leaving the element cancels the hold. Setting IsReset while pressed restarts the
 * countdown on the next frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

//=====================================================================
// ロングタッチ
//=====================================================================
public class cLongTouch : cMonoBehaviourEx,
    IEventSystemHandler,
    IPointerExitHandler,
    IPointerDownHandler,
    IPointerUpHandler
{
    [HeaderAttribute("設定")]
    public bool IsLoop = false;		// true:コールバックを連続で管理する
    /// <summary>
    /// Counted in Update calls, so the delay in seconds depends on the frame rate; for example, 15
    /// at 60 frames per second is a quarter second.
    /// </summary>
    public int Interval = 15;		// 連続のフレーム数
    public object EventParam = null;// イベントパラメーター

    [SerializeField]
    private EventInfo m_Event = new EventInfo();

    // 内部管理用
    protected bool IsPressed = false;		// 押されているか
    /// <summary>
    /// Set after a one-shot firing, so no further callbacks happen until the next press.
    /// </summary>
    protected bool m_bLongPress = false;	// ロングプレス状態
    protected int m_iNextTime = 0;		// ロングプレス状態に遷移するまでの時間

    public bool IsReset { get; set; }

    //---------------------------------------------------------------
    // 初期化
    //---------------------------------------------------------------
    protected override void Awake()
    {
    }

    protected override void Start()
    {
        IsPressed = false;
        m_bLongPress = false;
        m_iNextTime = 0;

        // A zero interval is replaced by the default of 15 frames, and looping and reset are
        // turned off.
        if (Interval == 0)
        {
            IsReset = false;
            IsLoop = false;
            Interval = 15;
        }
    }

    protected override void Update()
    {
        if (IsPressed)
        {
            if (IsReset)
            {
                IsReset = false;
                m_bLongPress = false;
                m_iNextTime = Interval;
            }

            // Example with Interval 15: the countdown goes 14, 13, and so on, and fires on the
            // fifteenth frame after the press; with IsLoop it reloads to 15 and fires every 15
            // frames after that.
            if (m_bLongPress == false)
            {
                // ロングプレス検知前
                if (--m_iNextTime <= 0)
                {
                    // コールバック発動
                    if (m_Event != null)
                        m_Event.Invoke(EventParam);

                    if (IsLoop)
                    {
                        m_iNextTime = Interval;
                    }
                    else
                    {
                        m_bLongPress = true;
                    }
                }
            }
        }
    }

    //---------------------------------------------------------------
    //押された
    //---------------------------------------------------------------
    public void OnPointerDown(PointerEventData eventData)
    {
        IsPressed = true;
        m_iNextTime = Interval;
        m_bLongPress = false;
    }
    //---------------------------------------------------------------
    //ボタンを離したら
    //---------------------------------------------------------------
    public void OnPointerUp(PointerEventData eventData)
    {
        IsPressed = false;
        m_iNextTime = 0;
        m_bLongPress = false;
    }
    //---------------------------------------------------------------
    //ドラッグしていたボタンの外に出たら
    //---------------------------------------------------------------
    public void OnPointerExit(PointerEventData data)
    {
        // Leaving the element cancels the hold just as releasing does, so dragging off stops any
        // pending or repeating callback.
        IsPressed = false;
        m_iNextTime = 0;
        m_bLongPress = false;
    }

    //---------------------------------------------------------------
    //コールバック設定
    //---------------------------------------------------------------
    public class EventInfo : UnityEvent<object> { }

    public void SetEvent(UnityAction<object> call)
    {
        ClearEvent();
        AddEvent(call);
    }

    public void AddEvent(UnityAction<object> call)
    {
        if (m_Event != null)
        {
            m_Event.AddListener(call);
        }
    }

    public void RemoveEvent(UnityAction<object> call)
    {
        if (m_Event != null)
        {
            m_Event.RemoveListener(call);
        }
    }

    /// <summary>
    /// GetPersistentEventCount counts only listeners set up in the inspector, not those added
    /// through AddEvent or SetEvent.
    /// </summary>
    public int GetEventCount()
    {
        return m_Event == null ? 0 : m_Event.GetPersistentEventCount();
    }

    public void ClearEvent()
    {
        if (m_Event != null)
        {
            m_Event.RemoveAllListeners();
        }
    }
}
