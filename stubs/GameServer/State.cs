// Stand-in for the game server's store (written fresh for the stand-in): members, sessions, LOV, items, messages, gifts, news, contacts and each character's talk and date state, in memory and kept in a JSON file (--state) across starts; shared by the HTTP API and the socket endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
	// Dates go on the wire as UTC strings "yyyy-MM-ddTHH:mm:ssZ".
	public static class Wire
	{
		public static string Date(DateTime utc) { return utc.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"); }
		public static readonly string NoDate = Date(new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		// A message's date keeps its milliseconds: the talk screen orders messages by date, so
		// messages sent within one second keep their order.
		public static string MessageDate(DateTime utc) { return utc.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"); }
	}

	public sealed class Lov
	{
		public int Free;
		public int Payed;
		// LOV spent so far.
		public int Used;
		public int Total { get { return Free + Payed; } }

		// Free LOV first, then paid (the client's LOVCount.ReduceLOV); false when short.
		public bool Reduce(int count)
		{
			if (count < 0 || Total < count) return false;
			int fromFree = Math.Min(Free, count);
			Free -= fromFree;
			Payed -= count - fromFree;
			Used += count;
			return true;
		}

		public Dictionary<string, object> ToMap() { return new Dictionary<string, object> { ["free"] = Free, ["payed"] = Payed, ["used"] = Used }; }
	}

	public sealed class Message
	{
		public long MessageId;
		public DateTime Date;
		public int FromMemberId;
		public int ToMemberId;
		// 1 text, 3 stamp, 4 present.
		public int Type = 1;
		public string Body = "";
		public int StampId;
		public int PresentItemId;
		public int ReadFlg;
		// 1 normal, 2 during a date.
		public int Mode = 1;

		public Dictionary<string, object> ToMap()
		{
			return new Dictionary<string, object>
			{
				["messageId"] = MessageId, ["date"] = Wire.MessageDate(Date), ["fromMemberId"] = FromMemberId, ["toMemberId"] = ToMemberId,
				["type"] = Type, ["body"] = Body, ["stampId"] = StampId, ["presentItemId"] = PresentItemId, ["readFlg"] = ReadFlg, ["mode"] = Mode,
			};
		}
	}

	public sealed class StageObject
	{
		public string Filename = "";
		public int X, Y, Rotation, Priority;
		public float Scale = 1f;

		public Dictionary<string, object> ToMap()
		{
			return new Dictionary<string, object> { ["filename"] = Filename, ["x"] = X, ["y"] = Y, ["rotation"] = Rotation, ["scale"] = Scale, ["priority"] = Priority };
		}
	}

	// A member's talk with one character: messages, closeness, the event stage and the date.
	public sealed class CharState
	{
		public int CharMemberId;
		public readonly List<Message> Messages = new List<Message>();
		// Closeness per UTC day.
		public readonly SortedDictionary<DateTime, int> Closeness = new SortedDictionary<DateTime, int>();

		// The event stage the talk screen shows (getEventTalkState).
		public string Background = "", Character = "", Bgm = "", Scenario = "", Still = "";
		public int Face;
		public readonly List<string> Effects = new List<string>();
		public readonly List<StageObject> Objects = new List<StageObject>();

		// Date: state 1 NoDate, 2 Requested, 3 AskStart, 4 DateNow, 5 AskContinue; invite type 1
		// (the player asked); the place chosen in requestDate; when the date time runs out.
		public int DateState = 1;
		public int DateInviteType;
		public string DateBackground = "";
		public DateTime DateEndsAt;
		// The next of Data.DateSteps to push during the date.
		public int DateStep;

		public int DateRemainTime(DateTime now)
		{
			if (DateState != 4 && DateState != 5) return 0;
			return Math.Max(0, (int)Math.Ceiling((DateEndsAt - now).TotalSeconds));
		}

		public void ClearStage()
		{
			Background = Character = Bgm = Scenario = Still = "";
			Face = 0;
			Effects.Clear();
			Objects.Clear();
		}

		// Keeps a stage action the server sends (Api.Action) as the client's cTalkEventController
		// shows it, for getEventTalkState.
		public void Apply(Dictionary<string, object> action)
		{
			string file = Api.Str(action, "filename"), type = Api.Str(action, "type");
			StageObject obj = Objects.Find(o => o.Filename == file) ?? new StageObject();
			switch (Api.Str(action, "command"))
			{
				case "resetScene": ClearStage(); break;
				case "showBackground": Background = file; break;
				case "showCharacter": Character = file; Face = Api.Int(action, "faceNumber"); break;
				case "setFace": Face = Api.Int(action, "faceNumber"); break;
				case "playBgm": Bgm = file; break;
				case "stopBgm": Bgm = ""; break;
				case "showEffect": if (!Effects.Contains(type)) Effects.Add(type); break;
				case "removeEffect": Effects.Remove(type); break;
				case "showObject":
					Objects.Remove(obj);
					Objects.Add(new StageObject { Filename = file, X = Api.Int(action, "x"), Y = Api.Int(action, "y"), Rotation = Api.Int(action, "rotation"), Scale = Convert.ToSingle(action["scale"]), Priority = Api.Int(action, "priority") });
					break;
				case "removeObject": Objects.Remove(obj); break;
				case "moveObjectTo": obj.X = Api.Int(action, "x"); obj.Y = Api.Int(action, "y"); break;
				case "rotateObjectTo": obj.Rotation = Api.Int(action, "rotation"); break;
				case "scaleObjectTo": obj.Scale = Convert.ToSingle(action["scale"]); break;
				case "startScenario": Scenario = file; break;
			}
		}
	}

	public sealed class Variable
	{
		public string Name = "";
		// 1 int, 2 string.
		public int Type = 1;
		public int IntValue;
		public string StringValue = "";
	}

	public sealed class Gift
	{
		public long GiftId;
		public int Type;
		public int ItemId;
		public int Count;
		public DateTime Date;
		public DateTime LimitDate;
		public string Text = "";
	}

	public sealed class News
	{
		public int NewsId;
		public int Type;
		public DateTime Date;
		public string Subject = "";
		public string Body = "";
	}

	public sealed class Contact
	{
		public long ContactId;
		// 1 the member's contact, 2 an answer (none are written by the stand-in).
		public int Type = 1;
		public DateTime Date;
		public string Subject = "";
		public string Body = "";
		public string Device = "";
		public int ReadFlg;
	}

	public sealed class Member
	{
		public int Id;
		public string RandKey;
		public DateTime Created;
		public readonly Lov Lov = new Lov();
		// itemId → count.
		public readonly SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
		// The nine profile keys as the client sends them (birthday as a date string).
		public readonly Dictionary<string, string> Profile = NewProfile();
		public readonly Dictionary<string, Variable> Variables = new Dictionary<string, Variable>();
		public readonly List<Gift> Gifts = new List<Gift>();
		public readonly List<News> PrivateNews = new List<News>();
		// (type, newsId) of the news whose detail the member has read.
		public readonly HashSet<(int, int)> ReadNews = new HashSet<(int, int)>();
		public readonly List<Contact> Contacts = new List<Contact>();
		// charMemberId → state, one per character.
		public readonly Dictionary<int, CharState> Chars = new Dictionary<int, CharState>();
		public string TransferCode;
		// The socket keys of the last getSocketKey (checked by the socket endpoint).
		public string ConnectKey, SocketPostKey;

		public static readonly string[] ProfileKeys = { "name", "birthday", "birthdayMask", "prefecture", "food", "hobby", "color", "preference", "personality" };

		static Dictionary<string, string> NewProfile()
		{
			var p = ProfileKeys.ToDictionary(k => k, k => "");
			p["birthday"] = Wire.NoDate;
			return p;
		}

		public int ItemCount(int itemId) { return Items.TryGetValue(itemId, out int n) ? n : 0; }
	}

	public sealed class GameState
	{
		// Every handler (HTTP or socket) holds this lock while it reads or changes the state.
		public readonly object Sync = new object();

		public readonly Dictionary<int, Member> Members = new Dictionary<int, Member>();
		readonly Dictionary<string, int> m_Sessions = new Dictionary<string, int>();
		readonly Dictionary<string, int> m_TransferCodes = new Dictionary<string, int>();
		public readonly List<News> PublicNews = new List<News>();

		int m_NextMemberId = Data.FirstPlayerMemberId;
		long m_NextMessageId = 1, m_NextGiftId = 1, m_NextContactId = 1;
		int m_NextPrivateNewsId = 1;
		// The state file as last written.
		string m_Saved;

		public GameState(DateTime now)
		{
			for (int i = 0; i < Data.PublicNews.Length; i++)
			{
				Data.NewsText n = Data.PublicNews[i];
				PublicNews.Add(new News { NewsId = i + 1, Type = 1, Date = now.Date.AddDays(-n.DaysAgo).AddHours(12), Subject = n.Subject, Body = n.Body });
			}
		}

		// ---- the state file: the members (with their talks and dates), the transfer codes and the
		// next ids; sessions end with the server ----

		sealed class Saved
		{
			public Dictionary<int, Member> Members;
			public Dictionary<string, int> TransferCodes;
			public long[] NextIds;
		}

		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
		{
			IncludeFields = true, IgnoreReadOnlyProperties = true, WriteIndented = true,
			PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
			Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		public void Load(string file)
		{
			m_Saved = File.ReadAllText(file);
			Saved s = JsonSerializer.Deserialize<Saved>(m_Saved, s_Json);
			foreach (var m in s.Members) Members[m.Key] = m.Value;
			foreach (var c in s.TransferCodes) m_TransferCodes[c.Key] = c.Value;
			m_NextMemberId = (int)s.NextIds[0];
			m_NextPrivateNewsId = (int)s.NextIds[1];
			m_NextMessageId = s.NextIds[2];
			m_NextGiftId = s.NextIds[3];
			m_NextContactId = s.NextIds[4];
		}

		// Writes the file when the state changed since it was last written (the caller holds Sync).
		public void Save(string file)
		{
			string json = JsonSerializer.Serialize(new Saved
			{
				Members = Members, TransferCodes = m_TransferCodes,
				NextIds = new[] { m_NextMemberId, m_NextPrivateNewsId, m_NextMessageId, m_NextGiftId, m_NextContactId },
			}, s_Json);
			if (json == m_Saved) return;
			File.WriteAllText(file + ".tmp", json);
			File.Move(file + ".tmp", file, true);
			m_Saved = json;
		}

		// ---- members and sessions ----

		public Member CreateMember(DateTime now)
		{
			var m = new Member { Id = m_NextMemberId++, RandKey = Crypto.RandomHex(16), Created = now };
			m.Lov.Free = Data.StartFreeLov;
			foreach (Data.Character c in Data.Characters) m.Chars[c.MemberId] = new CharState { CharMemberId = c.MemberId };
			foreach (Data.NewsText n in Data.WelcomeNews)
				m.PrivateNews.Add(new News { NewsId = m_NextPrivateNewsId++, Type = 2, Date = now, Subject = n.Subject, Body = n.Body });
			foreach (Data.GiftTemplate g in Data.WelcomeGifts)
				m.Gifts.Add(new Gift { GiftId = m_NextGiftId++, Type = g.Type, ItemId = g.ItemId, Count = g.Count, Date = now, LimitDate = now.AddDays(g.ValidDays), Text = g.Text });
			Members[m.Id] = m;
			return m;
		}

		public long NextContactId() { return m_NextContactId++; }

		public Member FindMember(int memberId) { return Members.TryGetValue(memberId, out Member m) ? m : null; }

		public string NewSession(Member m)
		{
			string id = Crypto.RandomHex(16);
			m_Sessions[id] = m.Id;
			return id;
		}

		public Member MemberOfSession(string sessionId)
		{
			return sessionId != null && m_Sessions.TryGetValue(sessionId, out int id) ? FindMember(id) : null;
		}

		// A member's transfer code, made on first use; renew replaces it.
		public string TransferCode(Member m, bool renew)
		{
			if (m.TransferCode != null && !renew) return m.TransferCode;
			if (m.TransferCode != null) m_TransferCodes.Remove(m.TransferCode);
			string code;
			do code = Crypto.RandomCode(10); while (m_TransferCodes.ContainsKey(code));
			m.TransferCode = code;
			m_TransferCodes[code] = m.Id;
			return code;
		}

		// The member a transfer code names; the code is used up.
		public Member UseTransferCode(string code)
		{
			if (code == null || !m_TransferCodes.TryGetValue(code.Trim().ToUpperInvariant(), out int id)) return null;
			Member m = FindMember(id);
			m_TransferCodes.Remove(m.TransferCode);
			m.TransferCode = null;
			return m;
		}

		// ---- news ----

		// The news a member (or, with null, anyone before login) sees, newest first.
		public List<News> NewsFor(Member m)
		{
			IEnumerable<News> all = PublicNews;
			if (m != null) all = all.Concat(m.PrivateNews);
			return all.OrderByDescending(n => n.Date).ThenByDescending(n => n.NewsId).ToList();
		}

		public static int ReadFlg(Member m, News n) { return m != null && m.ReadNews.Contains((n.Type, n.NewsId)) ? 1 : 0; }

		// ---- messages and closeness (written by the socket endpoint) ----

		public Message AddMessage(Member m, CharState cs, bool fromCharacter, int type, string body, int stampId, int presentItemId, int mode, DateTime now)
		{
			var msg = new Message
			{
				MessageId = m_NextMessageId++, Date = now,
				FromMemberId = fromCharacter ? cs.CharMemberId : m.Id, ToMemberId = fromCharacter ? m.Id : cs.CharMemberId,
				Type = type, Body = body ?? "", StampId = stampId, PresentItemId = presentItemId, Mode = mode,
				// The member's own messages count as read.
				ReadFlg = fromCharacter ? 0 : 1,
			};
			cs.Messages.Add(msg);
			return msg;
		}

		// The character's messages the member has not read.
		public static IEnumerable<Message> Unread(CharState cs) { return cs.Messages.Where(n => n.FromMemberId == cs.CharMemberId && n.ReadFlg == 0); }
		public static int UnreadCount(CharState cs) { return Unread(cs).Count(); }

		// The member's messages of those ids are read (didReadMessage, resMessageTo/resStampTo).
		public static void MarkRead(Member m, ICollection<long> ids)
		{
			foreach (CharState cs in m.Chars.Values)
				foreach (Message n in cs.Messages)
					if (ids.Contains(n.MessageId) && n.ToMemberId == m.Id) n.ReadFlg = 1;
		}

		public static void AddCloseness(CharState cs, int amount, DateTime now)
		{
			cs.Closeness.TryGetValue(now.Date, out int v);
			cs.Closeness[now.Date] = v + amount;
		}

		// One value per day from the member's first day (at most six days), newest first.
		public static List<int> ClosenessDays(Member m, CharState cs, DateTime now)
		{
			var list = new List<int>();
			for (DateTime day = now.Date; list.Count < 6 && day >= m.Created.Date; day = day.AddDays(-1))
				list.Add(cs.Closeness.TryGetValue(day, out int v) ? v : 0);
			return list;
		}

		// ---- dates (the moves are in Api.cs and Talk.MoveDate) ----

		public static void ExitDate(CharState cs)
		{
			if (cs.DateState == 4 || cs.DateState == 5) cs.ClearStage();
			cs.DateState = 1;
			cs.DateInviteType = 0;
			cs.DateBackground = "";
		}
	}
}
