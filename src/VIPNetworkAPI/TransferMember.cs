/*
 * A request carrying one transfer code string under the key transferCode.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class TransferMember : APIObject
	{
		public const string Name = "transferMember";

		public string transferCode = string.Empty;

		public string GetName()
		{
			return "transferMember";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("transferCode", transferCode);
			return dictionary;
		}

		/// <summary>
		/// A missing or null code unpacks as an empty string.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			transferCode = U.UnpackString(dict, "transferCode");
		}
	}
}
