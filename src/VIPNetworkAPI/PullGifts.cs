/*
 * Request listing long gift IDs, packed as the single "requests" entry and restored with
 * U.UnpackLongArray. ResPullGifts carries a matching long list under "received".
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class PullGifts : APIObject
	{
		public const string Name = "pullGifts";
		
		//返却対象のギフトID
		public List<long> requests = new List<long>();
		
		public PullGifts()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("requests", this.requests);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.requests = U.UnpackLongArray(dict, "requests");
		}
	}
}
