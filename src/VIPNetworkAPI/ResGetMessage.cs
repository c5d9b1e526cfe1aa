/*
 * Response carrying a list of Message objects, packed under "messages" as one dictionary per
 * message in list order and rebuilt through U.UnpackObjectArray<Message>.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetMessage : APIObject
	{
		public const string Name = "resGetMessage";
		
		//Messageリスト
		public List<Message> messages = new List<Message>();
		
		public ResGetMessage()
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
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.messages = U.UnpackObjectArray<Message>(dict, "messages");
		}
	}
}
