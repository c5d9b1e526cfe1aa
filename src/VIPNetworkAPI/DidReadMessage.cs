/*
 * Lists the long message IDs reported as read, packed as a single "items" entry and restored from
 * it.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class DidReadMessage : APIObject
	{
		public const string Name = "didReadMessage";
		
		//読んだメッセージのIDリスト
		public List<long> items = new List<long>();
		
		public DidReadMessage()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// Stores the list reference, not a copy, and an empty list packs as an empty list.
			dict.Add("items", this.items);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.items = U.UnpackLongArray(dict, "items");
		}
	}
}
