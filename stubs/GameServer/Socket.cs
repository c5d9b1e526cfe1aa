// Stand-in for the game server's socket.io endpoint (written fresh from the socket.io v5 / Engine.IO v4 protocol and the client's socket code): websocket-only sessions at /socket.io/ for a logged-in member, events as JSON, handed to Talk.cs.
//
// Wire behaviour (one Engine.IO packet per websocket text message):
//   server "0{sid, upgrades: [], pingInterval, pingTimeout, maxPayload}"   Engine.IO open
//   client "40"                 socket.io connect; the server answers "40{sid}" when the query's
//                               sessionId is a live session, connectKey the member's last
//                               getSocketKey key and toMemberId one of the member's characters,
//                               else "44{message}" and closes the websocket
//   server "2" / client "3"     ping every pingInterval; a socket silent for pingInterval +
//                               pingTimeout is closed
//   both   "42[\"name\",data]"  an event (data: a JSON object; "actions" carries an array)
//   client "41" or "1"          disconnect
// Events go to every open socket of the member (the client drops those from other characters).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	// One open socket: its member and the character its query named.
	public sealed class SocketConnection
	{
		public readonly string Sid = Crypto.RandomHex(10);
		public Member Member;
		public int CharMemberId;
		internal readonly WebSocket Ws;
		readonly SemaphoreSlim m_SendLock = new SemaphoreSlim(1, 1);

		internal SocketConnection(WebSocket ws) { Ws = ws; }

		// Sends an event; a failed send is a closed socket, which its receive loop reports.
		public void Emit(string ev, object data)
		{
			Program.Log("socket " + Sid + " (member " + Member?.Id + ") emit " + ev + " " + SocketServer.ToJson(data));
			_ = SendAsync("42" + SocketServer.ToJson(new List<object> { ev, data }));
		}

		internal async Task SendAsync(string packet)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(packet);
			await m_SendLock.WaitAsync();
			try { await Ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None); }
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
			finally { m_SendLock.Release(); }
		}
	}

	public sealed class SocketServer
	{
		const int PingIntervalMs = 25000, PingTimeoutMs = 20000, MaxPayload = 1000000;

		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly GameState S;
		readonly Talk T;

		public SocketServer(GameState state, Talk talk)
		{
			S = state;
			T = talk;
		}

		public static string ToJson(object value) { return JsonSerializer.Serialize(value, s_Json); }

		// A websocket request to /socket.io/: the whole session, until either side closes.
		public async Task Serve(HttpListenerContext ctx)
		{
			var query = ctx.Request.QueryString;
			WebSocket ws;
			try { ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket; }
			catch (Exception e) when (e is WebSocketException || e is HttpListenerException || e is InvalidOperationException)
			{
				Program.Log("socket: websocket not accepted: " + e.Message);
				return;
			}
			var conn = new SocketConnection(ws);
			Program.Log("socket " + conn.Sid + " opened (toMemberId " + query["toMemberId"] + ")");
			bool connected = false;
			string why = "closed by the client";
			using var stop = new CancellationTokenSource();
			long lastHeard = Environment.TickCount64;
			try
			{
				await conn.SendAsync("0" + ToJson(new Dictionary<string, object>
				{
					["sid"] = conn.Sid, ["upgrades"] = new List<object>(), ["pingInterval"] = PingIntervalMs, ["pingTimeout"] = PingTimeoutMs, ["maxPayload"] = MaxPayload,
				}));
				_ = PingLoop(conn, stop.Token, () => Interlocked.Read(ref lastHeard));
				while (true)
				{
					string msg = await Receive(ws, stop.Token);
					if (msg == null) break;
					Interlocked.Exchange(ref lastHeard, Environment.TickCount64);
					if (msg.Length == 0 || msg == "3") continue;
					if (msg == "1" || msg.StartsWith("41", StringComparison.Ordinal)) break;
					if (msg.StartsWith("40", StringComparison.Ordinal))
					{
						string refusal = Authorize(conn, query["sessionId"], query["connectKey"], query["toMemberId"]);
						if (refusal != null)
						{
							why = "refused: " + refusal;
							await conn.SendAsync("44" + ToJson(new Dictionary<string, object> { ["message"] = refusal }));
							break;
						}
						connected = true;
						await conn.SendAsync("40" + ToJson(new Dictionary<string, object> { ["sid"] = conn.Sid }));
						Program.Log("socket " + conn.Sid + " connected: member " + conn.Member.Id + " with " + conn.CharMemberId);
						T.Opened(conn);
						continue;
					}
					if (msg.StartsWith("42", StringComparison.Ordinal) && connected)
					{
						if (ParseEvent(msg.Substring(2), out string name, out object data)) T.OnEvent(conn, name, data);
						else Program.Log("socket " + conn.Sid + ": unreadable event " + msg);
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
			{
				// Also the abort of a socket silent for too long (PingLoop).
				why = e.Message;
			}
			finally
			{
				stop.Cancel();
				if (connected) T.Closed(conn);
				try
				{
					if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
						await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(2));
				}
				catch (Exception) { }
				ws.Dispose();
				Program.Log("socket " + conn.Sid + " ended (" + why + ")");
			}
		}

		// Null when the socket may connect, else why not; fills in the connection's member.
		string Authorize(SocketConnection conn, string sessionId, string connectKey, string toMemberId)
		{
			lock (S.Sync)
			{
				Member m = S.MemberOfSession(sessionId);
				if (m == null) return "invalid session";
				if (string.IsNullOrEmpty(connectKey) || connectKey != m.ConnectKey) return "invalid connect key";
				if (!int.TryParse(toMemberId, out int charMemberId) || !m.Chars.ContainsKey(charMemberId)) return "unknown character " + toMemberId;
				conn.Member = m;
				conn.CharMemberId = charMemberId;
				return null;
			}
		}

		// Pings every interval; closes the socket once nothing was heard for interval + timeout.
		static async Task PingLoop(SocketConnection conn, CancellationToken stop, Func<long> lastHeard)
		{
			try
			{
				while (!stop.IsCancellationRequested)
				{
					await Task.Delay(PingIntervalMs, stop);
					if (Environment.TickCount64 - lastHeard() > PingIntervalMs + PingTimeoutMs)
					{
						conn.Ws.Abort();
						return;
					}
					await conn.SendAsync("2");
				}
			}
			catch (OperationCanceledException) { }
		}

		// One whole text message; null when the client closed the websocket.
		static async Task<string> Receive(WebSocket ws, CancellationToken stop)
		{
			var buffer = new byte[8192];
			using var ms = new System.IO.MemoryStream();
			while (true)
			{
				WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), stop);
				if (r.MessageType == WebSocketMessageType.Close) return null;
				ms.Write(buffer, 0, r.Count);
				if (ms.Length > MaxPayload) throw new WebSocketException("message over maxPayload");
				if (r.EndOfMessage) return r.MessageType == WebSocketMessageType.Text ? Encoding.UTF8.GetString(ms.ToArray()) : "";
			}
		}

		// `["name", data]` (data may be missing); data as plain values (Dictionary<string, object>,
		// List<object>, string, long, double, bool, null).
		static bool ParseEvent(string json, out string name, out object data)
		{
			name = null;
			data = null;
			try
			{
				using JsonDocument doc = JsonDocument.Parse(json);
				JsonElement root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Array || root.GetArrayLength() == 0 || root[0].ValueKind != JsonValueKind.String) return false;
				name = root[0].GetString();
				data = root.GetArrayLength() > 1 ? Plain(root[1]) : null;
				return true;
			}
			catch (JsonException) { return false; }
		}

		static object Plain(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Plain(p.Value);
					return map;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) list.Add(Plain(x));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
