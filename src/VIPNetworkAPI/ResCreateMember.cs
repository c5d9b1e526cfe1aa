/*
 * A reply holding the new member id and its randKey, packed and unpacked under keys equal to the
 * field names.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResCreateMember : APIObject
	{
		public const string Name = "resCreateMember";

		public int memberId;

		public string randKey = string.Empty;

		public string GetName()
		{
			return "resCreateMember";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("memberId", memberId);
			dictionary.Add("randKey", randKey);
			return dictionary;
		}

		/// <summary>
		/// A reply without these keys leaves memberId at 0 and randKey empty.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			memberId = U.UnpackInt(dict, "memberId");
			randKey = U.UnpackString(dict, "randKey");
		}
	}
}
