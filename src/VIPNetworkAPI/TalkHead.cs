/*
 * Summary of one conversation: a character member ID, its unread count and the last Message. That
 * Message packs as a nested dictionary under "lastMessage" and is rebuilt with
 * U.UnpackObject<Message>.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class TalkHead : APIObject
	{
		public const string Name = "TalkHead";
		
		//キャラクターID
		public int charMemberId;
		
		//未読数
		public int unreadCount;
		
		//会話ヘッド
		public Message lastMessage =
			new Message();
		
		public TalkHead()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("charMemberId", this.charMemberId);
			dict.Add("unreadCount", this.unreadCount);
			dict.Add("lastMessage", this.lastMessage.PackValue());
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.charMemberId = U.UnpackInt(dict, "charMemberId");
			this.unreadCount = U.UnpackInt(dict, "unreadCount");
			this.lastMessage = U.UnpackObject<Message>(dict, "lastMessage");
		}
	}
}
