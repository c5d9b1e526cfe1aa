namespace VIPNetworkAPI
{
    /// <summary>
    /// IAP検証用の結果コード
    /// </summary>
    /// <status>stable</status>
    public static class IAPResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const int Successful = 1;

        /// <summary>
        /// 失敗
        /// </summary>
        public const int Failure = 2;

        /// <summary>
        /// 既に使われているレシート
        /// </summary>
        public const int Unused = 3;
    }
}
