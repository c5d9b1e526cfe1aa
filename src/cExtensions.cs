/*
 * Gives GameObject, Component and cObjectInfo one-call helpers. The Safe* methods first test the
 * object and do nothing when it is null or destroyed. The Component and cObjectInfo overloads pass
 * their GameObject to the GameObject versions. The single-axis transform setters read the current
 * vector and replace only one component. The RectTransform setters need the object to carry a
 * RectTransform, and the collection helpers pass each item its index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension helpers of the game's objects: null-safe activation and parenting, and setters of
/// single transform values.
/// </summary>
public static class cExtensions
{
	#region Activation and parenting
	/// <summary>
	/// Sets the object active or inactive (its children too when recursive); a null object is
	/// ignored.
	/// </summary>
	public static void SafeSetActivate(this GameObject go, bool active = true, bool recursive = false)
	{
		// Unity's bool test is false for a destroyed object as well as for null, so both cases end
		// here.
		if (!go) return;
		go.SetActive(active);
		if (!recursive) return;
		// Recursion sets every descendant's own active flag as well, so a child that was switched
		// off separately follows the parent. Without recursive, the children keep their own flags.
		foreach (Transform child in go.transform) child.gameObject.SafeSetActivate(active, true);
	}

	public static void SafeSetActivate(this Component component, bool active = true, bool recursive = false)
	{
		if (!component) return;
		component.gameObject.SafeSetActivate(active, recursive);
	}

	/// <summary>
	/// Puts the object under the parent (the root for null), keeping its local values.
	/// </summary>
	public static void SafeSetParent(this GameObject go, Component parent)
	{
		if (!go) return;
		// Passing false for worldPositionStays keeps the local values, so the world position,
		// rotation and scale follow the new parent; a null parent moves the object to the scene
		// root.
		go.transform.SetParent(parent ? parent.transform : null, false);
	}

	public static void SafeSetParent(this GameObject go, GameObject parent)
	{
		if (!go) return;
		go.transform.SetParent(parent ? parent.transform : null, false);
	}

	public static void SafeSetParent(this Component component, Component parent)
	{
		if (component) component.gameObject.SafeSetParent(parent);
	}

	public static void SafeSetParent(this Component component, GameObject parent)
	{
		if (component) component.gameObject.SafeSetParent(parent);
	}

	public static void SafeSetParent(this cObjectInfo info, GameObject parent)
	{
		// A null info is skipped here, and a null GameObject inside it is skipped by the
		// GameObject overload.
		if (info != null) info.GameObject.SafeSetParent(parent);
	}
	#endregion

	#region Transform values
	public static void SetPosition(this Component component, Vector3 position)
	{
		component.transform.position = position;
	}

	public static void SetPosition(this Component component, float x, float y, float z)
	{
		component.transform.position = new Vector3(x, y, z);
	}

	public static void SetLocalPosition(this Component component, Vector3 position)
	{
		component.transform.localPosition = position;
	}

	public static void SetLocalPosition(this GameObject go, Vector3 position)
	{
		go.transform.localPosition = position;
	}

	public static void SetLocalAngle(this GameObject go, Vector3 angle)
	{
		go.transform.localEulerAngles = angle;
	}

	public static void SetLocalAngleZ(this Component component, float z)
	{
		// Unity returns normalised Euler angles, so x and y can read back differently from how
		// they were set (for example, -90 comes back as 270), though they describe the same
		// rotation.
		Vector3 angle = component.transform.localEulerAngles;
		component.transform.localEulerAngles = new Vector3(angle.x, angle.y, z);
	}

	public static void SetAngleZ(this Component component, float z)
	{
		Vector3 angle = component.transform.eulerAngles;
		component.transform.eulerAngles = new Vector3(angle.x, angle.y, z);
	}

	public static void SetLocalScale(this Component component, float scale)
	{
		// The same value goes on all three axes, so 2 gives (2, 2, 2).
		component.transform.localScale = new Vector3(scale, scale, scale);
	}

	public static void SetLocalScale(this GameObject go, Vector3 scale)
	{
		go.transform.localScale = scale;
	}

	public static void SetLocalScaleX(this Component component, float x)
	{
		Vector3 scale = component.transform.localScale;
		component.transform.localScale = new Vector3(x, scale.y, scale.z);
	}

	public static void SetLocalScaleY(this Component component, float y)
	{
		Vector3 scale = component.transform.localScale;
		component.transform.localScale = new Vector3(scale.x, y, scale.z);
	}
	#endregion

	#region RectTransform values
	/// <summary>
	/// The cast throws InvalidCastException when the object has a plain Transform, so these setters
	/// only work on UI objects.
	/// </summary>
	public static void SetAnchoredPosition(this Component component, Vector2 position)
	{
		((RectTransform)component.transform).anchoredPosition = position;
	}

	public static void SetAnchoredPositionX(this Component component, float x)
	{
		var rect = (RectTransform)component.transform;
		rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
	}

	public static void SetAnchoredPositionY(this Component component, float y)
	{
		var rect = (RectTransform)component.transform;
		rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, y);
	}

	public static void SetAnchoredPositionY(this GameObject go, float y)
	{
		// A Transform is itself a Component, so this call goes to the Component overload and has
		// the same RectTransform requirement.
		go.transform.SetAnchoredPositionY(y);
	}

	public static void SetSizeDelta(this Component component, Vector2 size)
	{
		((RectTransform)component.transform).sizeDelta = size;
	}

	public static void SetSizeDeltaX(this Component component, float x)
	{
		var rect = (RectTransform)component.transform;
		rect.sizeDelta = new Vector2(x, rect.sizeDelta.y);
	}

	public static void SetSizeDeltaY(this Component component, float y)
	{
		var rect = (RectTransform)component.transform;
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, y);
	}
	#endregion

	#region Collections
	public static void ForEachWithIndex<T>(this IEnumerable<T> items, Action<T, int> action)
	{
		int index = 0;
		// The index starts at 0 and follows the enumeration order.
		foreach (T item in items) action(item, index++);
	}

	/// <summary>
	/// Visits the list from its end, so the action may remove the entry it is given.
	/// </summary>
	public static void ForReverseEachWithIndex<T>(this IList<T> items, Action<T, int> action)
	{
		// For three items the action gets indices 2, 1 and 0. Removing entry i only shifts entries
		// that were already visited.
		for (int i = items.Count - 1; 0 <= i; i--) action(items[i], i);
	}
	#endregion
}
