/*
 * Holds the newest news entry's int ID and its int type, packed under "newsId" and "type".
 * ResGetGameData nests one as its newestNewsId entry.
 */
using System.Collections.Generic;
namespace VIPNetworkAPI
{
	public class NewestNewsId : APIObject
	{
		public const string Name = "newestNewsId";
		
		//最新のお知らせID
		public int newsId;
		
		//最新のお知らせタイプ (0:NEWS/ 1:INFOMATION)
		public int type;
		
		public NewestNewsId()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("newsId", this.newsId);
			dict.Add("type", this.type);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			// Overwrites both ints, while a new instance packs both as 0.
			this.newsId = U.UnpackInt(dict, "newsId");
			this.type = U.UnpackInt(dict, "type");
		}
	}
}
