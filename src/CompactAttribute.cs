using UnityEngine;


/// <summary>
/// Inspectorに表示する変数を規制するAttribute
/// </summary>
public class CompactAttribute : PropertyAttribute {
	
}
