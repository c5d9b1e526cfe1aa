/*
 * A reply with two domain strings, domain and resourceDomain, read and written under keys equal to
 * the field names.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetDomain : APIObject
	{
		public const string Name = "resGetDomain";

		public string domain = string.Empty;

		public string resourceDomain = string.Empty;

		public string GetName()
		{
			return "resGetDomain";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("domain", domain);
			dictionary.Add("resourceDomain", resourceDomain);
			return dictionary;
		}

		/// <summary>
		/// A missing or null key leaves that field as an empty string rather than null.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			domain = U.UnpackString(dict, "domain");
			resourceDomain = U.UnpackString(dict, "resourceDomain");
		}
	}
}
