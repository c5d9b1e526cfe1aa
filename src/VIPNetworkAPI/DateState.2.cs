namespace VIPNetworkAPI {
	/// <summary>
	/// デートの状態を管理するクラス
	/// </summary>
	public static class DateState {
		/// <summary>
		/// Numbering starts at 1, so 0 matches no defined date state.
		/// </summary>
		public const int NoDate = 1; //デートしていない
		public const int Requested = 2;	//デートをリクエストしている
		public const int AskStart = 3; //デート開始（許可？）リクエストをもらっている
		public const int DateNow = 4; //デート中
		public const int AskContinue = 5; //デート継続リクエストをもらっている
	}
}
