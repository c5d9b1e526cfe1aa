// Stand-in for the game server's HTTP API (written fresh from the client's request and reply classes in src/VIPNetworkAPI): one handler per API, each computing its reply from the request and the shared state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	// The client's error codes (VIPNetworkAPI.ErrorCode).
	public static class ErrorCode
	{
		public const int Unknown = 0, InvalidSession = 100, UsedToken = 110, InvalidAccesskey = 120, InvalidApi = 200,
			InvalidRequest = 300, InvalidItemPrice = 310, Maintenance = 400, BadBytes = 500;
	}

	public sealed class ApiError : Exception
	{
		public readonly int Code;
		public ApiError(int code, string reason) : base(reason) { Code = code; }
	}

	public sealed class Api
	{
		delegate Dictionary<string, object> Handler(Call call);

		sealed class Entry
		{
			public string Reply;
			public bool NeedsSession;
			public Handler Run;
		}

		// One API call: the member (null before login), its fields and the time.
		sealed class Call
		{
			public Member M;
			public Dictionary<string, object> Req;
			public DateTime Now;
		}

		readonly GameState S;
		readonly Options O;
		readonly Dictionary<string, Entry> m_Apis = new Dictionary<string, Entry>();

		// Keys a request carries besides its calls.
		static readonly HashSet<string> s_ExtraKeys = new HashSet<string> { "sessionId", "token", "debug" };

		public Api(GameState state, Options options)
		{
			S = state;
			O = options;
			// Before login (no session needed): the start-up calls, the title's news and transfer.
			Add("getDomain", "resGetDomain", false, GetDomain);
			Add("checkVersion", "resCheckVersion", false, CheckVersion);
			Add("createMember", "resCreateMember", false, CreateMember);
			Add("login", "resLogin", false, Login);
			Add("transferMember", "resTransferMember", false, TransferMember);
			Add("getNews", "resGetNews", false, GetNews);
			Add("getNewsDetail", "resGetNewsDetail", false, GetNewsDetail);
			// After login.
			Add("getTransferCode", "resGetTransferCode", true, c => new Dictionary<string, object> { ["transferCode"] = S.TransferCode(c.M, false) });
			Add("renewTransferCode", "resRenewTransferCode", true, c => new Dictionary<string, object> { ["transferCode"] = S.TransferCode(c.M, true) });
			Add("getLOVMaster", "resGetLOVMaster", true, GetLOVMaster);
			Add("iap", "resIap", true, Iap);
			Add("postContact", "resPostContact", true, PostContact);
			Add("getContacts", "resGetContacts", true, GetContacts);
			Add("getContactDetail", "resGetContactDetail", true, GetContactDetail);
			Add("getGameMaster", "resGetGameMaster", true, c => new Dictionary<string, object> { ["speakLOV"] = Data.SpeakLOV, ["dateLOV"] = Data.DateLOV, ["dateTime"] = O.DateTimeSeconds });
			Add("getGameData", "resGetGameData", true, GetGameData);
			Add("getGifts", "resGetGifts", true, GetGifts);
			Add("pullGifts", "resPullGifts", true, PullGifts);
			Add("updateProfile", "resUpdateProfile", true, UpdateProfile);
			Add("buyItem", "resBuyItem", true, BuyItem);
			Add("updateVariables", "resUpdateVariables", true, UpdateVariables);
			Add("getSocketKey", "resGetSocketKey", true, GetSocketKey);
			Add("getUnreadMessage", "resGetUnreadMessage", true, GetUnreadMessage);
			Add("getMessage", "resGetMessage", true, GetMessage);
			Add("didReadMessage", "resDidReadMessage", true, DidReadMessage);
			Add("getEventTalkState", "resGetEventTalkState", true, GetEventTalkState);
			Add("endOfScenario", "resEndOfScenario", true, c => EndOf(c, false));
			Add("endOfStill", "resEndOfStill", true, c => EndOf(c, true));
			Add("debugSetFreeLOV", "resDebugSetFreeLOV", true, DebugSetFreeLOV);
			Add("requestDate", "resRequestDate", true, RequestDate);
			Add("cancelRequestDate", "resCancelRequestDate", true, c => DateMove(c, 2));
			Add("refuseDate", "resRefuseDate", true, c => DateMove(c, 3));
			Add("playDate", "resPlayDate", true, PlayDate);
			Add("continueDate", "resContinueDate", true, ContinueDate);
			Add("exitDate", "resExitDate", true, ExitDate);
		}

		void Add(string name, string reply, bool needsSession, Handler run)
		{
			m_Apis[name] = new Entry { Reply = reply, NeedsSession = needsSession, Run = run };
		}

		//=================================
		// A request: /getDomain, /api/<name> or /api/multi
		//=================================

		// Decrypts the body, runs its calls and returns the encrypted reply; log tells what happened.
		public byte[] Handle(string name, byte[] body, out string log)
		{
			Dictionary<string, object> reply = Run(name, body, out log);
			return Crypto.EncryptBody(MsgPack.Pack(reply));
		}

		Dictionary<string, object> Run(string name, byte[] body, out string log)
		{
			Dictionary<string, object> req;
			try
			{
				req = MsgPack.Unpack(Crypto.DecryptBody(body)) as Dictionary<string, object>;
				if (req == null) throw new FormatException("not a map");
			}
			catch (Exception e)
			{
				// Any body that does not decrypt and unpack to a map.
				log = name + ": bad bytes (" + e.Message + ")";
				return ErrorMap(ErrorCode.BadBytes, "bad bytes");
			}

			// The calls: a multi request maps names to fields; a single one is the whole map.
			var calls = new List<KeyValuePair<string, Dictionary<string, object>>>();
			if (name == "multi")
			{
				foreach (var kv in req)
					if (!s_ExtraKeys.Contains(kv.Key) && kv.Value is Dictionary<string, object> fields) calls.Add(new KeyValuePair<string, Dictionary<string, object>>(kv.Key, fields));
			}
			else
			{
				if (!m_Apis.ContainsKey(name))
				{
					log = name + ": unknown api";
					return ErrorMap(ErrorCode.InvalidApi, "unknown api " + name);
				}
				calls.Add(new KeyValuePair<string, Dictionary<string, object>>(name, req));
			}
			// getGameData answers with the state after the batch's other calls (a purchase, a gift,
			// updated variables sent along with it).
			calls = calls.Where(c => c.Key != "getGameData").Concat(calls.Where(c => c.Key == "getGameData")).ToList();

			lock (S.Sync)
			{
				Member member = S.MemberOfSession(req.TryGetValue("sessionId", out object sid) ? sid as string : null);
				string who = member != null ? "member " + member.Id : "no member";
				if (member == null && calls.Any(c => m_Apis.TryGetValue(c.Key, out Entry e) && e.NeedsSession))
				{
					log = string.Join(", ", calls.Select(c => c.Key)) + " (" + who + "): invalid session";
					return ErrorMap(ErrorCode.InvalidSession, "invalid session");
				}

				var reply = new Dictionary<string, object>();
				var results = new List<string>();
				DateTime now = DateTime.UtcNow;
				foreach (var c in calls)
				{
					if (!m_Apis.TryGetValue(c.Key, out Entry entry))
					{
						reply[c.Key] = ErrorMap(ErrorCode.InvalidApi, "unknown api " + c.Key);
						results.Add(c.Key + " unknown api");
						continue;
					}
					try
					{
						Dictionary<string, object> fields = entry.Run(new Call { M = member, Req = c.Value, Now = now });
						reply[entry.Reply] = fields;
						results.Add(c.Key + " " + Summary(fields));
						// A login in the batch gives the member to the calls after it.
						if (c.Key == "login") member = S.FindMember(Int(c.Value, "memberId"));
					}
					catch (ApiError e)
					{
						reply[entry.Reply] = ErrorMap(e.Code, e.Message);
						results.Add(c.Key + " error " + e.Code + " " + e.Message);
					}
					catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
					{
						reply[entry.Reply] = ErrorMap(ErrorCode.InvalidRequest, e.Message);
						results.Add(c.Key + " error " + ErrorCode.InvalidRequest + " " + e.Message);
					}
					catch (Exception e)
					{
						// A fault of the stand-in: reported to the client as an unknown error.
						reply[entry.Reply] = ErrorMap(ErrorCode.Unknown, e.Message);
						results.Add(c.Key + " error " + ErrorCode.Unknown + " " + e);
					}
				}
				if (member != null) who = "member " + member.Id;
				log = "(" + who + ") " + string.Join(", ", results);
				S.Save(O.StateFile);
				return reply;
			}
		}

		internal static Dictionary<string, object> ErrorMap(int code, string reason)
		{
			return new Dictionary<string, object> { ["error"] = code, ["reason"] = reason ?? "", ["message"] = "" };
		}

		// A short look at a reply for the console: its status, or "ok".
		static string Summary(Dictionary<string, object> fields)
		{
			if (fields.TryGetValue("status", out object status)) return "status " + status.ToString().ToLowerInvariant();
			return "ok";
		}

		//=================================
		// Reading fields (integers may come as any integer type)
		//=================================

		internal static int Int(Dictionary<string, object> d, string key) { return d.TryGetValue(key, out object v) && v != null ? Convert.ToInt32(v) : 0; }
		internal static long Long(Dictionary<string, object> d, string key) { return d.TryGetValue(key, out object v) && v != null ? Convert.ToInt64(v) : 0L; }
		internal static string Str(Dictionary<string, object> d, string key) { return d.TryGetValue(key, out object v) && v != null ? Convert.ToString(v) : ""; }
		static List<object> List(Dictionary<string, object> d, string key) { return d.TryGetValue(key, out object v) && v is List<object> l ? l : new List<object>(); }

		static IEnumerable<T> Page<T>(IEnumerable<T> items, int limit, int offset)
		{
			items = items.Skip(Math.Max(0, offset));
			return limit > 0 ? items.Take(limit) : items;
		}

		CharState CharOf(Call c, string key)
		{
			int charMemberId = Int(c.Req, key);
			if (!c.M.Chars.TryGetValue(charMemberId, out CharState cs)) throw new ApiError(ErrorCode.InvalidRequest, "unknown character " + charMemberId);
			return cs;
		}

		//=================================
		// Start-up, account and transfer
		//=================================

		Dictionary<string, object> GetDomain(Call c)
		{
			return new Dictionary<string, object> { ["domain"] = O.BaseUrl, ["resourceDomain"] = O.BaseUrl + "resources/" };
		}

		Dictionary<string, object> CheckVersion(Call c)
		{
			return new Dictionary<string, object>
			{
				["lastestAppVersion"] = Math.Max(Data.LatestAppVersion, O.RequiredAppVersion),
				["lastestResourceVersion"] = Data.ResourceVersion,
				["requiredAppVersion"] = O.RequiredAppVersion,
				["message"] = "",
			};
		}

		Dictionary<string, object> CreateMember(Call c)
		{
			Member m = S.CreateMember(c.Now);
			return new Dictionary<string, object> { ["memberId"] = m.Id, ["randKey"] = m.RandKey };
		}

		Dictionary<string, object> Login(Call c)
		{
			Member m = S.FindMember(Int(c.Req, "memberId"));
			if (m == null || m.RandKey != Str(c.Req, "randKey")) throw new ApiError(ErrorCode.InvalidAccesskey, "wrong member id or key");
			return new Dictionary<string, object> { ["sessionId"] = S.NewSession(m) };
		}

		Dictionary<string, object> TransferMember(Call c)
		{
			Member m = S.UseTransferCode(Str(c.Req, "transferCode"));
			if (m == null) return new Dictionary<string, object> { ["memberId"] = 0, ["randKey"] = "", ["status"] = false };
			return new Dictionary<string, object> { ["memberId"] = m.Id, ["randKey"] = m.RandKey, ["status"] = true };
		}

		//=================================
		// News (before login: public news only, all unread)
		//=================================

		Dictionary<string, object> GetNews(Call c)
		{
			var types = new HashSet<int>(List(c.Req, "types").Select(n => Convert.ToInt32(n)));
			var items = Page(S.NewsFor(c.M).Where(n => types.Contains(n.Type)), Int(c.Req, "limit"), Int(c.Req, "offset"))
				.Select(n => (object)new Dictionary<string, object>
				{
					["newsId"] = n.NewsId, ["type"] = n.Type, ["date"] = Wire.Date(n.Date), ["subject"] = n.Subject, ["readFlg"] = GameState.ReadFlg(c.M, n),
				}).ToList();
			return new Dictionary<string, object> { ["items"] = items };
		}

		Dictionary<string, object> GetNewsDetail(Call c)
		{
			int id = Int(c.Req, "newsId"), type = Int(c.Req, "type");
			News n = S.NewsFor(c.M).Find(x => x.NewsId == id && x.Type == type);
			if (n == null) throw new ApiError(ErrorCode.InvalidRequest, "no news " + type + "/" + id);
			if (c.M != null) c.M.ReadNews.Add((n.Type, n.NewsId));
			return new Dictionary<string, object> { ["newsId"] = n.NewsId, ["type"] = n.Type, ["date"] = Wire.Date(n.Date), ["subject"] = n.Subject, ["body"] = n.Body };
		}

		//=================================
		// LOV products and purchases
		//=================================

		Dictionary<string, object> GetLOVMaster(Call c)
		{
			var items = Data.Products.Select(p => (object)new Dictionary<string, object>
			{
				["iapItemId"] = p.IapItemId, ["lovCount"] = p.LovCount, ["title"] = p.Title, ["price"] = p.Price,
			}).ToList();
			return new Dictionary<string, object> { ["items"] = items };
		}

		// 1 paid, 2 refused, 3 receipt already used. No receipt can be verified here, so every
		// purchase is refused: nothing is ever paid.
		Dictionary<string, object> Iap(Call c)
		{
			return new Dictionary<string, object> { ["status"] = 2 };
		}

		//=================================
		// Contacts
		//=================================

		Dictionary<string, object> PostContact(Call c)
		{
			string body = Str(c.Req, "body");
			if (body.Length == 0) return new Dictionary<string, object> { ["status"] = false };
			// The member wrote it, so it is read; answers (type 2) would come unread.
			c.M.Contacts.Add(new Contact { ContactId = S.NextContactId(), Type = 1, Date = c.Now, Subject = Str(c.Req, "subject"), Body = body, Device = Str(c.Req, "device"), ReadFlg = 1 });
			return new Dictionary<string, object> { ["status"] = true };
		}

		Dictionary<string, object> GetContacts(Call c)
		{
			var items = Page(c.M.Contacts.OrderByDescending(n => n.Date).ThenByDescending(n => n.ContactId), Int(c.Req, "limit"), Int(c.Req, "offset"))
				.Select(n => (object)new Dictionary<string, object>
				{
					["contactId"] = n.ContactId, ["type"] = n.Type, ["date"] = Wire.Date(n.Date), ["subject"] = n.Subject, ["readFlg"] = n.ReadFlg,
				}).ToList();
			return new Dictionary<string, object> { ["items"] = items };
		}

		Dictionary<string, object> GetContactDetail(Call c)
		{
			long id = Long(c.Req, "contactId");
			Contact n = c.M.Contacts.Find(x => x.ContactId == id);
			if (n == null) throw new ApiError(ErrorCode.InvalidRequest, "no contact " + id);
			n.ReadFlg = 1;
			return new Dictionary<string, object> { ["contactId"] = n.ContactId, ["type"] = n.Type, ["date"] = Wire.Date(n.Date), ["subject"] = n.Subject, ["body"] = n.Body };
		}

		//=================================
		// Game data: only the keys asked for
		//=================================

		Dictionary<string, object> GetGameData(Call c)
		{
			Member m = c.M;
			var reply = new Dictionary<string, object>();
			List<Gift> gifts = ValidGifts(m, c.Now);
			foreach (string key in List(c.Req, "requests").Select(n => Convert.ToString(n)))
			{
				switch (key)
				{
					case "lov": reply[key] = m.Lov.ToMap(); break;
					case "itemList":
						reply[key] = m.Items.Where(kv => kv.Value > 0).Select(kv => (object)new Dictionary<string, object> { ["itemId"] = kv.Key, ["count"] = kv.Value }).ToList();
						break;
					case "profile": reply[key] = m.Profile.ToDictionary(kv => kv.Key, kv => (object)kv.Value); break;
					case "giftCount": reply[key] = gifts.Count; break;
					case "newestGiftId": reply[key] = gifts.Count > 0 ? gifts.Max(g => g.GiftId) : 0L; break;
					case "unreadNewsCount": reply[key] = S.NewsFor(m).Count(n => GameState.ReadFlg(m, n) == 0); break;
					case "newestNewsId":
						News newest = S.NewsFor(m).FirstOrDefault();
						reply[key] = new Dictionary<string, object> { ["newsId"] = newest?.NewsId ?? 0, ["type"] = newest?.Type ?? 0 };
						break;
					case "closeness":
						reply[key] = m.Chars.Values.Select(cs => (object)new Dictionary<string, object>
						{
							["charMemberId"] = cs.CharMemberId, ["closeness"] = GameState.ClosenessDays(m, cs, c.Now),
						}).ToList();
						break;
					case "variables":
						reply[key] = m.Variables.Values.Select(v => (object)new Dictionary<string, object>
						{
							["name"] = v.Name, ["type"] = v.Type, ["intValue"] = v.IntValue, ["stringValue"] = v.StringValue,
						}).ToList();
						break;
					case "talkList":
						reply[key] = m.Chars.Values.Select(cs =>
						{
							var head = new Dictionary<string, object> { ["charMemberId"] = cs.CharMemberId, ["unreadCount"] = GameState.UnreadCount(cs) };
							// A talk without messages has no last message.
							if (cs.Messages.Count > 0) head["lastMessage"] = cs.Messages[cs.Messages.Count - 1].ToMap();
							return (object)head;
						}).ToList();
						break;
					case "unreadContactCount": reply[key] = m.Contacts.Count(n => n.ReadFlg == 0); break;
				}
			}
			return reply;
		}

		//=================================
		// Gifts
		//=================================

		static List<Gift> ValidGifts(Member m, DateTime now)
		{
			return m.Gifts.Where(g => g.LimitDate > now).OrderByDescending(g => g.Date).ThenByDescending(g => g.GiftId).ToList();
		}

		Dictionary<string, object> GetGifts(Call c)
		{
			var items = Page(ValidGifts(c.M, c.Now), Int(c.Req, "limit"), Int(c.Req, "offset"))
				.Select(g => (object)new Dictionary<string, object>
				{
					["giftId"] = g.GiftId, ["date"] = Wire.Date(g.Date), ["limitDate"] = Wire.Date(g.LimitDate),
					["type"] = g.Type, ["itemId"] = g.ItemId, ["count"] = g.Count, ["text"] = g.Text,
				}).ToList();
			return new Dictionary<string, object> { ["items"] = items };
		}

		// Adds each gift asked for to the member (free LOV or items) and removes it; a gift that is
		// gone, expired or over a cap is left out of received.
		Dictionary<string, object> PullGifts(Call c)
		{
			Member m = c.M;
			var received = new List<object>();
			foreach (long id in List(c.Req, "requests").Select(n => Convert.ToInt64(n)))
			{
				Gift g = m.Gifts.Find(x => x.GiftId == id && x.LimitDate > c.Now);
				if (g == null) continue;
				if (g.Type == Data.GiftFreeLov)
				{
					if ((long)m.Lov.Free + g.Count > Data.MaxFreeLov) continue;
					m.Lov.Free += g.Count;
				}
				else if (g.Type == Data.GiftItem)
				{
					int count = Math.Max(g.Count, 1);
					if (m.ItemCount(g.ItemId) + count > Data.MaxItemCount) continue;
					m.Items[g.ItemId] = m.ItemCount(g.ItemId) + count;
				}
				else continue;
				m.Gifts.Remove(g);
				received.Add(g.GiftId);
			}
			return new Dictionary<string, object> { ["received"] = received };
		}

		//=================================
		// Profile, shop, variables, debug
		//=================================

		// The name is given once (the client warns that it cannot be changed): an empty name, or
		// another name than the one set, is refused with status false and nothing is stored.
		Dictionary<string, object> UpdateProfile(Call c)
		{
			if (c.Req.ContainsKey("name"))
			{
				string name = Str(c.Req, "name"), set = c.M.Profile.TryGetValue("name", out string old) ? old : null;
				if (name == "" || (!string.IsNullOrEmpty(set) && set != name)) return new Dictionary<string, object> { ["status"] = false };
			}
			foreach (string key in Member.ProfileKeys)
				if (c.Req.ContainsKey(key)) c.M.Profile[key] = Str(c.Req, key);
			return new Dictionary<string, object> { ["status"] = true };
		}

		// The price must be the master's (else InvalidItemPrice); the item must be on sale, under the
		// cap of 99, and the LOV must suffice (free LOV spent first), else status false.
		Dictionary<string, object> BuyItem(Call c)
		{
			Data.Item item = Data.ItemById(Int(c.Req, "itemId"));
			if (item == null) throw new ApiError(ErrorCode.InvalidRequest, "no item " + Int(c.Req, "itemId"));
			if (Int(c.Req, "requestPrice") != item.Price) throw new ApiError(ErrorCode.InvalidItemPrice, "price of item " + item.ItemId + " is " + item.Price);
			bool ok = item.ShopStatus == Data.ShopSale && c.M.ItemCount(item.ItemId) + 1 <= Data.MaxItemCount && c.M.Lov.Reduce(item.Price);
			if (ok) c.M.Items[item.ItemId] = c.M.ItemCount(item.ItemId) + 1;
			return new Dictionary<string, object> { ["status"] = ok };
		}

		Dictionary<string, object> UpdateVariables(Call c)
		{
			foreach (var v in List(c.Req, "items").OfType<Dictionary<string, object>>())
			{
				string name = Str(v, "name");
				if (name.Length == 0) continue;
				c.M.Variables[name] = new Variable { Name = name, Type = Int(v, "type"), IntValue = Int(v, "intValue"), StringValue = Str(v, "stringValue") };
			}
			return new Dictionary<string, object> { ["status"] = true };
		}

		Dictionary<string, object> DebugSetFreeLOV(Call c)
		{
			c.M.Lov.Free = Math.Clamp(Int(c.Req, "freeLov"), 0, Data.MaxFreeLov);
			return new Dictionary<string, object> { ["status"] = true };
		}

		//=================================
		// Talk: socket keys, messages, event stage
		//=================================

		Dictionary<string, object> GetSocketKey(Call c)
		{
			c.M.ConnectKey = Crypto.RandomHex(16);
			c.M.SocketPostKey = Crypto.RandomHex(16);
			return new Dictionary<string, object> { ["connectKey"] = c.M.ConnectKey, ["socketPostKey"] = c.M.SocketPostKey, ["socketDomain"] = O.BaseUrl };
		}

		// The oldest unread messages from the character, up to limit; unreadCount is how many stay
		// unread after these.
		Dictionary<string, object> GetUnreadMessage(Call c)
		{
			CharState cs = CharOf(c, "fromMemberId");
			List<Message> unread = GameState.Unread(cs).OrderBy(n => n.MessageId).ToList();
			List<Message> page = Page(unread, Int(c.Req, "limit"), 0).ToList();
			return new Dictionary<string, object> { ["messages"] = page.Select(n => (object)n.ToMap()).ToList(), ["unreadCount"] = unread.Count - page.Count };
		}

		// Older history: skips the offset newest messages, gives the next limit, oldest first.
		Dictionary<string, object> GetMessage(Call c)
		{
			CharState cs = CharOf(c, "fromOrToMemberId");
			var page = Page(cs.Messages.OrderByDescending(n => n.MessageId), Int(c.Req, "limit"), Int(c.Req, "offset")).Reverse();
			return new Dictionary<string, object> { ["messages"] = page.Select(n => (object)n.ToMap()).ToList() };
		}

		Dictionary<string, object> DidReadMessage(Call c)
		{
			GameState.MarkRead(c.M, new HashSet<long>(List(c.Req, "items").Select(n => Convert.ToInt64(n))));
			return new Dictionary<string, object> { ["status"] = true };
		}

		Dictionary<string, object> GetEventTalkState(Call c)
		{
			CharState cs = CharOf(c, "charMemberId");
			return new Dictionary<string, object>
			{
				["background"] = cs.Background, ["character"] = cs.Character, ["face"] = cs.Face, ["bgm"] = cs.Bgm,
				["effects"] = cs.Effects.ToList(), ["objects"] = cs.Objects.Select(o => (object)o.ToMap()).ToList(),
				["scenario"] = cs.Scenario, ["still"] = cs.Still,
				["dateState"] = cs.DateState, ["dateInviteType"] = cs.DateInviteType, ["dateRemainTime"] = cs.DateRemainTime(c.Now),
			};
		}

		// Clears the scenario (or still) the client has finished; the client sends charMemberId -1
		// when it has no character, which changes nothing.
		Dictionary<string, object> EndOf(Call c, bool still)
		{
			if (c.M.Chars.TryGetValue(Int(c.Req, "charMemberId"), out CharState cs))
			{
				string filename = Str(c.Req, "filename");
				if (still && cs.Still == filename) cs.Still = "";
				if (!still && cs.Scenario == filename) cs.Scenario = "";
			}
			return new Dictionary<string, object> { ["status"] = true };
		}

		//=================================
		// Dates (state 1 NoDate, 2 Requested, 3 AskStart, 4 DateNow, 5 AskContinue)
		//=================================

		static Dictionary<string, object> DateReply(bool status, CharState cs)
		{
			return new Dictionary<string, object> { ["status"] = status, ["dateState"] = cs.DateState };
		}

		// The player asks for a date at a place: needs dateLOV (spent when the date starts).
		Dictionary<string, object> RequestDate(Call c)
		{
			CharState cs = CharOf(c, "charMemberId");
			if (cs.DateState != 1 || c.M.Lov.Total < Data.DateLOV) return DateReply(false, cs);
			string place = Str(c.Req, "background");
			cs.DateState = 2;
			cs.DateInviteType = 1;
			cs.DateBackground = Array.Exists(Data.Backgrounds, b => b.ResourcePath == place) ? place : Data.Backgrounds[0].ResourcePath;
			return DateReply(true, cs);
		}

		// cancelRequestDate (2 → 1), refuseDate (3 → 1).
		Dictionary<string, object> DateMove(Call c, int from)
		{
			CharState cs = CharOf(c, "charMemberId");
			if (cs.DateState != from) return DateReply(false, cs);
			GameState.ExitDate(cs);
			return DateReply(true, cs);
		}

		// 3 → 4: the date starts on the chosen place.
		Dictionary<string, object> PlayDate(Call c)
		{
			CharState cs = CharOf(c, "charMemberId");
			var actions = new List<Dictionary<string, object>>();
			bool ok = cs.DateState == 3 && c.M.Lov.Reduce(Data.DateLOV);
			if (ok)
			{
				cs.DateState = 4;
				cs.DateEndsAt = c.Now.AddSeconds(O.DateTimeSeconds);
				cs.DateStep = 0;
				actions.Add(Action(cs, "resetScene"));
				actions.Add(Action(cs, "showBackground", "filename", cs.DateBackground.Length > 0 ? cs.DateBackground : Data.Backgrounds[0].ResourcePath));
				actions.Add(Action(cs, "showCharacter", "filename", Array.Find(Data.Characters, n => n.MemberId == cs.CharMemberId).StandPath, "faceNumber", 1));
				actions.ForEach(cs.Apply);
			}
			Dictionary<string, object> reply = DateReply(ok, cs);
			reply["dateRemainTime"] = cs.DateRemainTime(c.Now);
			reply["actions"] = actions;
			return reply;
		}

		// A stage action as the socket sends them: command, the character as sender, arguments.
		internal static Dictionary<string, object> Action(CharState cs, string command, params object[] args)
		{
			var map = new Dictionary<string, object> { ["command"] = command, ["fromMemberId"] = cs.CharMemberId };
			for (int i = 0; i + 1 < args.Length; i += 2) map[(string)args[i]] = args[i + 1];
			return map;
		}

		// 5 → 4: another date time, for dateLOV.
		Dictionary<string, object> ContinueDate(Call c)
		{
			CharState cs = CharOf(c, "charMemberId");
			bool ok = cs.DateState == 5 && c.M.Lov.Reduce(Data.DateLOV);
			if (ok)
			{
				cs.DateState = 4;
				cs.DateEndsAt = c.Now.AddSeconds(O.DateTimeSeconds);
			}
			Dictionary<string, object> reply = DateReply(ok, cs);
			reply["dateRemainTime"] = cs.DateRemainTime(c.Now);
			return reply;
		}

		// Any state → 1; a date's stage is cleared.
		Dictionary<string, object> ExitDate(Call c)
		{
			CharState cs = CharOf(c, "charMemberId");
			GameState.ExitDate(cs);
			return DateReply(true, cs);
		}
	}
}
