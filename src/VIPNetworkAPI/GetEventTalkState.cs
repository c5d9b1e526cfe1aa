/*
 * Request holding a single character member ID, packed under "charMemberId" and read back by the
 * same key.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetEventTalkState : APIObject
	{
		public const string Name = "getEventTalkState";
		
		//キャラメンバーID
		public int charMemberId;
		
		public GetEventTalkState()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// The keys written here must match the ones UnpackValue reads, or a packed object
			// would not round-trip.
			dict.Add("charMemberId", this.charMemberId);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.charMemberId = U.UnpackInt(dict, "charMemberId");
		}
	}
}
