/*
 * Pairs an item ID with how many of that item are held, packed under "itemId" and "count".
 * ResGetGameData carries a list of these.
 */
using System.Collections.Generic;
namespace VIPNetworkAPI
{
	//アイテムの所持数
	public class ItemStock : APIObject
	{
		public const string Name = "ItemStock";
		
		//アイテムID
		public int itemId;
		
		//所持個数
		public int count;
		
		public ItemStock()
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
			dict.Add("count", this.count);
			
			return dict;
		}
		
		/// <summary>
		/// Both fields are replaced by what U.UnpackInt returns for their keys.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.itemId = U.UnpackInt(dict, "itemId");
			this.count = U.UnpackInt(dict, "count");
		}
	}
}
