/*
 * Response listing long gift IDs under "received", the same shape as the "requests" list in
 * PullGifts.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResPullGifts : APIObject
	{
		public const string Name = "resPullGifts";
		
		//返却済みのギフトID
		public List<long> received = new List<long>();
		
		public ResPullGifts()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// The list instance itself is stored in the dictionary.
			dict.Add("received", this.received);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.received = U.UnpackLongArray(dict, "received");
		}
	}
}
