/*
 * Request with no content. PackValue returns a new empty dictionary on each call, and UnpackValue
 * leaves the object untouched whatever dictionary it receives.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetSocketKey : APIObject
	{
		public const string Name = "getSocketKey";
		
		public GetSocketKey()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
		}
	}
}
