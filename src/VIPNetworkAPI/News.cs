/*
 * One news entry with id, type, date, subject and read flag. The date travels as text made by
 * VIPNetworkHelper.ToString and is read back through U.UnpackDateTime, which uses
 * VIPNetworkHelper.ToDateTime.
 */
using System;
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class News : APIObject
	{
		public const string Name = "News";

		public int newsId;

		public int type;

		/// <summary>
		/// Starts at the zero-tick Const.DefaultTime, which UnpackDateTime also returns when the
		/// date is missing or unreadable.
		/// </summary>
		public DateTime date = Const.DefaultTime;

		public string subject = string.Empty;

		public int readFlg;

		public string GetName()
		{
			return "News";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("newsId", newsId);
			dictionary.Add("type", type);
			dictionary.Add("date", VIPNetworkHelper.ToString(date));
			dictionary.Add("subject", subject);
			dictionary.Add("readFlg", readFlg);
			return dictionary;
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
			newsId = U.UnpackInt(dict, "newsId");
			type = U.UnpackInt(dict, "type");
			date = U.UnpackDateTime(dict, "date");
			subject = U.UnpackString(dict, "subject");
			readFlg = U.UnpackInt(dict, "readFlg");
		}
	}
}
