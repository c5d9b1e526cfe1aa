using UnityEngine;
using Library.DesignPattern;

/// <summary>
/// タッチ管理: the touch manager attached under System (cSystem.TouchMgr).
/// </summary>
[AddComponentMenu("Scripts/Manager/TouchManager")]
public class cTouchManager : cSingleton<cTouchManager>
{
}
