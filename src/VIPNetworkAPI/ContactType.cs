namespace VIPNetworkAPI {

	/// <summary>
	/// プッシュのタイプを管理
	/// </summary>
	public static class ContactType
	{
		/// <summary>
		///	見て
		/// </summary>
		public const int Contact = 1;

		/// <summary>
		///	返し
		/// </summary>
		public const int Answer = 2;
	}
}
