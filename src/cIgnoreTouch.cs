/*
 * Lets pointer input pass through a UI element: as a canvas raycast filter it rejects every hit,
 * so raycasts ignore it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Behaviour/Common/cIgnoreTouch")]

//=====================================================================
// 処理を透過させる
//=====================================================================
public class cIgnoreTouch : cMonoBehaviourEx, ICanvasRaycastFilter
{
    // 処理を通さない
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }
}
