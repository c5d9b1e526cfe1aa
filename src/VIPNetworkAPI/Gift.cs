/*
 * Describes one gift: its long ID, an int type, an item ID and count, creation and expiry times,
 * and a text. PackValue writes the two times through VIPNetworkHelper.ToString, while UnpackValue
 * reads them back with U.UnpackDateTime. The dictionary form therefore holds converted date values
 * instead of DateTime objects.
 */
using System.Collections.Generic;
using System;

namespace VIPNetworkAPI
{
	public class Gift : APIObject
	{
		public const string Name = "Gift";
		
		//ギフトID
		public long giftId;
		
		//タイプ(0:アイテム)
		public int type;
		
		//アイテムID
		public int itemId;
		
		//アイテム個数
		public int count;
		
		//作成時間
		public DateTime date = Const.DefaultTime;
		
		//有効期限
		public DateTime limitDate = Const.DefaultTime;
		
		//テキスト
		public string text = string.Empty;
		
		public Gift()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("giftId", this.giftId);
			dict.Add("date", VIPNetworkHelper.ToString(this.date));
			dict.Add("limitDate", VIPNetworkHelper.ToString(this.limitDate));
			dict.Add("type", this.type);
			dict.Add("itemId", this.itemId);
			dict.Add("count", this.count);
			dict.Add("text", this.text);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.giftId = U.UnpackLong(dict, "giftId");
			this.date = U.UnpackDateTime(dict, "date");
			this.limitDate = U.UnpackDateTime(dict, "limitDate");
			this.type = U.UnpackInt(dict, "type");
			this.itemId = U.UnpackInt(dict, "itemId");
			this.count = U.UnpackInt(dict, "count");
			this.text = U.UnpackString(dict, "text");
		}
	}
}
