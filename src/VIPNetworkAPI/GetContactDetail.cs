/*
 * Request carrying one long contact ID, written to and read from the "contactId" key.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetContactDetail : APIObject
	{
		public const string Name = "getContactDetail";
		
		//連絡帳ID
		public long contactId;
		
		public GetContactDetail()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("contactId", this.contactId);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			// Uses UnpackLong, the same reader paired with long fields elsewhere such as messageId
			// and giftId.
			this.contactId = U.UnpackLong(dict, "contactId");
		}
	}
}
