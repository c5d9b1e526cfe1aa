using System.Collections.Generic;
using System.Reflection;
using Library.DesignPattern.cSubjectData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the scene data would hold for a test: objects wired into serialized fields, the scene's
/// general-purpose popup, and an observer that records the notices it gets.
/// </summary>
public static class SceneData
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static void Set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	public static object Get(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(target);
		}
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	/// A child of the parent with the component.
	public static T Child<T>(Component parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// The popup prefab a scene's m_GeneralPurposePopup holds: caption, message and three buttons,
	/// each with a cText, under a frame.
	public static cPopup GeneralPurposePopup(cScene scene)
	{
		var popup = new GameObject("GeneralPurposePopup").AddComponent<PlayMakerFSM>().gameObject.AddComponent<cPopup>();
		Set(popup, "m_Frame", Child<RectTransform>(popup, "Frame"));
		Set(Get(popup, "m_Caption"), "m_Data", Child<cText>(popup, "Caption").gameObject);
		Set(Get(popup, "m_Message"), "m_Data", Child<cText>(popup, "Message").gameObject);
		foreach (string button in new[] { "m_LeftButton", "m_RightButton", "m_CloseButton" })
		{
			var go = Child<Button>(popup, button).gameObject;
			Set(Get(popup, button), "m_Data", go);
			Set(Get(popup, button), "m_ButtonObj", Child<cText>(go.transform, "Label"));
		}
		popup.ResetClickEventListener();
		Set(scene, "m_GeneralPurposePopup", popup);
		return popup;
	}

	/// A scene's own popup (cPopupCustom over a cPopup) under the parent, with the content component.
	public static T CustomPopup<T>(Component parent, string name) where T : Component
	{
		var popup = Child<PlayMakerFSM>(parent, name).gameObject.AddComponent<cPopupCustom>();
		return popup.GetComponent<T>() ?? popup.gameObject.AddComponent<T>();
	}

	/// The popups made from the scene's general-purpose popup that are open now.
	public static List<cPopup> OpenPopups()
	{
		var open = new List<cPopup>();
		foreach (cPopup p in Object.FindObjectsOfType<cPopup>()) if (p.IsOpen) open.Add(p);
		return open;
	}

	public static string Text(Component c, string child) { return c.transform.Find(child).GetComponentInChildren<Text>().text; }

	/// A popup's opening as its PlayMaker graph runs it after the open animation.
	public static cPopup Opened(cPopup popup)
	{
		popup.OnOpen();
		popup.OnOpend();
		return popup;
	}

	/// A popup's transition as its PlayMaker graph runs it: the close animation, then OnClose and
	/// OnClosed (which runs the clicked button's action).
	public static void Click(cPopup popup, string button)
	{
		popup.transform.Find(button).GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		popup.OnClose();
		popup.OnClosed();
	}

	/// The Loading scene started as its graph starts it (after its TRANSITION), with the objects its
	/// fields need.
	public static cSceneLoading StartLoading()
	{
		Utils.FastLoadScene(cSystem.SceneCtrl, "Loading");
		GameHost.Frames(1);
		var loading = Object.FindObjectOfType<cSceneLoading>();
		loading.progressBar = Child<RectTransform>(loading, "progressBar");
		GeneralPurposePopup(loading);
		GameHost.Frames(2);
		loading.StartLoading();
		return loading;
	}

	/// A member made and logged in by the Loading scene (from Caution), with the masters and the
	/// game data loaded, as the game is when it leaves Loading.
	public static void LoggedIn()
	{
		var fsm = StartLoading().GetComponent<PlayMakerFSM>();
		if (!GameHost.Until(() => fsm.SentEvents.Contains("TO_NEXT"), 8000, true)) throw new System.TimeoutException("Loading did not finish");
	}

	/// Records every notice an observer gets.
	public class Receiver : cMonoBehaviourEx
	{
		public readonly List<cData> Notices = new List<cData>();
		public override bool Notify(cMonoBehaviourEx subject)
		{
			for (int i = 0; i < subject.SubjectData.Count(); i++) Notices.Add(subject.SubjectData[i]);
			return base.Notify(subject);
		}
		public static Receiver Make() { return new GameObject("receiver").AddComponent<Receiver>(); }
	}
}
