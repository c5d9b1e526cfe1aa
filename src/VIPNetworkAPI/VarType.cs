namespace VIPNetworkAPI
{
	/// <summary>
	/// 変数型
	/// </summary>
	public static class VarType
	{
		/// <summary>整数</summary>
		public const int IntValue = 1;

		/// <summary>文字列</summary>
		public const int StringValue = 2;
	}
}
