/*
 * A toggle driven only by pointer clicks. Each click plays the click sound, flips isOn, shows
 * onView or offView to match and raises onValueChanged with the new state. SetState sets the state
 * from code, with the event optional, and Start and OnValidate re-sync the views with the
 * serialized isOn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// ボタン型トグル UI Button を継承していないので、UI Toggleのような機能は使えません
/// PointerClickを拾っているだけです
/// 
/// カラーやリジェックター状態などに応じて、ちらつき等の対策をしたい場合は、
/// 自分でグループ化等の管理をしてください。
/// </summary>
public class cButtonToggle : cMonoBehaviourEx, IPointerClickHandler
{
    [SerializeField]
    public ValueChangedEvent onValueChanged;

    [System.Serializable]
    public class ValueChangedEvent : UnityEvent<bool>
    {
    }

    public GameObject offView;
    public GameObject onView;

    public bool isOn;

    protected override void Start()
    {
        base.Start();
        SyncState();
    }

    void OnValidate()
    {
        SyncState();
    }

    void SyncState()
    {
        offView.SafeSetActivate(!isOn);
        onView.SafeSetActivate(isOn);
    }

    #region IPointerClickHandler
    public void OnPointerClick(PointerEventData eventData)
    {
        CommonResource.PlayClick();
        isOn = !isOn;
        SyncState();

        // Listeners are called after the views already show the new state.
        onValueChanged.Invoke(isOn);
    }
    #endregion IPointerClickHandler

    /// <summary>
    /// ON/OFFを設定する
    /// </summary>
    /// <param name="s">ON/OFF</param>
    /// <param name="fireEvent">onValueChangedを発火するならtrue。しなければfalse。</param>
    public void SetState(bool s, bool fireEvent)
    {
        isOn = s;
        SyncState();

        if (fireEvent)
        {
            onValueChanged.Invoke(isOn);
        }
    }
}
