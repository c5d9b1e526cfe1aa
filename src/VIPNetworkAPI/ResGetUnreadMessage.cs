/*
 * Response pairing a list of Message objects with an int unread count. The list packs as
 * per-message dictionaries under "messages" and the count as "unreadCount".
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetUnreadMessage : APIObject
	{
		public const string Name = "resGetUnreadMessage";
		
		//Messageリスト
		public List<Message> messages = new List<Message>();
		
		//未読カウント
		public int unreadCount;
		
		public ResGetUnreadMessage()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("messages", this.messages.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			dict.Add("unreadCount", this.unreadCount);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.messages = U.UnpackObjectArray<Message>(dict, "messages");
			// The count is read separately from the list, so it need not equal messages.Count.
			this.unreadCount = U.UnpackInt(dict, "unreadCount");
		}
	}
}
