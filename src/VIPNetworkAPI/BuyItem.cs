/*
 * Request for buying an item. PackValue puts its item ID and requested price into a dictionary
 * under "itemId" and "requestPrice", and UnpackValue reads those same keys back.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class BuyItem : APIObject
	{
		/// <summary>
		/// GetName returns this value as the object's name.
		/// </summary>
		public const string Name = "buyItem";
		
		//アイテムID
		public int itemId;
		
		//リクエスト金額
		public int requestPrice;
		
		public BuyItem()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("itemId", this.itemId);
			dict.Add("requestPrice", this.requestPrice);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.itemId = U.UnpackInt(dict, "itemId");
			this.requestPrice = U.UnpackInt(dict, "requestPrice");
		}
	}
}
