// Stand-in for Unity's Input, Touch, Screen, SystemInfo, Handheld and TouchScreenKeyboard
// (written fresh from Unity's documented behaviour), answering as a desktop player with no touch
// screen and a 720x1280 window: no touches, no keys held unless the host sets them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { None = 0, Escape = 27, Home = 278, Menu = 319 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// Keys the host holds down (a person pressing the device's back key).
		public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();

		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

		// The keys held at the start of this frame and of the one before: GetKeyDown is true on the
		// first frame a key is held only.
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_HeldBefore = new HashSet<KeyCode>();
		internal static void BeginFrame() { s_HeldBefore = s_Held; s_Held = new HashSet<KeyCode>(HeldKeys); }
		public static bool GetKeyDown(KeyCode key) { return s_Held.Contains(key) && !s_HeldBefore.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Desktop (" + System.Environment.OSVersion.Platform + ")"; } }
	}

	public static class Handheld
	{
		// No motor here: the call is logged.
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	public class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
		public static Rect area { get { return new Rect(0, 0, 0, 0); } }
	}
}
