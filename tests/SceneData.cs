using System.Collections.Generic;
using System.Reflection;
using Library.DesignPattern.cSubjectData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for a test: serialized fields read and set, objects made, dialogs read and clicked,
/// and an observer that records the notices it gets.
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

	/// The popups made from the scene's general-purpose popup that are open now.
	public static List<cPopup> OpenPopups()
	{
		var open = new List<cPopup>();
		foreach (cPopup p in Object.FindObjectsOfType<cPopup>()) if (p.IsOpen) open.Add(p);
		return open;
	}

	public static string Text(Component c, string child) { return c.transform.Find(child).GetComponentInChildren<Text>().text; }

	/// A dialog's part ("m_Caption", "m_Message") or button ("m_RightButton"), as its fields hold it.
	public static GameObject Part(cPopup popup, string part) { return (GameObject)Get(Get(popup, part), "m_Data"); }

	/// The text of a dialog's part, or of a button's label.
	public static string Text(cPopup popup, string part)
	{
		object info = Get(popup, part);
		return (part.EndsWith("Button") ? ((cText)Get(info, "m_ButtonObj")).gameObject : Part(popup, part)).GetComponent<Text>().text;
	}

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
		Parts.Press(Part(popup, button).GetComponent<Button>());
		popup.OnClose();
		popup.OnClosed();
	}

	/// The Loading scene started as its graph starts it (after its TRANSITION).
	public static cSceneLoading StartLoading()
	{
		var loading = GameHost.Load<cSceneLoading>("Loading", 2);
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
/// Scene parts the tests use again and again.
/// </summary>
static class Parts
{
	/// A scroll view with its content.
	public static ScrollRect Scroll(Component parent, string name)
	{
		var scroll = SceneData.Child<ScrollRect>(parent, name);
		scroll.content = SceneData.Child<RectTransform>(scroll, "content");
		return scroll;
	}

	/// A tap on the button.
	public static void Press(Button button) { button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null)); }
}
