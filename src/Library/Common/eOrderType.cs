namespace Library.Common
{
	/// <summary>
	/// 昇降順を管理する為の列挙クラス
	/// </summary>
	/// <status>completed</status>
	public enum eOrderType
	{
		/// <summary>
		/// 昇順
		/// </summary>
		Ascending,
		/// <summary>
		/// 降順
		/// </summary>
		Descending
	}
}
