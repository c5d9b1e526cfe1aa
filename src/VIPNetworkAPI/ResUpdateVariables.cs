/*
 * Response holding one bool status under the "status" key, the same shape as ResUpdateProfile.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResUpdateVariables : APIObject
	{
		public const string Name = "resUpdateVariables";
		
		//更新ステータス
		public bool status;
		
		public ResUpdateVariables()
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
			// Overwrites status from the "status" entry of the given dictionary.
			this.status = U.UnpackBool(dict, "status");
		}
	}
}
