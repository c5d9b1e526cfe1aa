using UnityEngine;


/// <summary>
/// 変更不可オブジェクトの変更範囲の終点Attribute
/// </summary>
public class EndDisableAttribute : PropertyAttribute {
	
}
