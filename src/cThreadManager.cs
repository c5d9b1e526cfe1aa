/*
 * Runs IEnumerator jobs off the main thread through the CielaSpike StartCoroutineAsync extension
 * and tracks them in a list. Play only queues an entry with a new id. The Scheduler coroutine,
 * started in Start, starts queued jobs on its next pass, then each frame runs the callback of
 * finished or cancelled jobs and removes them. Stop and Wait find entries by id, while
 * GetThreadName and GetTaskState index the list by position, which shifts as entries are removed.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using CielaSpike;

/// <summary>
/// スレッド管理クラス
/// </summary>
[AddComponentMenu("Scripts/Manager/ThreadManager")]
public sealed class cThreadManager : Library.DesignPattern.cSingleton<cThreadManager>
{
	/// <summary>
	/// スレッドId用無効値
	/// </summary>
	public const int THREAD_ID_NONE = -1;
	
	/// <summary>
	/// Id加算用変数
	/// </summary>
	private int m_IdCounter;
	private List<cThreadObject> m_ObjectList = new List<cThreadObject>();

	//=================================
	// public関数
	//=================================

	/// <summary>
	/// 実行中オブジェクト数を取得
	/// </summary>
	public int Count
	{
		// Counts queued, running and errored entries alike, since entries leave the list only
		// through Stop before start or when the scheduler sees Cancelled or Done.
		get { return m_ObjectList.Count; }
	}

	protected override void Start()
	{
		base.Start();
		
		StartCoroutine(Scheduler());
	}

	/// <summary>
	/// 管理しているスレッドを再生
	/// </summary>
	/// <param name="function">スレッドで処理したい内容(IEnumeratorで書いてください)</param>
	/// <param name="call">スレッドのアクティブ終了時に呼ばれるコールバックメソッド</param>
	/// <param name="is_output_log">スレッドの開始・終了で自動でログ出力するかどうか</param>
	/// <returns>セットしたスレッドのIDを返す。スレッドコントロールに必要</returns>
	public int Play(IEnumerator function, Action call = null, bool is_output_log = false)
	{
		m_ObjectList.Add(new cThreadObject(m_IdCounter, function, is_output_log, call));
		// Each call returns the next id in the order 0, 1, 2 and so on.
		return m_IdCounter++;
	}

	/// <summary>
	/// スレッドを停止
	/// </summary>
	/// <param name="id">停止対象のスレッドID</param>
	public void Stop(int id)
	{
		// エラー値はコントロールしない
		if(id > m_IdCounter)
		{
			return;
		}

		// The ids handed out so far are 0 to m_IdCounter - 1; THREAD_ID_NONE and m_IdCounter
		// itself pass the check above but match no entry.
		for (int i = 0; i < m_ObjectList.Count; ++i)
		{
			if (m_ObjectList[i].UniqueID != id)
			{
				continue;
			}

			Task t = m_ObjectList[i].Task;
			if (t == null)
			{
				// Not started yet, so drop it before the scheduler starts it; its finish callback
				// still runs, as for a cancelled task.
				Action call = m_ObjectList[i].OnFinishEvent;
				m_ObjectList.RemoveAt(i);
				if (call != null) call.Invoke();
				break;
			}
			// A started task is only cancelled here; the scheduler later sees Cancelled, runs the
			// callback and removes the entry.
			t.Cancel();
			m_ObjectList[i].Task = t;

			break;
		}
	}

	/// <summary>
	/// 管理しているスレッドを次のフレーム終了まで待機させる
	/// </summary>
	/// <remarks>指定したスレッドがすでに終了していた場合は、何も行われません。</remarks>
	/// <param name="id">待機するスレッドのId</param>
	public void Wait(int id)
	{
		// エラー値はコントロールしない
		if (id > m_IdCounter)
		{
			return;
		}

		for (int i = 0; i < m_ObjectList.Count; ++i)
		{
			if (m_ObjectList[i].UniqueID != id)
			{
				continue;
			}

			// Once set, the scheduler starts t.Wait() on each pass where the task is in none of
			// the other handled states.
			m_ObjectList[i].IsWait = true;
			break;
		}
	}

	/// <summary>
	/// 管理してあるスレッドの名前を取得
	/// </summary>
	/// <returns>名前</returns>
	/// <param name="array_index">指定のスレッド</param>
	public string GetThreadName(int array_index)
	{
		if (array_index < 0 || array_index >= m_ObjectList.Count || m_ObjectList[array_index].Data == null)
		{
			return string.Empty;
		}

		return m_ObjectList[array_index].Data.ToString();
	}

	/// <summary>
	/// 管理してあるスレッドのステータスを取得
	/// </summary>
	/// <returns>スレッドのタスク</returns>
	/// <param name="array_index">指定のスレッド</param>
	public TaskState GetTaskState(int array_index)
	{
		// Returns Error for a bad index and also for an entry the scheduler has not started yet.
		if (array_index < 0 || array_index >= m_ObjectList.Count || m_ObjectList[array_index].Task == null)
		{
			return TaskState.Error;
		}

		return m_ObjectList[array_index].Task.State;
	}

	//=================================
	// private関数
	//=================================
	private IEnumerator Scheduler()
	{
		while (true)
		{
			// Walks backward so that RemoveAt does not shift entries still to be visited.
			for (int i = m_ObjectList.Count - 1; i >= 0; --i)
			{
				Task t = m_ObjectList[i].Task;

				// スレッド未起動
				if (t == null || t.State == TaskState.Init)
				{
					// A fresh entry and a task still in Init both go through StartCoroutineAsync,
					// which hands back the new Task through out.
					this.StartCoroutineAsync(m_ObjectList[i].Data, out t);
					m_ObjectList[i].Task = t;
					if(m_ObjectList[i].IsOutputLog)
					{
						Log.Info("cThreadManager ⇒ " + m_ObjectList[i].Data + "のスレッド開始");
					}
				}
				// 終了
				else if (t.State == TaskState.Cancelled || t.State == TaskState.Done)
				{
					if(m_ObjectList[i].IsOutputLog)
					{
						Log.Info("cThreadManager ⇒ " + m_ObjectList[i].Data + "のスレッドを破棄");
					}
					if (m_ObjectList[i].OnFinishEvent != null)
					{
						m_ObjectList[i].OnFinishEvent.Invoke();
					}
					m_ObjectList.RemoveAt(i);
				}
				// エラー
				else if (t.State == TaskState.Error)
				{
					// Errored entries are logged but kept: no callback runs and they stay in the
					// list, so with logging on the message repeats every frame.
					if(m_ObjectList[i].IsOutputLog)
					{
						Log.Error("cThreadManager ⇒ " + t.Exception.Message + "(" + m_ObjectList[i].Data + ")");
					}
				}
				// 次のアップデートまで待つ
				else if (m_ObjectList[i].IsWait)
				{
					StartCoroutine(t.Wait());
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// スレッド管理用データ
	/// </summary>
	private class cThreadObject
	{
		public int UniqueID				{ get; private set; }
		public IEnumerator Data			{ get; private set; }
		public Task Task				{ get; set; }
		public bool IsWait				{ get; set; }
		public Action OnFinishEvent		{ get; private set; }
		public bool IsOutputLog			{ get; private set; }

		public cThreadObject(int uniqueID, IEnumerator obj, bool is_output_log = false, Action call = null)
		{
			this.UniqueID = uniqueID;
			this.Data = obj;
			this.Task = null;
			this.IsWait = false;
			this.OnFinishEvent = call;
			this.IsOutputLog = is_output_log;
		}
	}
}
