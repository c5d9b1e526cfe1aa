namespace VIPNetworkAPI
{
    /// <summary>
    /// 既読フラグを列挙するクラス
    /// </summary>
    public static class ReadFlg
    {
        /// <summary>
        /// 未読
        /// </summary>
        public const int Unread = 0;

        /// <summary>
        /// 既読
        /// </summary>
        public const int AlreadyRead = 1;
    }
}
