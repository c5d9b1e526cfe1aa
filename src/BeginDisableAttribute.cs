using UnityEngine;


/// <summary>
/// 変更不可オブジェクトの変更範囲の始点Attribute
/// </summary>
public class BeginDisableAttribute : PropertyAttribute {
	
}
