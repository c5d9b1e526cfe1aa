using UnityEngine;


/// <summary>
/// boolで有効にしている箇所を消すAttribute
/// </summary>
public class DisappearAttachedFieldAttribute : PropertyAttribute {
	
}
