using System;

namespace Solleren.IteratorTasks
{
	/// <summary>
	/// 進捗を通知するインターフェイス
	/// </summary>
	/// <description>
	/// 外部とのやりとりはこのインターフェイスで行います。
	/// </description>
	public interface IProgress<T>
	{
		/// <summary>
		/// The interface fixes neither the calling thread nor how often values arrive.
		/// </summary>
		void Report(T value);
	}
}
