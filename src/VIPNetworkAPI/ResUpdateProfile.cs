/*
 * Response to a profile update holding one bool status, packed under "status" and read back with
 * U.UnpackBool.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResUpdateProfile : APIObject
	{
		public const string Name = "resUpdateProfile";
		
		//更新ステータス
		public bool status;
		
		public ResUpdateProfile()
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
