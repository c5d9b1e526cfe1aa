// Stand-in for Thread Ninja's Task (written fresh from Thread Ninja's documented behaviour): a routine run step by step on a background thread or on the main thread.
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
	/// <summary>
	/// A routine started by StartCoroutineAsync.
	/// </summary>
	public sealed class Task
	{
		readonly IEnumerator m_Routine;
		volatile TaskState m_State = TaskState.Init;
		volatile bool m_CancelPending;
		volatile bool m_BackgroundRunning;
		Exception m_Exception;

		internal Task(IEnumerator routine)
		{
			m_Routine = routine;
		}

		/// <summary>
		/// The task's state (Init, Running, Done, Cancelled, Error).
		/// </summary>
		public TaskState State { get { return m_State; } }

		/// <summary>
		/// The exception that ended the task in the Error state, else null.
		/// </summary>
		public Exception Exception { get { return m_Exception; } }

		bool IsFinished
		{
			get { TaskState s = m_State; return s == TaskState.Done || s == TaskState.Cancelled || s == TaskState.Error; }
		}

		/// <summary>
		/// Asks the task to stop: it ends in the Cancelled state at its next yield.
		/// </summary>
		public void Cancel()
		{
			if (!IsFinished) m_CancelPending = true;
		}

		/// <summary>
		/// For a coroutine: `yield return StartCoroutine(task.Wait());` goes on once the task has
		/// finished (done, cancelled or failed).
		/// </summary>
		public IEnumerator Wait()
		{
			while (!IsFinished) yield return null;
		}

		internal Coroutine Start(MonoBehaviour owner)
		{
			m_State = TaskState.Running;
			return owner.StartCoroutine(Drive());
		}

		// The owner's coroutine: waits while the routine runs on a background thread, and steps it
		// itself, passing its yields on to the engine, while it is on the main thread.
		IEnumerator Drive()
		{
			bool background = true;
			while (true)
			{
				if (background)
				{
					m_BackgroundRunning = true;
					ThreadPool.QueueUserWorkItem(_ => RunInBackground());
					while (m_BackgroundRunning) yield return null;
					if (IsFinished) yield break;
					// The routine yielded JumpToUnity.
					background = false;
					continue;
				}
				object current;
				if (!Step(out current)) yield break;
				if (current == Ninja.JumpBack) { background = true; continue; }
				if (current == Ninja.JumpToUnity) continue;
				yield return current;
			}
		}

		// Steps the routine on a pool thread until it finishes or yields JumpToUnity; any other
		// yield (null, a wait ...) just goes on.
		void RunInBackground()
		{
			try
			{
				object current;
				while (Step(out current))
					if (current == Ninja.JumpToUnity) return;
			}
			finally
			{
				m_BackgroundRunning = false;
			}
		}

		// Moves the routine one step; false once the task has finished (done, cancelled or failed).
		bool Step(out object current)
		{
			current = null;
			if (m_CancelPending)
			{
				m_State = TaskState.Cancelled;
				return false;
			}
			try
			{
				if (!m_Routine.MoveNext())
				{
					m_State = TaskState.Done;
					return false;
				}
			}
			catch (Exception e)
			{
				m_Exception = e;
				m_State = TaskState.Error;
				return false;
			}
			current = m_Routine.Current;
			return true;
		}
	}
}
