namespace VIPNetworkAPI
{
    /// <summary>
    /// ニュース種別を列挙するクラス
    /// </summary>
    public static class NewsType
    {
        /// <summary>
        /// 公開ニュース
        /// </summary>
        public const int Public = 1;

        /// <summary>
        /// 個人ニュース
        /// </summary>
        public const int Private = 2;
    }
}
