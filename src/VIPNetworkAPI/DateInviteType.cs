namespace VIPNetworkAPI
{
    /// <summary>
    /// デートに行く種類
    /// </summary>
    public static class DateInviteType {
        /// <summary>
        /// プレイヤーからの発動
        /// </summary>
        public const int FromPlayer = 1;

        /// <summary>
        /// キャラクターからの発動
        /// </summary>
        public const int FromCharacter = 2;
    }
}
