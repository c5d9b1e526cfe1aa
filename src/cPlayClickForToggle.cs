/*
 * Plays the common click sound each time the required Toggle changes value, whether it turns on or
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent, RequireComponent(typeof(Toggle)), AddComponentMenu("Scripts/VIP/PlayClick/Toggle")]
public class cPlayClickForToggle : MonoBehaviour {

	void Start() {
		var comp = GetComponent<Toggle>();
		comp.onValueChanged.AddListener(s => { CommonResource.PlayClick(); });
	}
}
