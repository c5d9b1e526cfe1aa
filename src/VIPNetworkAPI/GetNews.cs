/*
 * A paged request with a platform, a count limit, a starting offset and a list of type numbers.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetNews : APIObject
	{
		public const string Name = "getNews";

		public string platform = string.Empty;

		public int limit;

		public int offset;

		public List<int> types = new List<int>();

		public string GetName()
		{
			return "getNews";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("limit", limit);
			dictionary.Add("offset", offset);
			dictionary.Add("platform", platform);
			// The types list itself goes into the dictionary, not a copy, so later changes to
			// types show in the packed result.
			dictionary.Add("types", types);
			return dictionary;
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
			limit = U.UnpackInt(dict, "limit");
			offset = U.UnpackInt(dict, "offset");
			platform = U.UnpackString(dict, "platform");
			// Each element is converted on its own; elements that fail are dropped, and a missing
			// key gives an empty list.
			types = U.UnpackIntArray(dict, "types");
		}
	}
}
