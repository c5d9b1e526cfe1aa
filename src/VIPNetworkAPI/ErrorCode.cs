namespace VIPNetworkAPI
{
    /// <summary>
    /// エラーコード
    /// </summary>
    /// <status>stable</status>
    public static class ErrorCode
    {
        /// <summary>
        /// 不明なエラー
        /// </summary>
        public const int UnknownError = 0;

        /// <summary>
        /// 無効なセッション(サーバーからのみ発生)
        /// </summary>
        public const int InvalidSession = 100;

        /// <summary>
        /// 使用済みトークン
        /// </summary>
        public const int UsedToken = 110;

        /// <summary>
        /// 無効なアクセスキー
        /// </summary>
        public const int InvalidAccesskey = 120;

        /// <summary>
        /// 無効なapi
        /// </summary>
        public const int InvalidApi = 200;

        /// <summary>
        /// 無効なリクエスト
        /// </summary>
        public const int InvalidRequest = 300;

        /// <summary>
        /// 無効な支払い
        /// </summary>
        public const int InvalidItemPrice = 310;

        /// <summary>
        /// メンテナンス中
        /// </summary>
        public const int NowMaintenance = 400;

        /// <summary>
        /// 無効なデータ
        /// </summary>
        public const int BadBytes = 500;
    }
}
