/*
 * A persistent singleton that holds cross-scene game state. It keeps the current adventure
 * settings, which StartAdventure stores before loading the "Adventure" scene and FinishAdventure
 * reads to run the end action and pick the next scene. It also keeps per-scene actions that run
 * once when RunActionOnStartScene is called for that scene. It records the thread that ran Awake
 * so IsUnityThread can tell callers whether they are on it, and it creates the analytics component
 * on first request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Library.DesignPattern;
using VIPNetworkAPI;


[DisallowMultipleComponent]
[AddComponentMenu("Scripts/VIP/CcVIPSystemManager")]
public class cVIPSystemManager : cSingleton<cVIPSystemManager>
{
	public VIPNetworkAPI.ResCheckVersion lastestCheckVersion { get; set; }
	/// <summary>
	/// Set to -1 in Awake.
	/// </summary>
	public int talkCharId { get; set; }
	public bool logoShown { get; set; }

	public AdventureSetting adventureSetting { get; private set; }

	private Dictionary<string, List<Action>> actionsOnStartScene = new Dictionary<string, List<Action>>();
	private int unityThreadId;
	private GoogleAnalyticsV4 googleAnalytics;


	public class AdventureSetting
	{
		public AdventureSetting(string scriptPath)
		{
			this.scriptPath = scriptPath;
		}

		public string scriptPath;
		public cADVController.MessageWindowType messageType;
		public bool enableExitButton;
		public bool skipEndOfScenario;
		public string nextScene = "Home";
		public Action endAction;
	}

	protected override void Awake()
	{
		base.Awake();
		talkCharId = -1;
		// An empty setting keeps FinishAdventure from hitting null before any adventure has
		// started.
		adventureSetting = new AdventureSetting(string.Empty);
		// Awake runs on the engine's main thread, so this id is the reference for IsUnityThread.
		unityThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

		ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;
	}

	public void StartAdventure(AdventureSetting setting)
	{
		adventureSetting = setting;
		Utils.FastLoadScene(cSystem.SceneCtrl, "Adventure");
	}

	public void StartAdventure(string scriptPath)
	{
		StartAdventure(new AdventureSetting(scriptPath));
	}

	public void FinishAdventure()
	{
		// The end action runs before the scene load, and the setting is kept afterwards.
		AdventureSetting setting = this.adventureSetting;
		if (setting.endAction != null) {
			setting.endAction();
		}
		// A null nextScene falls back to "Home".
		Utils.FastLoadScene(cSystem.SceneCtrl, setting.nextScene ?? "Home");
	}

	public bool IsUnityThread() {
		return (System.Threading.Thread.CurrentThread.ManagedThreadId == unityThreadId);
	}

	public void RegisterActionOnStartScene(string sceneName, Action action)
	{
		// Actions for a scene accumulate in registration order until they run.
		if (!actionsOnStartScene.ContainsKey(sceneName)) {
			actionsOnStartScene[sceneName] = new List<Action>();
		}
		actionsOnStartScene[sceneName].Add(action);
	}

	public void RunActionOnStartScene(string sceneName)
	{
		if (actionsOnStartScene.ContainsKey(sceneName)) {
			foreach (Action action in actionsOnStartScene[sceneName]) {
				action();
			}
			// The list is removed after running, so each registered action runs once.
			actionsOnStartScene.Remove(sceneName);
		}
	}

	public GoogleAnalyticsV4 GetGoogleAnalytics()
	{
		// Instantiated from the prefab on first call and parented to this object; later calls
		// reuse the same component.
		if (googleAnalytics == null) {
			var prefab = Resources.Load<GameObject>(CommonResource.PrefabResourcePath.GoogleAnalytics);
			var go = Utils.InstantiateWithParent(prefab, this);
			googleAnalytics = go.GetComponent<GoogleAnalyticsV4>();
		}
		return googleAnalytics;
	}

	private static readonly string[] IgnoresDebugInitializeScenes = new [] {
		"Caution",
		"Title",
		"Loading",
		"Transition",
	};
	private string debugLoadToScene;
	private bool debugInitialized;
	public bool DebugInit()
	{
		if (!debugInitialized) {
            debugInitialized = true;
		}
		return false;
	}

	public bool IsDebugIniting()
	{
		// Stays true until DebugInit has been called, and also while a load-to scene is pending.
		return (!debugInitialized || debugLoadToScene != null);
	}

	public void ApplyLoadToScene(string defaultNextScene)
	{
		// A pending scene overrides the default once and is then cleared, so later calls use
		// defaultNextScene.
		if (debugLoadToScene != null) {
			Utils.FastLoadScene(cSystem.SceneCtrl, debugLoadToScene);
			debugLoadToScene = null;
		} else {
			Utils.FastLoadScene(cSystem.SceneCtrl, defaultNextScene);
		}
	}
}
