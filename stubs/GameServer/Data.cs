// Stand-in for the game server's data (made up for the stand-in, in the shapes the client reads): master data for the bundles, news, LOV products, gifts, game settings and the stage actions of a date, all in this one file.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class Data
	{
		// ---- game settings (getGameMaster, checkVersion, new members) ----

		// LOV a message costs and LOV a date costs (a date's length: Options.DateTimeSeconds).
		public const int SpeakLOV = 10;
		public const int DateLOV = 100;

		// App versions as the client counts them (1.2.3 → 10203); the client is 1.0.0.
		public const int LatestAppVersion = 10000;
		public const int DefaultRequiredAppVersion = 10000;

		// The resource version: CoreMasterSetting.ResourceVersion, checkVersion's
		// lastestResourceVersion and the manifest's Version.
		public const int ResourceVersion = 1;

		// What a new member starts with.
		public const int StartFreeLov = 100;

		// Caps the client also checks (VIP.CanObtainItem, cGiftPopup).
		public const int MaxItemCount = 99;
		public const int MaxFreeLov = 999999999;

		// Member ids handed to players start here (characters have their own, below).
		public const int FirstPlayerMemberId = 100001;

		// ---- characters (CharMasterSetting; ids as cVIPPrologue's CID_* constants) ----

		public sealed class Character
		{
			public int CharId;
			public int MemberId;
			public string Name;
			// Short name used in file names.
			public string Key;
			public float[] BackColor;
			public float[] FrontColor;
			public string HomeIconPath { get { return "core:icon/home_" + Key; } }
			public string TalkIconPath { get { return "core:icon/talk_" + Key; } }
			public string ProfilePrefabPath { get { return "charprof:profile/profile_" + Key; } }
			// The stand picture a date shows (an ADV character prefab, a placeholder from Scripts.cs).
			public string StandPath { get { return "adv:character/" + Key; } }
		}

		public static readonly Character[] Characters =
		{
			new Character { CharId = 1, MemberId = 10001, Name = "園崎るる", Key = "sonozaki", BackColor = new[] { 1f, 0.93f, 0.95f, 1f }, FrontColor = new[] { 0.93f, 0.45f, 0.6f, 1f } },
			new Character { CharId = 2, MemberId = 10002, Name = "浅倉彩花", Key = "asakura", BackColor = new[] { 0.93f, 0.96f, 1f, 1f }, FrontColor = new[] { 0.35f, 0.55f, 0.9f, 1f } },
			new Character { CharId = 3, MemberId = 10003, Name = "望月りんね", Key = "mochizuki", BackColor = new[] { 0.95f, 0.93f, 1f, 1f }, FrontColor = new[] { 0.6f, 0.45f, 0.85f, 1f } },
			new Character { CharId = 4, MemberId = 10004, Name = "芹沢ゆりあ", Key = "sera", BackColor = new[] { 0.94f, 1f, 0.94f, 1f }, FrontColor = new[] { 0.35f, 0.7f, 0.45f, 1f } },
			new Character { CharId = 5, MemberId = 10005, Name = "想桜すみれ", Key = "ousaka", BackColor = new[] { 1f, 0.97f, 0.9f, 1f }, FrontColor = new[] { 0.9f, 0.6f, 0.3f, 1f } },
		};

		// ---- CoreMasterSetting ----

		public const bool IAPDisabled = false;
		public const bool EpisodeDisabled = false;
		// No follow links: the stand-in has no address outside this machine to send a player to.
		public const bool TwitterDisabled = true;

		// When the voice-mails of Sera, Ousaka and Sonozaki unlock: LOV used, hour of the day.
		public static readonly int[] SeraUnlock = { 100, 12 };
		public static readonly int[] OusakaUnlock = { 200, 18 };
		public static readonly int[] SonozakiUnlock = { 300, 21 };

		// ---- stamps (StampMasterSetting) ----

		public sealed class Stamp
		{
			public int StampId;
			public string Name;
			public bool PlayerDisabled;
			public string FilePath { get { return string.Format("core:stamp/stamp_{0:00}", StampId); } }
			public string FilePathOfChar { get { return string.Format("core:stamp/stamp_char_{0:00}", StampId); } }
		}

		public static readonly Stamp[] Stamps =
		{
			new Stamp { StampId = 1, Name = "OK" },
			new Stamp { StampId = 2, Name = "ありがとう" },
			new Stamp { StampId = 3, Name = "おやすみ" },
			// Only the characters send this one.
			new Stamp { StampId = 4, Name = "ハート", PlayerDisabled = true },
		};

		// ---- items (ItemMasterSetting; shop state 0 Sale, 1 DisplayOnly, 2 Hidden) ----

		public const int ShopSale = 0, ShopDisplayOnly = 1, ShopHidden = 2;

		public sealed class Item
		{
			public int ItemId;
			public string Name;
			public string Description;
			public int Price;
			public int ShopStatus;
			public int OrderIndex;
			public string IconPath { get { return string.Format("core:item/item_{0:00}", ItemId); } }
		}

		public static readonly Item[] Items =
		{
			new Item { ItemId = 1, Name = "バラの花", Description = "一輪のバラ。", Price = 30, ShopStatus = ShopSale, OrderIndex = 1 },
			new Item { ItemId = 2, Name = "クマのぬいぐるみ", Description = "ふわふわのぬいぐるみ。", Price = 80, ShopStatus = ShopSale, OrderIndex = 2 },
			new Item { ItemId = 3, Name = "ネックレス", Description = "近日発売。", Price = 300, ShopStatus = ShopDisplayOnly, OrderIndex = 3 },
			// Given only as a gift.
			new Item { ItemId = 4, Name = "手紙", Description = "特別な手紙。", Price = 0, ShopStatus = ShopHidden, OrderIndex = 4 },
		};

		public static Item ItemById(int itemId)
		{
			return Array.Find(Items, i => i.ItemId == itemId);
		}

		// ---- date places (BackgroundMasterSetting) ----

		public sealed class Background
		{
			public string Name;
			public string ResourcePath;
		}

		public static readonly Background[] Backgrounds =
		{
			new Background { Name = "公園", ResourcePath = "adv:background/bg_park" },
			new Background { Name = "カフェ", ResourcePath = "adv:background/bg_cafe" },
			new Background { Name = "水族館", ResourcePath = "adv:background/bg_aquarium" },
		};

		// ---- a date's stage (pushed by Talk.cs) ----

		// What the character does on the stage during a date: after each answer she gives to a
		// message sent while the date runs, the next step goes to the client ("action" for one,
		// "actions" for several), each action as the client's SocketActionCommand reads it: the
		// command, then its arguments as name, value pairs (times in seconds). The last step's
		// scenario (a script of the adv bundle) plays as an adventure that comes back to Talk.
		const string DateObject = "adv:object/heart";

		public static readonly object[][][] DateSteps =
		{
			new[]
			{
				new object[] { "playBgm", "filename", "adv:sound/bgm_date" },
				new object[] { "showObject", "filename", DateObject, "x", 360, "y", 900, "rotation", 0, "scale", 1f, "priority", 5 },
				new object[] { "showEffect", "type", "splashHeart" },
				new object[] { "playSe", "filename", "adv:sound/se_chime" },
			},
			new[]
			{
				new object[] { "setFace", "faceNumber", 2 },
				new object[] { "moveObjectTo", "filename", DateObject, "x", 360, "y", 700, "time", 0.5f },
			},
			new[]
			{
				new object[] { "rotateObjectTo", "filename", DateObject, "rotation", 30, "time", 0.5f },
				new object[] { "scaleObjectTo", "filename", DateObject, "scale", 1.5f, "time", 0.5f },
				new object[] { "removeEffect", "type", "splashHeart" },
				new object[] { "showEffect", "type", "laughSign" },
			},
			new[]
			{
				new object[] { "removeObject", "filename", DateObject },
				new object[] { "stopBgm" },
			},
			new[] { new object[] { "startScenario", "filename", "adv:date/date_memory.vipscript.bytes" } },
		};

		// ---- episodes (EpisodeMasterSetting; scripts come in the "adv" bundle) ----

		public sealed class Episode
		{
			public string Title;
			public int CharId;
			public int Number;
			// Opens when the script variable reaches the value; none: open from the start.
			public string OpenVarName = "";
			public int OpenVarValue;
			// cADVController.MessageWindowType: 0 Adventure, 1 Novel.
			public int MessageType = 1;
			public string ScriptPath
			{
				get { return string.Format("adv:episode/ep_{0}_{1:00}.vipscript.bytes", Array.Find(Characters, c => c.CharId == CharId).Key, Number); }
			}
		}

		public static readonly Episode[] Episodes = MakeEpisodes();

		static Episode[] MakeEpisodes()
		{
			var list = new List<Episode>();
			foreach (Character c in Characters)
			{
				list.Add(new Episode { Title = "はじめまして", CharId = c.CharId, Number = 1 });
				list.Add(new Episode { Title = "ふたりの約束", CharId = c.CharId, Number = 2, OpenVarName = "@ep_" + c.Key + "_02", OpenVarValue = 1 });
			}
			return list.ToArray();
		}

		// ---- LOV products (getLOVMaster) ----

		public sealed class Product
		{
			public string IapItemId;
			public int LovCount;
			public string Title;
			// Written with thousands separators, as the client shows it.
			public string Price;
		}

		public static readonly Product[] Products =
		{
			new Product { IapItemId = "lov_120", LovCount = 120, Title = "LOV 120", Price = "120" },
			new Product { IapItemId = "lov_650", LovCount = 650, Title = "LOV 650", Price = "600" },
			new Product { IapItemId = "lov_1400", LovCount = 1400, Title = "LOV 1,400", Price = "1,200" },
			new Product { IapItemId = "lov_3800", LovCount = 3800, Title = "LOV 3,800", Price = "3,000" },
		};

		// ---- news (getNews: type 1 public, 2 private to one member) ----

		public sealed class NewsText
		{
			public string Subject;
			public string Body;
			// Days before the server started (public news).
			public int DaysAgo;
		}

		// Public news, oldest first (ids 1, 2, 3 ...).
		public static readonly NewsText[] PublicNews =
		{
			new NewsText { Subject = "サービス開始のお知らせ", Body = "本日よりサービスを開始しました。", DaysAgo = 30 },
			new NewsText { Subject = "メンテナンスのお知らせ", Body = "メンテナンスは終了しました。", DaysAgo = 10 },
			new NewsText { Subject = "新しいスタンプ", Body = "新しいスタンプが使えるようになりました。", DaysAgo = 2 },
		};

		// The private news a new member gets.
		public static readonly NewsText[] WelcomeNews =
		{
			new NewsText { Subject = "ご登録ありがとうございます", Body = "プレゼントボックスに贈り物が届いています。" },
		};

		// ---- gifts a new member gets (type 1 free LOV, 2 item) ----

		public sealed class GiftTemplate
		{
			public int Type;
			public int ItemId;
			public int Count;
			public string Text;
			public int ValidDays;
		}

		public const int GiftFreeLov = 1, GiftItem = 2;

		public static readonly GiftTemplate[] WelcomeGifts =
		{
			new GiftTemplate { Type = GiftFreeLov, Count = 300, Text = "登録記念のLOV", ValidDays = 30 },
			new GiftTemplate { Type = GiftItem, ItemId = 1, Count = 3, Text = "登録記念のバラ", ValidDays = 30 },
			new GiftTemplate { Type = GiftItem, ItemId = 4, Count = 1, Text = "特別な手紙", ValidDays = 7 },
		};
	}
}
