/*
 * One named game variable with an int type code, an int value and a string value. PackValue always
 * writes all four keys whatever the type, and UnpackValue reads all four back.
 */
using System.Collections.Generic;
namespace VIPNetworkAPI
{
//ゲーム変数
	public class Variable : APIObject
	{
		public const string Name = "Variable";
		
		//変数の名前
		public string name = string.Empty;
		
		//型 0:int, 1:string(さくらちゃん変数は0で固定)
		public int type;
		
		//intValue
		public int intValue;
		
		//stringValue
		public string stringValue = string.Empty;
		
		public Variable()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("name", this.name);
			dict.Add("type", this.type);
			dict.Add("intValue", this.intValue);
			dict.Add("stringValue", this.stringValue);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.name = U.UnpackString(dict, "name");
			this.type = U.UnpackInt(dict, "type");
			this.intValue = U.UnpackInt(dict, "intValue");
			this.stringValue = U.UnpackString(dict, "stringValue");
		}
	}
}
