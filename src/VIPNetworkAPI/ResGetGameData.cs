/*
 * Response bundling several sections: a key list, a Lov object, held items, the profile, gift and
 * news counters, the newest news ID, closeness per character, game variables, talk heads and an
 * unread contact count. PackValue turns each nested object into its own dictionary and each object
 * list into a list of dictionaries via ConvertAll, giving a tree of dictionaries, lists and plain
 * values. UnpackValue rebuilds that tree through U.UnpackObject and U.UnpackObjectArray, then
 * resets keys from the incoming dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace VIPNetworkAPI
{
	public class ResGetGameData : APIObject
	{
		public const string Name = "resGetGameData";
		
		/// <summary>
		/// After UnpackValue, this lists the keys of the dictionary that was unpacked, not the
		/// "keys" entry inside it.
		/// </summary>
		public List<string> keys =
			new List<string>();
		
		public Lov lov =
			new Lov();
		
		//アイテムリスト
		public List<ItemStock> itemList =
			new List<ItemStock>();
		
		//プロフィール
		public Profile profile =
			new Profile();
		
		//ギフト数
		public int giftCount;
		
		//ギフトID
		public long newestGiftId;
		
		//未読お知らせ数
		public int unreadNewsCount;
		
		//最新news_id
		public NewestNewsId newestNewsId =
			new NewestNewsId();
		
		//会話の親密度
		public List<Closeness> closeness =
			new List<Closeness>();
		
		//ゲーム変数
		public List<Variable> variables =
			new List<Variable>();
		
		//会話リスト
		public List<TalkHead> talkList =
			new List<TalkHead>();
		
		//未読電話数
		public int unreadContactCount;
		
		public ResGetGameData()
		{
		}
		
		public string GetName()
		{
			return Name;
		}
		
		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict.Add("keys", this.keys);
			dict.Add("lov", this.lov.PackValue());
			// ConvertAll builds a new list with one dictionary per ItemStock, in the same order.
			dict.Add("itemList", this.itemList.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			dict.Add("profile", this.profile.PackValue());
			dict.Add("giftCount", this.giftCount);
			dict.Add("newestGiftId", this.newestGiftId);
			dict.Add("unreadNewsCount", this.unreadNewsCount);
			dict.Add("newestNewsId", this.newestNewsId.PackValue());
			dict.Add("closeness", this.closeness.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			dict.Add("variables", this.variables.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			dict.Add("talkList", this.talkList.ConvertAll<Dictionary<string, object>>(n => n.PackValue()));
			dict.Add("unreadContactCount", this.unreadContactCount);
			
			return dict;
		}
		
		public void UnpackValue(Dictionary<string, object> dict)
		{
			this.keys = U.UnpackStringArray(dict, "keys");
			this.lov = U.UnpackObject<Lov>(dict, "lov");
			this.itemList = U.UnpackObjectArray<ItemStock>(dict, "itemList");
			this.profile = U.UnpackObject<Profile>(dict, "profile");
			this.giftCount = U.UnpackInt(dict, "giftCount");
			this.newestGiftId = U.UnpackLong(dict, "newestGiftId");
			this.unreadNewsCount = U.UnpackInt(dict, "unreadNewsCount");
			this.newestNewsId = U.UnpackObject<NewestNewsId>(dict, "newestNewsId");
			this.closeness = U.UnpackObjectArray<Closeness>(dict, "closeness");
			this.variables = U.UnpackObjectArray<Variable>(dict, "variables");
			this.talkList = U.UnpackObjectArray<TalkHead>(dict, "talkList");
			this.unreadContactCount = U.UnpackInt(dict, "unreadContactCount");
			// Runs last and replaces the list read from "keys" with every key name in the incoming
			// dictionary. For a dictionary made by PackValue, those are the twelve names written
			// above.
			this.keys = dict.Keys.ToList();
		}
	}
}
