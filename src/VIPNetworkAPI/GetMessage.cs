/*
 * Paging request for the messages with one member, carrying that member ID plus a limit and an
 * offset. All three ints use their field names as keys.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetMessage : APIObject
	{
		public const string Name = "getMessage";
		
		//取得する会話member_id
		public int fromOrToMemberId;
		
		//取得件数
		public int limit;
		
		//取得開始位置
		public int offset;
		
		public GetMessage()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// A new object packs all three as 0, since nothing here sets defaults.
			dict.Add("fromOrToMemberId", this.fromOrToMemberId);
			dict.Add("limit", this.limit);
			dict.Add("offset", this.offset);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.fromOrToMemberId = U.UnpackInt(dict, "fromOrToMemberId");
			this.limit = U.UnpackInt(dict, "limit");
			this.offset = U.UnpackInt(dict, "offset");
		}
	}
}
