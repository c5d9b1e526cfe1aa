using System.Collections.Generic;

namespace VIPNetworkAPI
{
	/// <summary>
	/// API引数型用インターフェイス
	/// </summary>
	/// <description>
	/// Converの再利用性を向上したいのでインターフェイスを用意
	/// </description>
	/// <status>stable</status>
	public interface APIObject
	{
		string GetName();

		Dictionary<string, object> PackValue();

		/// <summary>
		/// The counterpart to PackValue; both use string keys with boxed object values.
		/// </summary>
		void UnpackValue(Dictionary<string, object> dict);
	}
}
