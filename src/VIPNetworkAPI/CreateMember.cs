/*
 * A request message with no fields: it packs to an empty dictionary and ignores any dictionary it
 * is given.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class CreateMember : APIObject
	{
		public const string Name = "createMember";

		public string GetName()
		{
			return "createMember";
		}

		public Dictionary<string, object> PackValue()
		{
			return new Dictionary<string, object>();
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
		}
	}
}
