// Stand-in for Unity's player: it builds the scenes the game loads (each scene's root object,
// "Scene" + name with its cScene class and the PlayMaker FSM its graph would run on, wired from its
// scene file, since scene data is not here; see Commands.cs), runs frames at about 60 a second,
// prints the log and reads the typed commands that stand in for what a person, a graph, the scene
// data and the device would do (Commands.cs lists them). A new scene's root wakes (Awake) once the
// wiring commands typed right after it are done, as scene data is in place before Awake.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	const string FirstScene = "Caution";
	static readonly ConcurrentQueue<string> s_Commands = new ConcurrentQueue<string>();

	public static int Main(string[] args)
	{
		SceneManager.sceneBuilder = Commands.BuildScene;
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) s_Commands.Enqueue(line);
			s_Commands.Enqueue("quit");
		}) { IsBackground = true };
		reader.Start();

		SceneManager.LoadScene(FirstScene);
		Engine.Frame();
		var clock = System.Diagnostics.Stopwatch.StartNew();
		long frame = 0;
		int waitFrames = 0;
		while (!Application.isQuitting)
		{
			if (Commands.Pending != null && !(s_Commands.TryPeek(out string next) && Commands.IsWiring(next))) Commands.Wake();
			if (waitFrames == 0 && s_Commands.TryDequeue(out string command))
			{
				Console.WriteLine("> " + command);
				try { waitFrames = Commands.Run(command.Trim()); }
				catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
				continue;
			}
			if (waitFrames > 0) waitFrames--;
			Engine.Frame();
			frame++;
			// About 60 frames a second, as the game's target frame rate asks of a phone.
			int ahead = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
		return 0;
	}
}
