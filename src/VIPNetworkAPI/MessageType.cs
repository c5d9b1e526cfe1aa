namespace VIPNetworkAPI
{
    /// <summary>
    /// メッセージ種別を列挙するクラス
    /// </summary>
    public static class MessageType
    {
        /// <summary>
        /// テキスト
        /// </summary>
        public const int Text = 1;

        /// <summary>
        /// お気に入り・スタンプ
        /// </summary>
        public const int Stamp = 3;

        /// <summary>
        /// プレゼント
        /// </summary>
        public const int Present = 4;
    }
}
