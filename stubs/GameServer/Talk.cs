// Stand-in for the game server's talk (written fresh from the client's socket classes in src/VIPNetworkAPI and src/cTalkAgent.cs): the player's messages, stamps and presents over the socket, the character's answers, and the date moves the character makes on her own.
//
// From the client (every event checks postKey = the last getSocketKey's socketPostKey and the
// member ids, else "serverError" {error, reason, message}):
//   message {token, postKey, fromMemberId, toMemberId, mode, body}   → resMessage {token,
//     messageId, date, lov {free, payed, used}}; costs speakLOV (nothing while the date state is 4,
//     as the client counts it); "used" is the LOV this send cost.
//   stamp {…, stampId} → resStamp (same shape); a stamp the player may not send is refused.
//   present {…, presentItemId} → resPresent {token, messageId, date, itemStock {itemId, count}};
//     one of the member's items is spent.
//   resMessageTo / resStampTo {messageId, postKey, memberId}: the character's message is read.
//   successfulDateAction {action, fromMemberId, toMemberId}: logged (the date moves below follow
//     the state, whoever changed it).
// Every message is stored in the shared state (getMessage, getUnreadMessage, talkList) and adds 1
// closeness. After --reply-delay-ms the character answers (messageTo, or stampTo for a stamp),
// naming what she got; the answer is unread until resMessageTo / resStampTo or didReadMessage. An
// answer made while the date state is 4 or 5 has mode 2. While the date state is 4, each answer is
// followed by the next step of the date's stage (Data.DateSteps) as "action" or "actions", kept in
// the character's state for getEventTalkState.
// Date moves, checked every 50 ms for every member's characters (state 1 NoDate, 2 Requested,
// 3 AskStart, 4 DateNow, 5 AskContinue):
//   2 for --reply-delay-ms → 3 and authorizePlayDate {dateInviteType 1, fromMemberId} when the
//     member holds dateLOV, else → 1 and rejectRequestDate {fromMemberId};
//   3 for --date-answer-seconds → 1 and cancelAuthorizePlayDate {fromMemberId};
//   4 past its end (playDate / continueDate + --date-time-seconds) → endOfDate {continuable,
//     fromMemberId}: continuable (→ 5) when the member holds dateLOV for another round, else → 1;
//   5 for --date-answer-seconds → 1 and cancelContinuableDate {fromMemberId}.
// Pushes go to every open socket of the member; with none open the state still moves and the
// client learns it from getEventTalkState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static GameServer.Api;

namespace GameServer
{
	public sealed class Talk
	{
		const int TickMs = 50;

		// A character's answer waiting for its time.
		sealed class Answer
		{
			public DateTime Due;
			public Member M;
			public CharState Cs;
			public Message To;
		}

		// The date state last seen for a character, and since when.
		sealed class Seen
		{
			public int State;
			public DateTime Since;
		}

		readonly GameState S;
		readonly Options O;
		// Guarded by S.Sync, as the state is.
		readonly Dictionary<int, List<SocketConnection>> m_Sockets = new Dictionary<int, List<SocketConnection>>();
		readonly List<Answer> m_Answers = new List<Answer>();
		readonly Dictionary<CharState, Seen> m_Seen = new Dictionary<CharState, Seen>();

		public Talk(GameState state, Options options)
		{
			S = state;
			O = options;
		}

		// Runs the answers and the date moves until stop.
		public Task Start(CancellationToken stop)
		{
			return Task.Run(async () =>
			{
				while (!stop.IsCancellationRequested)
				{
					try { Tick(DateTime.UtcNow); }
					catch (Exception e) { Console.WriteLine("talk: tick failed: " + e); }
					try { await Task.Delay(TickMs, stop); } catch (OperationCanceledException) { }
				}
			});
		}

		public void Opened(SocketConnection conn)
		{
			lock (S.Sync)
			{
				if (!m_Sockets.TryGetValue(conn.Member.Id, out List<SocketConnection> list)) m_Sockets[conn.Member.Id] = list = new List<SocketConnection>();
				list.Add(conn);
			}
		}

		public void Closed(SocketConnection conn)
		{
			lock (S.Sync)
			{
				if (m_Sockets.TryGetValue(conn.Member.Id, out List<SocketConnection> list)) list.Remove(conn);
			}
		}

		// Sends an event to every open socket of the member (the caller holds S.Sync).
		public void Push(Member m, string ev, object data)
		{
			if (!m_Sockets.TryGetValue(m.Id, out List<SocketConnection> list) || list.Count == 0)
			{
				Program.Log("talk: " + ev + " for member " + m.Id + " (no socket open)");
				return;
			}
			foreach (SocketConnection conn in list) conn.Emit(ev, data);
		}

		//=================================
		// Events from the client
		//=================================

		public void OnEvent(SocketConnection conn, string name, object data)
		{
			var d = data as Dictionary<string, object> ?? new Dictionary<string, object>();
			Program.Log("socket " + conn.Sid + " (member " + conn.Member.Id + ") got " + name + " " + SocketServer.ToJson(data));
			lock (S.Sync)
			{
				try
				{
					switch (name)
					{
						case "message": Send(conn, d, 1, "resMessage"); break;
						case "stamp": Send(conn, d, 3, "resStamp"); break;
						case "present": Send(conn, d, 4, "resPresent"); break;
						case "resMessageTo":
						case "resStampTo": Read(conn, d); break;
						case "successfulDateAction": break;
						default: Console.WriteLine("  (not an event of the talk)"); break;
					}
					// The event's changes reach the state file.
					S.Save(O.StateFile);
				}
				catch (ApiError e)
				{
					conn.Emit("serverError", ErrorMap(e.Code, e.Message));
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
					conn.Emit("serverError", ErrorMap(ErrorCode.InvalidRequest, e.Message));
				}
			}
		}

		static void CheckPostKey(Member m, Dictionary<string, object> d)
		{
			if (string.IsNullOrEmpty(m.SocketPostKey) || Str(d, "postKey") != m.SocketPostKey) throw new ApiError(ErrorCode.InvalidAccesskey, "invalid post key");
		}

		// The player's message, stamp or present: checked, paid, stored, answered with its reply
		// event on this socket; the character's answer is queued.
		void Send(SocketConnection conn, Dictionary<string, object> d, int type, string reply)
		{
			Member m = conn.Member;
			CheckPostKey(m, d);
			if (Int(d, "fromMemberId") != m.Id) throw new ApiError(ErrorCode.InvalidRequest, "fromMemberId is not the member");
			if (!m.Chars.TryGetValue(Int(d, "toMemberId"), out CharState cs)) throw new ApiError(ErrorCode.InvalidRequest, "unknown character " + Int(d, "toMemberId"));
			int mode = Int(d, "mode");
			if (mode != 1 && mode != 2) throw new ApiError(ErrorCode.InvalidRequest, "bad mode " + mode);
			string body = "";
			int stampId = 0, itemId = 0, cost = 0;
			switch (type)
			{
				case 1:
					body = Str(d, "body");
					if (body.Trim().Length == 0) throw new ApiError(ErrorCode.InvalidRequest, "empty message");
					break;
				case 3:
					stampId = Int(d, "stampId");
					Data.Stamp stamp = Array.Find(Data.Stamps, s => s.StampId == stampId);
					if (stamp == null || stamp.PlayerDisabled) throw new ApiError(ErrorCode.InvalidRequest, "stamp " + stampId + " cannot be sent");
					break;
				case 4:
					itemId = Int(d, "presentItemId");
					if (m.ItemCount(itemId) <= 0) throw new ApiError(ErrorCode.InvalidRequest, "no item " + itemId + " to give");
					break;
			}
			if (type != 4)
			{
				cost = cs.DateState == 4 ? 0 : Data.SpeakLOV;
				if (!m.Lov.Reduce(cost)) throw new ApiError(ErrorCode.InvalidRequest, "not enough LOV");
			}
			else m.Items[itemId] = m.ItemCount(itemId) - 1;

			DateTime now = DateTime.UtcNow;
			Message msg = S.AddMessage(m, cs, false, type, body, stampId, itemId, mode, now);
			GameState.AddCloseness(cs, 1, now);
			var res = new Dictionary<string, object> { ["token"] = Int(d, "token"), ["messageId"] = msg.MessageId, ["date"] = Wire.MessageDate(msg.Date) };
			if (type == 4) res["itemStock"] = new Dictionary<string, object> { ["itemId"] = itemId, ["count"] = m.ItemCount(itemId) };
			else res["lov"] = new Dictionary<string, object> { ["free"] = m.Lov.Free, ["payed"] = m.Lov.Payed, ["used"] = cost };
			conn.Emit(reply, res);
			m_Answers.Add(new Answer { Due = now.AddMilliseconds(O.ReplyDelayMs), M = m, Cs = cs, To = msg });
		}

		// resMessageTo / resStampTo: the character's message reached the player.
		void Read(SocketConnection conn, Dictionary<string, object> d)
		{
			Member m = conn.Member;
			CheckPostKey(m, d);
			if (Int(d, "memberId") != m.Id) throw new ApiError(ErrorCode.InvalidRequest, "memberId is not the member");
			GameState.MarkRead(m, new[] { Long(d, "messageId") });
		}

		//=================================
		// The character's side
		//=================================

		void Tick(DateTime now)
		{
			lock (S.Sync)
			{
				List<Answer> due = m_Answers.Where(n => n.Due <= now).ToList();
				foreach (Answer a in due)
				{
					m_Answers.Remove(a);
					AnswerTo(a, now);
				}
				bool moved = false;
				foreach (Member m in S.Members.Values)
					foreach (CharState cs in m.Chars.Values)
						moved |= MoveDate(m, cs, now);
				// The answers and the moves above reach the state file.
				if (due.Count > 0 || moved) S.Save(O.StateFile);
			}
		}

		// The answer names what the player sent: the text quoted, the same stamp back, thanks for
		// the present by its name.
		void AnswerTo(Answer a, DateTime now)
		{
			Message to = a.To;
			int mode = a.Cs.DateState == 4 || a.Cs.DateState == 5 ? 2 : 1;
			Message msg;
			if (to.Type == 3) msg = S.AddMessage(a.M, a.Cs, true, 3, "", to.StampId, 0, mode, now);
			else
			{
				string body = to.Type == 1 ? "「" + to.Body + "」って送ってくれたね。" : (Data.ItemById(to.PresentItemId)?.Name ?? "プレゼント") + "をありがとう！";
				msg = S.AddMessage(a.M, a.Cs, true, 1, body, 0, 0, mode, now);
			}
			var push = new Dictionary<string, object> { ["messageId"] = msg.MessageId, ["date"] = Wire.MessageDate(msg.Date), ["fromMemberId"] = msg.FromMemberId, ["toMemberId"] = msg.ToMemberId, ["mode"] = msg.Mode };
			if (msg.Type == 3) push["stampId"] = msg.StampId;
			else push["body"] = msg.Body;
			Push(a.M, msg.Type == 3 ? "stampTo" : "messageTo", push);
			// During a date each answer brings the stage's next step (Data.DateSteps), kept for
			// getEventTalkState.
			if (a.Cs.DateState != 4 || a.Cs.DateStep >= Data.DateSteps.Length) return;
			List<Dictionary<string, object>> step = Data.DateSteps[a.Cs.DateStep++].Select(n => Action(a.Cs, (string)n[0], n.Skip(1).ToArray())).ToList();
			step.ForEach(a.Cs.Apply);
			if (step.Count == 1) Push(a.M, "action", step[0]);
			else Push(a.M, "actions", step);
		}

		// True when the date moved.
		bool MoveDate(Member m, CharState cs, DateTime now)
		{
			if (!m_Seen.TryGetValue(cs, out Seen seen)) m_Seen[cs] = seen = new Seen { State = cs.DateState, Since = now };
			if (seen.State != cs.DateState)
			{
				seen.State = cs.DateState;
				seen.Since = now;
			}
			TimeSpan held = now - seen.Since;
			var from = new Dictionary<string, object> { ["fromMemberId"] = cs.CharMemberId };
			switch (cs.DateState)
			{
				case 2:
					if (held.TotalMilliseconds < O.ReplyDelayMs) return false;
					// The character accepts the player's request (→ 3) or turns it down (→ 1).
					if (m.Lov.Total >= Data.DateLOV)
					{
						cs.DateState = 3;
						cs.DateInviteType = 1;
						Push(m, "authorizePlayDate", new Dictionary<string, object> { ["dateInviteType"] = 1, ["fromMemberId"] = cs.CharMemberId });
					}
					else
					{
						cs.DateState = 1;
						Push(m, "rejectRequestDate", from);
					}
					break;
				case 3:
					if (held.TotalSeconds < O.DateAnswerSeconds) return false;
					GameState.ExitDate(cs);
					Push(m, "cancelAuthorizePlayDate", from);
					break;
				case 4:
					if (now < cs.DateEndsAt) return false;
					bool continuable = m.Lov.Total >= Data.DateLOV;
					if (continuable) cs.DateState = 5;
					else GameState.ExitDate(cs);
					Push(m, "endOfDate", new Dictionary<string, object> { ["continuable"] = continuable, ["fromMemberId"] = cs.CharMemberId });
					break;
				case 5:
					if (held.TotalSeconds < O.DateAnswerSeconds) return false;
					GameState.ExitDate(cs);
					Push(m, "cancelContinuableDate", from);
					break;
				default:
					return false;
			}
			seen.State = cs.DateState;
			seen.Since = now;
			return true;
		}
	}
}
