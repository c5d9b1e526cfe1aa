/*
 * Response with one bool status under the "status" key, the same shape as ResBuyItem,
 * ResUpdateProfile and ResUpdateVariables.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResDidReadMessage : APIObject
	{
		public const string Name = "resDidReadMessage";
		
		//成否
		public bool status;
		
		public ResDidReadMessage()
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
			// Replaces status with what U.UnpackBool returns for "status".
			this.status = U.UnpackBool(dict, "status");
		}
	}
}
