// Stand-in for Thread Ninja's Ninja yields and MonoBehaviour extension (written fresh from Thread Ninja's documented behaviour): start a task, jump between threads.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	/// <summary>
	/// Values a task's routine yields to change thread.
	/// </summary>
	public static class Ninja
	{
		// `yield return Ninja.JumpToUnity;` goes on with the routine on the main thread, inside the
		// owner's coroutine, where other yields act as in any coroutine.
		public static readonly object JumpToUnity = new Marker("Ninja.JumpToUnity");
		// `yield return Ninja.JumpBack;` goes on with the routine on a background thread.
		public static readonly object JumpBack = new Marker("Ninja.JumpBack");

		sealed class Marker
		{
			readonly string m_Name;
			public Marker(string name) { m_Name = name; }
			public override string ToString() { return m_Name; }
		}
	}

	public static class ThreadNinjaMonoBehaviourExtensions
	{
		/// <summary>
		/// Starts the routine as a task: it begins on a background thread at once, and the owner
		/// runs the coroutine that hands it over to the main thread when it jumps there (the task
		/// stops with its owner's coroutines).
		/// </summary>
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
		{
			task = new Task(routine);
			return task.Start(behaviour);
		}
	}
}
