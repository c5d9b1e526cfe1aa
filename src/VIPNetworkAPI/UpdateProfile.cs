/*
 * Profile update request with the same nine fields and keys as Profile: nickname, birthday,
 * birthday mask and six descriptive strings. PackValue writes the birthday through
 * VIPNetworkHelper.ToString and the rest as plain strings. UnpackValue reads all nine back, the
 * birthday with U.UnpackDateTime. Profile packs the same keys, so the two dictionaries have
 * identical shapes.
 */
using System.Collections.Generic;
using System;

namespace VIPNetworkAPI
{
	public class UpdateProfile : APIObject
	{
		public const string Name = "updateProfile";
		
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
		
		public UpdateProfile()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			// All nine Add calls use distinct keys, since Dictionary.Add throws on a repeated key.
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
