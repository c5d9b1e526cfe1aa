/*
 * Holds one character member ID with a list of int closeness values, packed to and unpacked from a
 * dictionary under the "charMemberId" and "closeness" keys.
 */
using System.Collections.Generic;
namespace VIPNetworkAPI
{
	//会話の親密度
	public class Closeness : APIObject
	{
		public const string Name = "Closeness";
		
		//キャラクターID
		public int charMemberId;
		
		//親密度
		public List<int> closeness = new List<int>();
		
		public Closeness()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("charMemberId", this.charMemberId);
			// The list object itself goes into the dictionary, so later changes to it also show in
			// the packed dictionary.
			dict.Add("closeness", this.closeness);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.charMemberId = U.UnpackInt(dict, "charMemberId");
			this.closeness = U.UnpackIntArray(dict, "closeness");
		}
	}
}
