/*
 * Request with no fields. PackValue always returns a new empty dictionary and UnpackValue ignores
 * its input, so only the name "getGameMaster" sets it apart.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class GetGameMaster : APIObject
	{
		public const string Name = "getGameMaster";
		
		public GetGameMaster()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
		}
	}
}
