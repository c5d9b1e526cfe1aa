/*
 * Animates a value from 0 to 1 once, starting after delay seconds and lasting time seconds with
 * easeType, by passing iTween a hashtable; each step is forwarded to onUpdate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 0から1への範囲のUpdateEventを作って利用する想定です。
/// </summary>
public class cOpener : cMonoBehaviourEx {

	[System.Serializable]
	public class UpdateEvent : UnityEvent<float> { }
	public float delay;
	public float time = 0.3f;
	public iTween.EaseType easeType = iTween.EaseType.easeOutQuad;
	[SerializeField]
	public UpdateEvent onUpdate = new UpdateEvent();


	private bool opened;


	public void Open() {
		if(!opened) {
			opened = true;
			Hashtable table = new Hashtable();
			table.Add("from", 0);
			table.Add("to", 1);
			table.Add("time", time);
			table.Add("delay", delay);
			table.Add("easetype", easeType);
			table.Add("onupdatetarget", base.gameObject);
			// iTween calls the update method by this name on the target object, so renaming
			// OpenerOnOpenUpdate means changing this string too.
			table.Add("onupdate", "OpenerOnOpenUpdate");
			iTween.ValueTo(base.gameObject, table);
		}
	}

	public void OpenerOnOpenUpdate(float p) {
		onUpdate.Invoke(p);
	}
}
