/*
 * Request naming the member whose unread messages are asked for and a cap on how many. Both are
 * ints under the "fromMemberId" and "limit" keys.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetUnreadMessage : APIObject
	{
		public const string Name = "getUnreadMessage";
		
		//未読メッセージ
		public int fromMemberId;
		
		//取得件数上限
		public int limit;
		
		public GetUnreadMessage()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("fromMemberId", this.fromMemberId);
			dict.Add("limit", this.limit);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			// Overwrites both fields, so nothing from an earlier state is kept.
			this.fromMemberId = U.UnpackInt(dict, "fromMemberId");
			this.limit = U.UnpackInt(dict, "limit");
		}
	}
}
