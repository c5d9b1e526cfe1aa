namespace VIPNetworkAPI
{
    /// <summary>
    /// プラットフォームを列挙するクラス
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// プラットフォーム:iOS
        /// </summary>
        public const string IOS = "ios";

        /// <summary>
        /// プラットフォーム:Android
        /// </summary>
        public const string Android = "android";
    }
}
