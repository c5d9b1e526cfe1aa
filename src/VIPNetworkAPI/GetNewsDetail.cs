/*
 * A request for a single item, chosen by newsId and type, both sent as plain integers under
 * matching keys.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetNewsDetail : APIObject
	{
		public const string Name = "getNewsDetail";

		public int newsId;

		public int type;

		public string GetName()
		{
			return "getNewsDetail";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("newsId", newsId);
			dictionary.Add("type", type);
			return dictionary;
		}

		/// <summary>
		/// Either field left out by the sender reads as 0.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			newsId = U.UnpackInt(dict, "newsId");
			type = U.UnpackInt(dict, "type");
		}
	}
}
