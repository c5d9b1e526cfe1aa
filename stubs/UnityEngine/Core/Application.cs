// Stand-in for Unity's Application (written fresh from Unity's documented behaviour). Its folders
// lie under the run folder: $UNITY_RUN_DIR, or ./run beside the working directory.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Unknown = 42 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		static string s_Root;
		public static string RunDirectory
		{
			get { return s_Root ?? (s_Root = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_RUN_DIR") ?? "run")); }
			set { s_Root = value; }
		}
		static string Dir(string name) { string d = Path.Combine(RunDirectory, name); Directory.CreateDirectory(d); return d; }
		public static string dataPath { get { return Dir("Data"); } }
		public static string persistentDataPath { get { return Dir("Persistent"); } }
		public static string temporaryCachePath { get { return Dir("Cache"); } }

		/// <summary>
		/// Settable here and Android by default; in Unity this, version, identifier and
		/// systemLanguage are read-only and report the running device and build.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static string version { get; set; } = "1.0.0";
		public static string identifier { get; set; } = "com.example.game";
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isQuitting { get; private set; }

		// No browser here: the address is logged.
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Only broadcasts OnApplicationQuit, and only once; the program keeps running, whereas
		/// Unity's Quit closes the player.
		/// </summary>
		public static void Quit()
		{
			if (isQuitting) return;
			isQuitting = true;
			Engine.Broadcast("OnApplicationQuit");
		}
	}
}
