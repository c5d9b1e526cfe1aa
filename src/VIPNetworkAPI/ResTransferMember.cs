/*
 * A reply with a member id, a randKey and a status flag, all under keys equal to the field names.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResTransferMember : APIObject
	{
		public const string Name = "resTransferMember";

		public int memberId;

		public string randKey = string.Empty;

		public bool status;

		public string GetName()
		{
			return "resTransferMember";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("memberId", memberId);
			dictionary.Add("randKey", randKey);
			dictionary.Add("status", status);
			return dictionary;
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
			memberId = U.UnpackInt(dict, "memberId");
			randKey = U.UnpackString(dict, "randKey");
			// Goes through Convert.ToBoolean, so the string "true" or a nonzero number reads as
			// true, and a missing key reads as false.
			status = U.UnpackBool(dict, "status");
		}
	}
}
