namespace Solleren.IteratorTasks
{
	/// <summary>
	/// タスクのステータスです。
	/// </summary>
	///
	/// <status>completed</status>
	public enum TaskStatus
	{
		/// <summary>
		/// タスクの初期化中を表すステータス
		/// </summary>
		Created,

		/// <summary>
		/// タスクの実行中を表すステータス
		/// </summary>
		Running,

		/// <summary>
		/// タスクの完了中です。
		/// </summary>
		RanToCompletion,

		/// <summary>
		/// タスクのキャンセル中を表すステータス
		/// </summary>
		Canceled,

		/// <summary>
		/// タスクのエラー中を表すステータス
		/// </summary>
		Faulted,
	}
}
