/*
 * Response holding one bool purchase status, written under "status" and read back with
 * U.UnpackBool.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResBuyItem : APIObject
	{
		public const string Name = "resBuyItem";
		
		//購入成否
		public bool status;
		
		public ResBuyItem()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("status", this.status);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.status = U.UnpackBool(dict, "status");
		}
	}
}
