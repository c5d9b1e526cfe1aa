/*
 * Request sending a list of Variable objects, each packed into its own dictionary under "items"
 * and rebuilt with U.UnpackObjectArray<Variable>.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class UpdateVariables : APIObject
	{
		public const string Name = "updateVariables";
		
		//List<Variable>
		public List<Variable> items = new List<Variable>();
		
		public UpdateVariables()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// An empty list packs as an empty list of dictionaries.
			dict.Add("items", this.items.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.items = U.UnpackObjectArray<Variable>(dict, "items");
		}
	}
}
