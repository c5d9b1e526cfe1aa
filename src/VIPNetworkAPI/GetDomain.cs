/*
 * A request carrying client, platform, app version and device under keys equal to the field names.
 * A packed object with non-null strings therefore unpacks to the same values.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetDomain : APIObject
	{
		public const string Name = "getDomain";

		public string client = string.Empty;

		public string platform = string.Empty;

		public int appVersion;

		public string device = string.Empty;

		public string GetName()
		{
			return "getDomain";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("client", client);
			dictionary.Add("platform", platform);
			dictionary.Add("appVersion", appVersion);
			dictionary.Add("device", device);
			return dictionary;
		}

		/// <summary>
		/// A missing or unconvertible appVersion becomes 0, and missing or null strings become
		/// empty.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			client = U.UnpackString(dict, "client");
			platform = U.UnpackString(dict, "platform");
			appVersion = U.UnpackInt(dict, "appVersion");
			device = U.UnpackString(dict, "device");
		}
	}
}
