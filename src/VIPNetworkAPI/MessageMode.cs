/*
 * Integer message mode codes: Normal is 1, Date is 2.
 */
namespace VIPNetworkAPI {
	/// <summary>
	/// メッセージのモードを管理する
	/// </summary>
	public static class MessageMode {
		public const int Normal = 1;
		public const int Date = 2;
	}

}
