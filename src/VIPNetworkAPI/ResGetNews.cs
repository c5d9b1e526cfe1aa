/*
 * A reply holding a list of News entries. Each entry is packed into its own dictionary and
 * unpacked through U.UnpackObjectArray.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetNews : APIObject
	{
		public const string Name = "resGetNews";

		public List<News> items = new List<News>();

		public string GetName()
		{
			return "resGetNews";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("items", items.ConvertAll((News n) => n.PackValue()));
			return dictionary;
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
			// Entries that are not dictionaries are skipped, and a missing key gives an empty
			// list.
			items = U.UnpackObjectArray<News>(dict, "items");
		}
	}
}
