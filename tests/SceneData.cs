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

	/// The field of that name on the target's class or a base class, private ones included.
	public static FieldInfo Field(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

	public static object Get(object target, string field) { return Field(target, field).GetValue(target); }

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
		Parts.Press(popup.transform.Find(button).GetComponent<Button>());
		popup.OnClose();
		popup.OnClosed();
	}

	/// The Loading scene started as its graph starts it (after its TRANSITION), with the objects its
	/// fields need.
	public static cSceneLoading StartLoading()
	{
		var loading = GameHost.Load<cSceneLoading>("Loading", l =>
		{
			l.progressBar = Child<RectTransform>(l, "progressBar");
			GeneralPurposePopup(l);
		});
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

	/// The server's replies to the calls, posted outside any scene's own calls.
	public static List<VIPNetworkAPI.APIObject> Call(params VIPNetworkAPI.APIObject[] apis)
	{
		var r = Receiver.Make();
		cSystem.VIPServerMgr.Post(r, apis, cVIPServerConnectManager.AutoIndicator.None);
		if (!GameHost.Until(() => r.Notices.Count > 0, 3000, true)) throw new System.TimeoutException("no reply");
		return (List<VIPNetworkAPI.APIObject>)r.Notices[0][0];
	}

	/// A getGameData call for the keys.
	public static VIPNetworkAPI.GetGameData GameData(params string[] keys)
	{
		var get = new VIPNetworkAPI.GetGameData();
		get.requests.AddRange(keys);
		return get;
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

/// <summary>
/// Scene parts the scene tests build again and again.
/// </summary>
static class Parts
{
	/// A badge: its number is the Text on the same object.
	public static cBadge Badge(Component parent, string name) { return SceneData.Child<Text>(parent, name).gameObject.AddComponent<cBadge>(); }

	/// A scroll view with its content.
	public static ScrollRect Scroll(Component parent, string name)
	{
		var scroll = SceneData.Child<ScrollRect>(parent, name);
		scroll.content = SceneData.Child<RectTransform>(scroll, "content");
		return scroll;
	}

	/// The title bar: title, back button and the LOV count.
	public static cTitleBar TitleBar(Component scene)
	{
		var bar = SceneData.Child<cTitleBar>(scene, "titleBar");
		SceneData.Set(bar, "background", SceneData.Child<Image>(bar, "background"));
		SceneData.Set(bar, "title", SceneData.Child<Text>(bar, "title"));
		SceneData.Set(bar, "backButton", SceneData.Child<Button>(bar, "back"));
		SceneData.Set(bar, "lovValue", SceneData.Child<cLiteNumber>(bar, "lov"));
		return bar;
	}

	/// A large popup (frame, title, close button) with the content component.
	public static T LargePopup<T>(Component parent, string name) where T : Component
	{
		var popup = SceneData.Child<cLargePopup>(parent, name);
		popup.frame = SceneData.Child<RectTransform>(popup, "frame").gameObject.AddComponent<CanvasGroup>().gameObject;
		popup.titleText = SceneData.Child<cText>(popup, "title");
		popup.closeButton = SceneData.Child<Button>(popup, "close");
		return popup.gameObject.AddComponent<T>();
	}

	/// A popup (cPopupCustom) whose text is in a cText under "Scroll".
	public static cPopupCustom TextPopup(Component parent, string name)
	{
		var popup = SceneData.CustomPopup<cPopupCustom>(parent, name);
		popup.scrollableText = SceneData.Child<cText>(SceneData.Child<RectTransform>(popup, "Scroll"), "Text");
		return popup;
	}

	/// A tap on the button.
	public static void Press(Button button) { button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null)); }
}
