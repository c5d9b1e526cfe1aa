using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The outline effect of the game's texts (effectColor is set by the code).
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/cOutline")]
public class cOutline : Outline
{
}
