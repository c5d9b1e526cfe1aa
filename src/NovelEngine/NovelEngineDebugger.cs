namespace NovelEngine
{
	/// <summary>
	/// ノベルエンジンのデバッガー
	/// </summary>
	public interface NovelEngineDebugger
	{
		/// <summary>
		/// 致命的なエラーを起こす
		/// </summary>
		/// <param name="message">Message.</param>
		void FatalError(string message);

		/// <summary>
		/// Warning(警告)を起こす
		/// </summary>
		/// <param name="message">Message.</param>
		void Warning(string message);
	}

}
