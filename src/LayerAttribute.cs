/*
 * Marker attribute with no members, derived from Unity's PropertyAttribute.
 */
using UnityEngine;


public class LayerAttribute : PropertyAttribute {
	
}
