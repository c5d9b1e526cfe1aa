/*
 * Response with three strings, a connect key, a post key and a domain, each packed under its field
 * name and read back with U.UnpackString.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetSocketKey : APIObject
	{
		public const string Name = "resGetSocketKey";
		
		//ユーザのソケットキー
		public string connectKey = string.Empty;
		
		//ポストキー
		public string socketPostKey = string.Empty;
		
		//ポストドメイン
		public string socketDomain = string.Empty;
		
		public ResGetSocketKey()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("connectKey", this.connectKey);
			dict.Add("socketPostKey", this.socketPostKey);
			dict.Add("socketDomain", this.socketDomain);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.connectKey = U.UnpackString(dict, "connectKey");
			this.socketPostKey = U.UnpackString(dict, "socketPostKey");
			this.socketDomain = U.UnpackString(dict, "socketDomain");
		}
	}
}
