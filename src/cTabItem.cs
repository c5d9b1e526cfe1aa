/*
 * A tab button that, on top of the base behaviour of disabling its Button while selected, switches
 * between child objects named Active and Inactive to show its state.
 */
using UnityEngine;
using UnityEngine.UI;
using Library.Common;

/// <summary>
/// タブ：汎用的に使用するアイコン
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/TabItem")]
[RequireComponent(typeof(Button))]
public class cTabItem : cTabBar.TabItemBase
{
	GameObject _activeObject;
	GameObject _inactiveObject;

	GameObject activeObject
	{
		get
		{
			// The child is looked up on first use. If no child has this name, the gameObject
			// access throws.
			if (_activeObject == null) {
				_activeObject = this.transform.FindChild ("Active").gameObject;
			}
			return _activeObject;
		}
	}

	GameObject inactiveObject
	{
		get
		{
			if (_inactiveObject == null) {
				_inactiveObject = this.transform.FindChild ("Inactive").gameObject;
			}
			return _inactiveObject;
		}
	}

	public override void SetSelected (bool s)
	{
		base.SetSelected (s);
		this.activeObject.SafeSetActivate (s);
		this.inactiveObject.SafeSetActivate (!s);
	}
}
