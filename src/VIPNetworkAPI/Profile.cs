/*
 * User profile made of a nickname, a birthday and seven more strings, packed into nine entries
 * whose keys match the field names. The birthday goes out through VIPNetworkHelper.ToString and
 * comes back through U.UnpackDateTime. Every other field is a string in both directions.
 * UpdateProfile uses the same nine keys, and ResGetGameData nests a Profile under "profile".
 */
using System.Collections.Generic;
using System;

namespace VIPNetworkAPI
{
	//プロフィール
	public class Profile : APIObject
	{
		/// <summary>
		/// Lowercase, unlike the capitalised Name of other nested objects such as Gift and Message.
		/// </summary>
		public const string Name = "profile";
		
		//ニックネーム
		public string name = string.Empty;
		
		//ユーザ誕生日
		public DateTime birthday = Const.DefaultTime;
		
		//ユーザがどの生年まで公開するか
		public string birthdayMask = string.Empty;
		
		//出身地
		public string prefecture = string.Empty;
		
		//好きな食べ物
		public string food = string.Empty;
		
		//趣味
		public string hobby = string.Empty;
		
		//好きな色
		public string color = string.Empty;
		
		//誰の事が好き
		public string preference = string.Empty;
		
		//性格
		public string personality = string.Empty;
		
		public Profile()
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
			dict.Add("birthday", VIPNetworkHelper.ToString(this.birthday));
			dict.Add("birthdayMask", this.birthdayMask);
			dict.Add("prefecture", this.prefecture);
			dict.Add("food", this.food);
			dict.Add("hobby", this.hobby);
			dict.Add("color", this.color);
			dict.Add("preference", this.preference);
			dict.Add("personality", this.personality);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			// Every field is replaced with the unpacked value, so earlier contents are not kept.
			this.name = U.UnpackString(dict, "name");
			this.birthday = U.UnpackDateTime(dict, "birthday");
			this.birthdayMask = U.UnpackString(dict, "birthdayMask");
			this.prefecture = U.UnpackString(dict, "prefecture");
			this.food = U.UnpackString(dict, "food");
			this.hobby = U.UnpackString(dict, "hobby");
			this.color = U.UnpackString(dict, "color");
			this.preference = U.UnpackString(dict, "preference");
			this.personality = U.UnpackString(dict, "personality");
		}
	}
}
