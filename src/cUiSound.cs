/*
 * Base for a UI component that plays a sound in response to pointer, selection and navigation
 * events. Every event handler funnels into PlayWithCheck, which calls the subclass's Play only
 * when the event's trigger equals m_Trigger and both this component and any Button on the same
 * object are enabled. m_SoundId, starting at -1, is the id that Stop, Pause, Resume and the Volume
 * and Pitch setters pass to the audio manager. CallPlayEvent, callable from subclasses, hands that
 * id to the listeners registered through the play-event methods.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Library.Common;

[AddComponentMenu("Scripts/Behaviour/Base/UISound")]
[DisallowMultipleComponent]
public abstract class cUiSound : cMonoBehaviourEx, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IMoveHandler, ISelectHandler, IDeselectHandler, IUpdateSelectedHandler, ISubmitHandler, ICancelHandler
{
    [SerializeField]
    protected bool m_UseData = false;
    [SerializeField]
    protected AudioSource m_SoundData = null;
    [SerializeField]
    protected string m_AssetBundleName;
    [SerializeField]
    protected string m_SoundName;
    /// <summary>
    /// The inspector limits this to 0..100, while the Delay setter only keeps it at or above zero.
    /// </summary>
    [SerializeField]
    [Range(0, 100.0f)]
    protected float m_Delay = 0.0f;
    /// <summary>
    /// Only events mapped to this trigger play the sound; e.g. with Click, a pointer down or a
    /// hover does nothing.
    /// </summary>
    [SerializeField]
    protected cnxDefine.eTrigger m_Trigger = cnxDefine.eTrigger.Click;
    [Range(0, 1)]
    [SerializeField]
    protected float m_Volume = 1.0f;
    [Range(-3.0f, 3.0f)]
    [SerializeField]
    protected float m_Pitch = 1.0f;

    /// <summary>
    /// -1 until a subclass stores an id; every audio manager call here passes the current value as
    /// it is.
    /// </summary>
    protected int m_SoundId = -1;

    private cPlayCallBack m_OnPlayEvent = new cPlayCallBack();

    /// <summary>
    /// Closed UnityEvent type for listeners that receive the sound id.
    /// </summary>
    private sealed class cPlayCallBack : UnityEvent<int> { }

    public string AssetBundleName { set { m_AssetBundleName = value; } }

    public string SoundName { set { m_SoundName = value; } }

    public cnxDefine.eTrigger Trigger { get { return m_Trigger; } set { m_Trigger = value; } }

    /// <summary>
    /// The setter clamps to 0..1 and also sends the value to the audio manager for m_SoundId; e.g.
    /// 1.5 is stored and sent as 1.
    /// </summary>
    public float Volume
    {
        get { return m_Volume; }
        set
        {
            m_Volume = Mathf.Clamp01(value);
            cSystem.AudioMgr.SetVolume(m_SoundId, m_Volume);
        }
    }

    /// <summary>
    /// Clamps and stores like Volume but sends nothing to the audio manager, so the sound under
    /// m_SoundId is left unchanged.
    /// </summary>
    public float RegisterVolume { set { m_Volume = Mathf.Clamp01(value); } }

    /// <summary>
    /// Kept within -3..3 to match the inspector range; e.g. 4.2 becomes 3 and -5 becomes -3.
    /// RegisterPitch clamps the same way without telling the audio manager.
    /// </summary>
    public float Pitch
    {
        get { return m_Pitch; }
        set
        {
            m_Pitch = Mathf.Max(-3.0f, Mathf.Min(3.0f, value));
            cSystem.AudioMgr.SetPitch(m_SoundId, m_Pitch);
        }
    }

    public float RegisterPitch { set { m_Pitch = Mathf.Max(-3.0f, Mathf.Min(3.0f, value)); } }

    /// <summary>
    /// Negative values become 0; no upper limit is applied here.
    /// </summary>
    public float Delay { get { return m_Delay; } set { m_Delay = Mathf.Max(0.0f, value); } }

    /// <summary>
    /// Looks up the Button on every call. An object without a Button plays whenever this component
    /// is enabled, and one with a disabled Button never plays.
    /// </summary>
    private bool CanPlay
    {
        get
        {
            if (!enabled)
                return false;

            var button = GetComponent<Button>();
            return button == null || button.enabled == true;
        }
    }

    /// <summary>
    /// Shared gate for every event handler below, so adding a handler only needs a new trigger
    /// value.
    /// </summary>
    private void PlayWithCheck(cnxDefine.eTrigger trigger)
    {
        if (CanPlay == true && trigger == m_Trigger)
            Play();
    }

    public abstract void Play();

    /// <summary>
    /// Stop, Pause and Resume act on whatever m_SoundId holds, including -1 before any id is
    /// stored.
    /// </summary>
    public void Stop()
    {
        cSystem.AudioMgr.Stop(m_SoundId);
    }

    public void Pause()
    {
        cSystem.AudioMgr.Pause(m_SoundId);
    }

    public void Resume()
    {
        cSystem.AudioMgr.Resume(m_SoundId);
    }

    // ----------------------------------------------------
    // Function : OnPointerEnter
    // Description : Handles the pointer enter event.
    // ----------------------------------------------------
    public void OnPointerEnter(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.HoverEnter);
    }

    // ----------------------------------------------------
    // Function : OnPointerExit
    // Description : Handles the pointer exit event.
    // ----------------------------------------------------
    public void OnPointerExit(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.HoverLeave);
    }

    // ----------------------------------------------------
    // Function : OnPointerDown
    // Description : Handles the pointer down event.
    // ----------------------------------------------------
    public void OnPointerDown(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.PressDown);
    }

    // ----------------------------------------------------
    // Function : OnPointerUp
    // Description : Handles the pointer up event.
    // ----------------------------------------------------
    public void OnPointerUp(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.PressUp);
    }

    // ----------------------------------------------------
    // Function : OnPointerClick
    // Description : Handles the pointer click event.
    // ----------------------------------------------------
    public void OnPointerClick(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.Click);
    }

    // ----------------------------------------------------
    // Function : OnBeginDrag
    // Description : Handles the drag enter event.
    // ----------------------------------------------------
    public void OnBeginDrag(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.DragEnter);
    }

    // ----------------------------------------------------
    // Function : OnEndDrag
    // Description : Handles the drag leave event.
    // ----------------------------------------------------
    public void OnEndDrag(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.DragLeave);
    }

    // ----------------------------------------------------
    // Function : OnDrag
    // Description : Handles the drag over event.
    // ----------------------------------------------------
    public void OnDrag(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.DragOver);
    }

    // ----------------------------------------------------
    // Function : OnDrop
    // Description : Handles the drag drop event.
    // ----------------------------------------------------
    public void OnDrop(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.DragDrop);
    }

    // ----------------------------------------------------
    // Function : OnScroll
    // Description : Handles the scroll event.
    // ----------------------------------------------------
    public void OnScroll(PointerEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.Scroll);
    }

    // ----------------------------------------------------
    // Function : OnMove
    // Description : Handles the move event (for keyboard)
    // ----------------------------------------------------
    public void OnMove(AxisEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.Move);
    }

    // ----------------------------------------------------
    // Function : OnSelect
    // Description : Handles the select event (keyboard)
    // ----------------------------------------------------
    public void OnSelect(BaseEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.SelectEnter);
    }

    // ----------------------------------------------------
    // Function : OnDeselect
    // Description : Handles the deselect event (keyboard)
    // ----------------------------------------------------
    public void OnDeselect(BaseEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.SelectLeave);
    }

    // ----------------------------------------------------
    // Function : OnUpdateSelected
    // Description : Handles the update select event (keyboard)
    // ----------------------------------------------------
    public void OnUpdateSelected(BaseEventData e)
    {
        // The event system calls this on the selected object every update, so with the Select
        // trigger, Play runs every frame while the object stays selected.
        PlayWithCheck(cnxDefine.eTrigger.Select);
    }

    // ----------------------------------------------------
    // Function : OnSubmit
    // Description : Handles the submit event (keyboard)
    // ----------------------------------------------------
    public void OnSubmit(BaseEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.Submit);
    }

    // ----------------------------------------------------
    // Function : OnCancel
    // Description : Handles the cancel event (keyboard)
    // ----------------------------------------------------
    public void OnCancel(BaseEventData e)
    {
        PlayWithCheck(cnxDefine.eTrigger.Cancel);
    }

    /// <summary>
    /// Passes the current m_SoundId to the listeners, so they get the new id only when this is
    /// called after a subclass has stored it.
    /// </summary>
    protected void CallPlayEvent()
    {
        m_OnPlayEvent.Invoke(m_SoundId);
    }

    public void ClearPlayEvent()
    {
        m_OnPlayEvent.RemoveAllListeners();
    }

    /// <summary>
    /// Replaces all listeners, including ones added earlier through AddPlayEvent, with the given
    /// ones.
    /// </summary>
    public void SetPlayEvent(params UnityAction<int>[] calls)
    {
        ClearPlayEvent();
        AddPlayEvent(calls);
    }

    /// <summary>
    /// A null array or null entries are skipped rather than rejected.
    /// </summary>
    public void AddPlayEvent(params UnityAction<int>[] calls)
    {
        if (calls != null)
        {
            foreach (var call in calls)
            {
                if (call != null)
                    m_OnPlayEvent.AddListener(call);
            }
        }
    }

    /// <summary>
    /// Null entries are ignored; a listener that was never added leaves the event unchanged.
    /// </summary>
    public void RemovePlayEvent(params UnityAction<int>[] calls)
    {
        if (calls != null)
        {
            foreach (var call in calls)
            {
                if (call != null)
                    m_OnPlayEvent.RemoveListener(call);
            }
        }
    }
}
