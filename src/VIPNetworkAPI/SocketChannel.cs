namespace VIPNetworkAPI
{
	/// <summary>
	/// ソケットで通知されるプッシュの種類
	/// </summary>
	/// <status>stable</status>
	public static class SocketChannel
	{
		/// <summary>
		/// 致命的なエラー。OAuth認証失敗やエラーなので、原因に関わらずクライアント側でエラーモーダル出す想定のはず
		/// </summary>
		public const string Error = "serverError";

		/// <summary>
		/// アクション(メッセージではないサーバーからの通知）
		/// </summary>
		public const string Action = "action";

		/// <summary>
		/// アクション複数件(メッセージではないサーバーからの通知）
		/// </summary>
		public const string Actions = "actions";
	}
}
