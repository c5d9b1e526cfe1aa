/*
 * One chat message: its long ID, sender and recipient member IDs, type code, stamp and present
 * item IDs, time, body, read flag and sender mode. PackValue emits ten entries, converting date
 * through VIPNetworkHelper.ToString. UnpackValue reads the same ten keys, using U.UnpackLong only
 * for messageId and U.UnpackDateTime for date. ResGetMessage, ResGetUnreadMessage and TalkHead
 * nest this type.
 */
using System.Collections.Generic;
using System;

namespace VIPNetworkAPI
{
	public class Message : APIObject
	{
		public const string Name = "Message";
		
		//メッセージID
		public long messageId;
		
		//送信元会話member_id
		public int fromMemberId;
		
		//送信先会話member_id
		public int toMemberId;
		
		//メッセージタイプ(通常:1001/音声:1002/スタンプ:1003/プレゼント:1004)
		public int type;
		
		//スタンプID
		public int stampId;
		
		//プレゼントアイテムID
		public int presentItemId;
		
		//会話日時
		public DateTime date = Const.DefaultTime;
		
		//メッセージ本文
		public string body = string.Empty;
		
		//既読フラグ (0:未読/1:既読)
		public int readFlg;
		
		//送信者モード 0:ユーザー返信/1:さくら返信/2:さくら自動返信
		public int mode;
		
		public Message()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("messageId", this.messageId);
			dict.Add("date", VIPNetworkHelper.ToString(this.date));
			dict.Add("fromMemberId", this.fromMemberId);
			dict.Add("toMemberId", this.toMemberId);
			dict.Add("type", this.type);
			dict.Add("body", this.body);
			dict.Add("stampId", this.stampId);
			dict.Add("presentItemId", this.presentItemId);
			dict.Add("readFlg", this.readFlg);
			dict.Add("mode", this.mode);
			
			return dict;
		}
		
		/// <summary>
		/// Every field is overwritten, so a reused Message instance keeps nothing from its earlier
		/// contents.
		/// </summary>
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.messageId = U.UnpackLong(dict, "messageId");
			this.date = U.UnpackDateTime(dict, "date");
			this.fromMemberId = U.UnpackInt(dict, "fromMemberId");
			this.toMemberId = U.UnpackInt(dict, "toMemberId");
			this.type = U.UnpackInt(dict, "type");
			this.body = U.UnpackString(dict, "body");
			this.stampId = U.UnpackInt(dict, "stampId");
			this.presentItemId = U.UnpackInt(dict, "presentItemId");
			this.readFlg = U.UnpackInt(dict, "readFlg");
			this.mode = U.UnpackInt(dict, "mode");
		}
	}
}
