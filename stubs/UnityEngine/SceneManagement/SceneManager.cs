// Stand-in for Unity's UnityEngine.SceneManagement (written fresh from Unity's documented
// behaviour). Scene data is not here: loading a scene unloads the objects not kept by
// DontDestroyOnLoad and asks the host (the player stand-in, or a test) to build the scene's root
// through sceneBuilder. As in Unity, the switch happens at the end of the frame.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		public string name { get { return m_Handle == -1 ? "DontDestroyOnLoad" : m_Handle == SceneManager.s_ActiveHandle ? SceneManager.s_ActiveName : ""; } }
	}

	public static class SceneManager
	{
		internal static int s_ActiveHandle = 1;
		internal static string s_ActiveName = "";
		static string s_Pending;
		static AsyncOperation s_PendingOp;

		// Builds the named scene's root objects; set by the host.
		public static Action<string> sceneBuilder;

		public static Scene GetActiveScene() { return new Scene(s_ActiveHandle); }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Pending = sceneName; s_PendingOp = null; }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			s_Pending = sceneName;
			s_PendingOp = new AsyncOperation();
			return s_PendingOp;
		}

		// Called by the engine at the end of each frame.
		internal static void EndOfFrame()
		{
			if (s_Pending == null) return;
			if (s_PendingOp != null)
			{
				// An async load reports 0.9 until activation is allowed, as Unity does.
				s_PendingOp.progress = 0.9f;
				if (!s_PendingOp.allowSceneActivation) return;
			}
			string name = s_Pending;
			AsyncOperation op = s_PendingOp;
			s_Pending = null; s_PendingOp = null;
			foreach (GameObject go in Engine.AllGameObjects())
				if (go.transform.m_Parent == null && !go.m_DontDestroy) go.DestroyNow();
			s_ActiveHandle++;
			s_ActiveName = name;
			if (sceneBuilder != null) sceneBuilder(name);
			else Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene builder");
			if (op != null) { op.progress = 1f; op.isDone = true; }
		}
	}
}
