using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the player's part for a test: a fresh engine and run folder, scenes built as the player
/// builds them (the scene's root with its cScene class and a PlayMaker FSM, wired from its scene
/// file), frames on demand.
/// </summary>
public class GameHost : IDisposable
{
	public readonly string RunDirectory = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	public GameHost()
	{
		Engine.Reset();
		Application.RunDirectory = RunDirectory;
		// As the player builds a scene's root, wired from its scene file before it wakes.
		SceneManager.sceneBuilder = name => { Commands.BuildScene(name); Commands.Wake(); };
	}

	/// Loads the scene as the game does (LoadSceneImmediate); returns it before its Start, or with
	/// more frames run (2: after its Start).
	public static T Load<T>(string name, int frames = 0) where T : cScene
	{
		Utils.FastLoadScene(cSystem.SceneCtrl, name);
		Frames(1);
		T scene = UnityEngine.Object.FindObjectOfType<T>();
		Frames(frames);
		return scene;
	}

	/// Opens the scene as the first scene and runs frames until its Start has run.
	public T Open<T>(string name, int frames = 3) where T : cScene
	{
		SceneManager.LoadScene(name);
		Engine.RunFrames(frames);
		return GameObject.Find("Scene" + name).GetComponent<T>();
	}

	public static void Frames(int count) { Engine.RunFrames(count); }

	/// Runs frames until the condition holds; realTime gives background work (HTTP, threads, the
	/// server) time: at least the frames and, on a slow or busy machine, up to 30 s of wall clock.
	public static bool Until(Func<bool> condition, int frames = 600, bool realTime = false)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		do { if (Engine.RunUntil(condition, frames, realTime)) return true; } while (realTime && clock.ElapsedMilliseconds < 30000);
		return false;
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(RunDirectory, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}
}
