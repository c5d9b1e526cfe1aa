/*
 * Response holding three ints, speakLOV, dateLOV and dateTime, each packed under its own field
 * name and read back with U.UnpackInt.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class ResGetGameMaster : APIObject
	{
		public const string Name = "resGetGameMaster";
		
		//会話速度
		public int speakLOV;
		
		//日付の単位
		public int dateLOV;
		
		//日付のオフセット
		public int dateTime;
		
		public ResGetGameMaster()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("speakLOV", this.speakLOV);
			dict.Add("dateLOV", this.dateLOV);
			// dateTime is an int here, not a DateTime, so unlike date fields elsewhere it skips
			// VIPNetworkHelper.ToString.
			dict.Add("dateTime", this.dateTime);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.speakLOV = U.UnpackInt(dict, "speakLOV");
			this.dateLOV = U.UnpackInt(dict, "dateLOV");
			this.dateTime = U.UnpackInt(dict, "dateTime");
		}
	}
}
