namespace VIPNetworkAPI
{
    /// <summary>
    /// ギフトタイプ
    /// </summary>
    /// <status>stable</status>
    public static class GiftType
    {
        /// <summary>
        /// 無償LOV
        /// </summary>
        public const int FreeLov = 1;

        /// <summary>
        /// アイテム
        /// </summary>
        public const int Item = 2;
    }
}
