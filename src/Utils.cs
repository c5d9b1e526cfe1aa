using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Library.Common;
using Library.DesignPattern.cSubjectData;

/// <summary>
/// The game's shared helpers: dialogs, timed coroutines, scene loading, save transactions,
/// notices and small conversions.
/// </summary>
public static class Utils
{
	#region Dialogs
	/// <summary>
	/// A dialog made from the scene's general-purpose popup, with caption, message and buttons
	/// hidden until the Use* calls set them; it destroys itself once closed.
	/// </summary>
	public static cPopup CreateCommonDialog(cScene scene)
	{
		if (!scene) return null;
		cPopup popup = scene.CreateGeneralPurposePopup();
		if (!popup) return null;
		popup.IsAutoDestroy = true;
		popup.ActivateCaption(false);
		popup.ActivateBody(false);
		popup.SetVisibleLeftButton(false);
		popup.SetVisibleRightButton(false);
		popup.SetVisibleCloseButton(false);
		return popup;
	}

	/// <summary>
	/// Shows the caption; withLinefeed takes the text as a Localize key whose escaped "\n" become
	/// line feeds, otherwise the text is shown as given.
	/// </summary>
	public static void UseCaption(this cPopup popup, string text, bool withLinefeed = true)
	{
		popup.ActivateCaption(true);
		popup.SetCaptionMessage(ToText(text, withLinefeed));
	}

	public static void UseMessage(this cPopup popup, string text, bool withLinefeed = true)
	{
		popup.ActivateBody(true);
		popup.SetBodyMessage(ToText(text, withLinefeed));
	}

	/// <summary>
	/// Shows the right button; its action runs after the popup has closed.
	/// </summary>
	public static void UsePositiveButton(this cPopup popup, string text, UnityAction action = null, bool withLinefeed = true)
	{
		popup.SetRightButtonMessage(ToText(text, withLinefeed));
		popup.SetVisibleRightButton(true);
		if (action != null) popup.SetRightButtonEvent(action);
	}

	/// <summary>
	/// Shows the left button; its action runs after the popup has closed.
	/// </summary>
	public static void UseNegativeButton(this cPopup popup, string text, UnityAction action = null, bool withLinefeed = true)
	{
		popup.SetLeftButtonMessage(ToText(text, withLinefeed));
		popup.SetVisibleLeftButton(true);
		if (action != null) popup.SetLeftButtonEvent(action);
	}

	static string ToText(string text, bool withLinefeed)
	{
		return withLinefeed ? Localize.S(text).Replace("\\n", "\n") : text;
	}

	/// <summary>
	/// A one-button dialog whose caption, message and button are Localize keys.
	/// </summary>
	public static cPopup CreateMessageDialogWithLocalize(cScene scene, string captionKey, string bodyKey, string buttonKey, UnityAction action = null)
	{
		cPopup popup = CreateCommonDialog(scene);
		if (!popup) return null;
		popup.UseCaption(captionKey);
		popup.UseMessage(bodyKey);
		popup.UsePositiveButton(buttonKey, action);
		return popup;
	}

	/// <summary>
	/// Logs the message and shows it in a dialog on the current scene.
	/// </summary>
	public static void ShowErrorMessage(string message)
	{
		Log.Error(message);
		cPopup popup = CreateCommonDialog(cSystem.SceneCtrl.Scene);
		if (!popup) return;
		popup.UseMessage(message, false);
		popup.UsePositiveButton("button_ok");
		popup.Open();
	}
	#endregion

	#region Coroutines
	/// <summary>
	/// Waits the frames, then runs the action.
	/// </summary>
	public static IEnumerator DelayForFrame(int frame, Action action)
	{
		for (int i = 0; i < frame; i++) yield return null;
		if (action != null) action();
	}

	public static IEnumerator DelayForNextFrame(Action action)
	{
		return DelayForFrame(1, action);
	}

	/// <summary>
	/// Waits the seconds, then runs the action.
	/// </summary>
	public static IEnumerator DelayForSecond(float second, Action action = null)
	{
		yield return new WaitForSeconds(second);
		if (action != null) action();
	}

	/// <summary>
	/// Calls update each frame with the progress 0..1 over the seconds (ending with 1), then
	/// finish.
	/// </summary>
	public static IEnumerator UpdateForSecond(float second, Action<float> update, Action finish = null)
	{
		for (float time = 0f; time < second; time += Time.deltaTime)
		{
			if (update != null) update(time / second);
			yield return null;
		}
		if (update != null) update(1f);
		if (finish != null) finish();
	}

	/// <summary>
	/// Scrolls the view to the vertical position over the seconds.
	/// </summary>
	public static IEnumerator VerticalScrollTo(ScrollRect scrollRect, float position, float time)
	{
		float from = scrollRect.verticalNormalizedPosition;
		return UpdateForSecond(time, t => { if (scrollRect) scrollRect.verticalNormalizedPosition = Mathf.Lerp(from, position, t); });
	}
	#endregion

	#region Scene and saving
	/// <summary>
	/// Loads the scene at once, without the Transition scene.
	/// </summary>
	public static void FastLoadScene(cSceneController controller, string name)
	{
		controller.LoadSceneImmediate(name);
	}

	public static void SaveSystemTransaction(Action<cPreferenceManager.cSaveDataInfo> block, bool save = true)
	{
		block(cSystem.PrefMgr.SaveData);
		if (save) cSystem.PrefMgr.SaveSystem();
	}

	public static void SaveAccountTransaction(Action<cPreferenceManager.cSaveDataInfo, cPreferenceManager.cAccountDataInfo> block, bool save = true)
	{
		block(cSystem.PrefMgr.SaveData, cSystem.PrefMgr.AccountData);
		if (!save) return;
		cSystem.PrefMgr.SaveSystem();
		cSystem.PrefMgr.SaveAccount();
	}

	public static void SaveReceiptTransaction(Action<cPreferenceManager.cReceiptDataInfo> block, bool save = true)
	{
		block(cSystem.PrefMgr.ReceiptData);
		if (save) cSystem.PrefMgr.SaveReceipt();
	}
	#endregion

	#region Debug
	/// <summary>
	/// The debug level of the build (BuildMasterSetting); 0 in a release build.
	/// </summary>
	public static int GetDebugLevel()
	{
		var setting = cBuildMasterSetting.Instance;
		return setting != null ? setting.DebugLevel : 0;
	}

	public static bool IsAvailableDebug()
	{
		return 0 < GetDebugLevel();
	}

	public static string GetDeviceModelName()
	{
		return SystemInfo.deviceModel;
	}
	#endregion

	#region Notices
	/// <summary>
	/// Runs the block for each notice when the subject is a T.
	/// </summary>
	public static void EachSubject<T>(this cMonoBehaviourEx subject, Action<cData> block) where T : cMonoBehaviourEx
	{
		if (!(subject is T) || subject.SubjectData == null) return;
		for (int i = 0; i < subject.SubjectData.Count(); i++) block(subject.SubjectData[i]);
	}

	/// <summary>
	/// Hands a subject's connection error, timeout or server error to the current scene, which
	/// shows the error popup.
	/// </summary>
	public static void SendToSceneOnNetworkError(this cMonoBehaviourEx subject)
	{
		cScene scene = cSystem.SceneCtrl.Scene;
		if (!scene || scene == subject || subject.SubjectData == null) return;
		for (int i = 0; i < subject.SubjectData.Count(); i++)
		{
			switch (subject.SubjectData[i].Command)
			{
				case cnxDefine.eSendType.ConnectError:
				case cnxDefine.eSendType.ConnectTimeOut:
				case cnxDefine.eSendType.ServerError:
					scene.Notify(subject);
					return;
			}
		}
	}
	#endregion

	#region Objects
	/// <summary>
	/// A copy of the prefab under the parent (null for the root), keeping its local values.
	/// </summary>
	public static GameObject InstantiateWithParent(GameObject prefab, Component parent)
	{
		return UnityEngine.Object.Instantiate(prefab, parent ? parent.transform : null, false);
	}

	public static T GetOrAddComponent<T>(GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		return component ? component : go.AddComponent<T>();
	}

	public static RectTransform GetRectTransform(Component component)
	{
		return component.transform as RectTransform;
	}

	/// <summary>
	/// The first direct child whose T component meets the condition.
	/// </summary>
	public static T FindChildWithComponent<T>(Transform parent, Func<T, bool> condition) where T : Component
	{
		foreach (Transform child in parent)
		{
			T component = child.GetComponent<T>();
			if (component && condition(component)) return component;
		}
		return null;
	}

	/// <summary>
	/// Moves the item among its siblings to just after the last sibling that comes before it.
	/// </summary>
	public static void Reorder<T>(Transform parent, T item, Func<T, T, bool> less) where T : Component
	{
		int index = 0;
		foreach (Transform child in parent)
		{
			T other = child.GetComponent<T>();
			if (child == item.transform || !other) continue;
			if (less(other, item)) index = child.GetSiblingIndex() + 1;
		}
		if (item.transform.GetSiblingIndex() < index) index--;
		item.transform.SetSiblingIndex(index);
	}

	/// <summary>
	/// Fills the parent's children from startIndex on, one per item: an existing child is reused,
	/// a missing one is copied from the child at templateIndex. Children after the last item are
	/// hidden. The setter gets the item, its object and the item's index.
	/// </summary>
	public static void SetContentItems<T>(this IEnumerable<T> items, GameObject parent, Action<T, GameObject, int> setter, int startIndex = 0, int templateIndex = 0)
	{
		Transform root = parent.transform;
		if (root.childCount == 0) return;
		GameObject template = root.GetChild(Mathf.Min(templateIndex, root.childCount - 1)).gameObject;
		int index = 0;
		foreach (T item in items)
		{
			int childIndex = startIndex + index;
			GameObject go = childIndex < root.childCount ? root.GetChild(childIndex).gameObject : InstantiateWithParent(template, root);
			go.SetActive(true);
			setter(item, go, index);
			index++;
		}
		for (int i = startIndex + index; i < root.childCount; i++) root.GetChild(i).gameObject.SetActive(false);
	}

	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		graphic.color = NewColorWithAlpha(graphic.color, alpha);
	}
	#endregion

	#region Values
	public static bool IsBetween(float value, float min, float max)
	{
		return min <= value && value <= max;
	}

	public static int ToInt32(string text, int defaultValue)
	{
		int value;
		return int.TryParse(text, out value) ? value : defaultValue;
	}

	public static int CountCharacter(this string text, char c)
	{
		return text == null ? 0 : text.Count(n => n == c);
	}

	public static Color NewColorWithAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	/// <summary>
	/// A colour from 0..255 components.
	/// </summary>
	public static Color CreateIntColor(int r, int g, int b, int a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// Joins the parts with one slash between them; a trailing slash of the last part stays.
	/// </summary>
	public static string PathCombineSlash(params string[] parts)
	{
		string result = "";
		foreach (string part in parts)
		{
			if (string.IsNullOrEmpty(part)) continue;
			result = result.Length == 0 ? part : result.TrimEnd('/') + "/" + part.TrimStart('/');
		}
		return result;
	}

	/// <summary>
	/// Adds the item, making the list first when it is null.
	/// </summary>
	public static void AddToList<T>(T item, ref List<T> list)
	{
		if (list == null) list = new List<T>();
		list.Add(item);
	}

	/// <summary>
	/// Height of the on-screen keyboard in pixels; none is shown here.
	/// </summary>
	public static float GetVirtualKeyboardHeight()
	{
		return TouchScreenKeyboard.visible ? TouchScreenKeyboard.area.height : 0f;
	}

	public static void TryNotNull<T>(T obj, Action<T> block) where T : class
	{
		if (obj != null) block(obj);
	}
	#endregion
}
