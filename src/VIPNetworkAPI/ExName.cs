namespace VIPNetworkAPI
{
    /// <summary>
    /// 拡張データ名
    /// </summary>
    /// <status>stable</status>
    public static class ExName
    {
        /// <summary>
        /// セッションID
        /// </summary>
        public const string SessionId = "sessionId";

        /// <summary>
        /// トークン
        /// </summary>
        public const string Token = "token";

        /// <summary>
        /// デバッグ
        /// </summary>
        public const string Debug = "debug";
    }
}
