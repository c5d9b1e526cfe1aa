/*
 * Paging request for gifts that holds a limit and an offset, both ints packed under keys of the
 * same names.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetGifts : APIObject
	{
		public const string Name = "getGifts";
		
		//上限数
		public int limit;
		
		//オフセット
		public int offset;
		
		public GetGifts()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("limit", this.limit);
			// Values are passed through as set, so a new object packs limit 0 and offset 0.
			dict.Add("offset", this.offset);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.limit = U.UnpackInt(dict, "limit");
			this.offset = U.UnpackInt(dict, "offset");
		}
	}
}
