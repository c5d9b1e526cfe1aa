/*
 * Detail of one contact entry: long ID, int type, receive time, subject and body. PackValue emits
 * five entries, passing the time through VIPNetworkHelper.ToString. UnpackValue reads them back,
 * using U.UnpackLong for the ID to match the long contactId that GetContactDetail sends.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetContactDetail : APIObject
	{
		public const string Name = "resGetContactDetail";
		
		//連絡帳ID
		public long contactId;
		
		//連絡帳タイプ （0:無料コール / 1:サウンドメッセージ）
		public int type;
		
		//受付日時
		public System.DateTime date = Const.DefaultTime;
		
		//要件
		public string subject = string.Empty;
		
		//本文
		public string body = string.Empty;
		
		public ResGetContactDetail()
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
			dict.Add("type", this.type);
			dict.Add("date", VIPNetworkHelper.ToString(this.date));
			dict.Add("subject", this.subject);
			dict.Add("body", this.body);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.contactId = U.UnpackLong(dict, "contactId");
			this.type = U.UnpackInt(dict, "type");
			this.date = U.UnpackDateTime(dict, "date");
			this.subject = U.UnpackString(dict, "subject");
			this.body = U.UnpackString(dict, "body");
		}
	}
}
