/*
 * Response carrying a list of Gift objects, packed under "items" as a list of per-gift
 * dictionaries and rebuilt with U.UnpackObjectArray<Gift>.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetGifts : APIObject
	{
		public const string Name = "resGetGifts";
		
		//ギフト
		public List<Gift> items = new List<Gift>();
		
		public ResGetGifts()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// Each Gift's own PackValue runs here, so its dates are already converted when they
			// reach this list.
			dict.Add("items", this.items.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.items = U.UnpackObjectArray<Gift>(dict, "items");
		}
	}
}
