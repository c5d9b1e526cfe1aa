/*
 * Acts as an event-system raycaster that reports its own GameObject as hit on every raycast,
 * wherever the pointer is, at distance 0 and with no event camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

// レイキャスト強制発射
[AddComponentMenu("Unsettings/cForceRaycaster")]
public class cForceRaycaster : BaseRaycaster
{
    public override Camera eventCamera { get { return null; } }

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        RaycastResult result = new RaycastResult();
        result.distance = 0;
        result.gameObject = this.gameObject;
        result.index = 0;
        result.module = this;
        resultAppendList.Add(result);
    }
}
