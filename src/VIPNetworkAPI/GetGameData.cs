/*
 * Request whose only content is a list of strings, packed as the "requests" entry and read back
 * through U.UnpackStringArray.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetGameData : APIObject
	{
		public const string Name = "getGameData";
		
		/// <summary>
		/// Starts empty rather than null, so PackValue on a new object emits an empty list.
		/// </summary>
		public List<string> requests = new List<string>();
		
		public GetGameData()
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
			this.requests = U.UnpackStringArray(dict, "requests");
		}
	}
}
