// Stand-in for socket.io for Unity's SocketIOComponent (written fresh from the plug-in's documented behaviour and the socket.io v5 / Engine.IO v4 protocol): a real client over a websocket whose events are raised on the main thread from Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
	// Wire behaviour (one Engine.IO packet per websocket text message):
	//   server "0{sid, pingInterval, pingTimeout, ...}"  Engine.IO open
	//   client "40"                                       socket.io connect to the default namespace
	//   server "40{sid}"                                  connect acknowledged: local event "open"
	//   server "2" / client "3"                           ping / pong (the client only answers)
	//   both   "42[\"name\",data]"                        an event
	//   server "44{message}"                              connect refused: local event "wserror"
	//   server "41" / client "41"                         namespace disconnect
	//   server "1"                                        Engine.IO close
	// Local events: "open" (connect acknowledged), "close" (an open connection ended),
	// "wserror" (a connection attempt failed). After a drop or a failed attempt the client tries
	// again after reconnectDelay ms, until Close() is called or the server sends "41".
	public class SocketIOComponent : MonoBehaviour
	{
		// The websocket URL (ws://host:port/socket.io/?EIO=4&transport=websocket&...).
		public string url;
		// Milliseconds between a drop (or a failed attempt) and the next attempt.
		public int reconnectDelay = 1000;
		// When set, receives one line per frame sent and received (called on the main thread).
		public Action<string> debugMethod;

		// Milliseconds allowed to open the websocket and to get the Engine.IO open packet.
		const int HandshakeTimeoutMs = 10000;
		// Milliseconds a clean close may take before the socket is aborted.
		const int CloseTimeoutMs = 2000;

		enum State { Connecting, Open, Closing, Waiting, Ended }

		// One Connect() call: its worker thread, its websocket and its state.
		class Session
		{
			public State state = State.Connecting;
			public bool stop;
			public ClientWebSocket ws;
			public Task sendChain;
			public readonly ManualResetEvent wake = new ManualResetEvent(false);
		}

		readonly object m_Lock = new object();
		readonly Dictionary<string, List<Action<SocketIOEvent>>> m_Handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		// Work for the main thread (events and debug lines), drained by Update.
		readonly Queue<Action> m_Inbox = new Queue<Action>();
		// Events emitted while not connected, sent when the connection opens.
		readonly List<string> m_Buffer = new List<string>();
		Session m_Session;
		bool m_Closed;

		// True between "open" and the drop or Close().
		public bool IsConnected
		{
			get { lock (m_Lock) return m_Session != null && m_Session.state == State.Open; }
		}

		// Opens the connection (on a worker thread). Does nothing while a connection is live.
		public void Connect()
		{
			Session s;
			lock (m_Lock)
			{
				if (m_Session != null && !m_Session.stop)
				{
					return;
				}
				m_Closed = false;
				s = new Session();
				m_Session = s;
			}
			var thread = new Thread(() => Run(s));
			thread.IsBackground = true;
			thread.Name = "SocketIO";
			thread.Start();
		}

		// Closes the connection cleanly ("41", then a websocket close) and stops reconnecting;
		// "close" is raised once an open connection has ended. Buffered emits are dropped.
		public void Close()
		{
			Session s;
			ClientWebSocket ws;
			bool wasOpen;
			lock (m_Lock)
			{
				m_Closed = true;
				m_Buffer.Clear();
				s = m_Session;
				if (s == null || s.stop)
				{
					return;
				}
				s.stop = true;
				wasOpen = s.state == State.Open;
				if (s.state == State.Waiting)
				{
					s.state = State.Ended;
				}
				else if (s.state != State.Ended)
				{
					s.state = State.Closing;
				}
				ws = s.ws;
			}
			s.wake.Set();
			if (ws == null)
			{
				return;
			}
			if (wasOpen)
			{
				Send(s, ws, "41");
				CloseOutput(s, ws);
				// A server that does not answer the close is cut off.
				Task.Delay(CloseTimeoutMs).ContinueWith(_ => Abort(ws));
			}
			else
			{
				Abort(ws);
			}
		}

		// Removes every handler.
		public void OffAll()
		{
			lock (m_Handlers) m_Handlers.Clear();
		}

		// True when no connection is open or being opened or closed: before Connect(), between a
		// drop and the next attempt, and once Close() has finished.
		public bool EndOfConnect()
		{
			lock (m_Lock)
			{
				return m_Session == null || m_Session.state == State.Waiting || m_Session.state == State.Ended;
			}
		}

		// Adds a handler for an event (a server event or "open", "close", "wserror").
		public void On(string ev, Action<SocketIOEvent> callback)
		{
			lock (m_Handlers)
			{
				List<Action<SocketIOEvent>> list;
				if (!m_Handlers.TryGetValue(ev, out list))
				{
					list = new List<Action<SocketIOEvent>>();
					m_Handlers[ev] = list;
				}
				list.Add(callback);
			}
		}

		// Sends an event with one argument (none when data is null). While not connected the event
		// is kept and sent when the connection opens; after Close() it is dropped.
		public void Emit(string ev, JsonWrap data)
		{
			var args = new List<object>();
			args.Add(ev);
			if (data != null)
			{
				args.Add(data.Value);
			}
			string packet = "42" + JsonWrap.ToJson(args);
			lock (m_Lock)
			{
				if (m_Closed)
				{
					Trace("drop (closed): " + packet);
					return;
				}
				Session s = m_Session;
				if (s != null && s.state == State.Open)
				{
					Send(s, s.ws, packet);
				}
				else
				{
					m_Buffer.Add(packet);
				}
			}
		}

		// Raises the events received since the last frame, in order.
		void Update()
		{
			while (true)
			{
				Action a;
				lock (m_Lock)
				{
					if (m_Inbox.Count == 0)
					{
						break;
					}
					a = m_Inbox.Dequeue();
				}
				a();
			}
		}

		void OnDestroy()
		{
			Close();
		}

		// ---- main-thread side ----

		void Post(Action a)
		{
			lock (m_Lock) m_Inbox.Enqueue(a);
		}

		void Raise(string ev, JsonWrap data)
		{
			Post(() =>
			{
				List<Action<SocketIOEvent>> list;
				lock (m_Handlers)
				{
					if (!m_Handlers.TryGetValue(ev, out list))
					{
						return;
					}
					list = new List<Action<SocketIOEvent>>(list);
				}
				var e = new SocketIOEvent(ev, data);
				foreach (var handler in list)
				{
					try
					{
						handler(e);
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
					}
				}
			});
		}

		void Trace(string line)
		{
			if (debugMethod == null)
			{
				return;
			}
			Post(() =>
			{
				var m = debugMethod;
				if (m != null)
				{
					m("[SocketIO] " + line);
				}
			});
		}

		// ---- worker thread ----

		void Run(Session s)
		{
			while (true)
			{
				bool opened = false;
				bool serverDisconnect = false;
				string error = null;
				ClientWebSocket ws = null;
				try
				{
					lock (m_Lock)
					{
						if (s.stop)
						{
							break;
						}
						s.state = State.Connecting;
						ws = new ClientWebSocket();
						ws.Options.KeepAliveInterval = TimeSpan.Zero;
						s.ws = ws;
						s.sendChain = Task.FromResult(0);
					}
					Trace("connect " + url);
					error = RunConnection(s, ws, ref opened, ref serverDisconnect);
				}
				catch (Exception ex)
				{
					error = Unwrap(ex).Message;
				}
				Finish(s, ws);
				lock (m_Lock)
				{
					if (!opened && !s.stop)
					{
						Trace("error: " + error);
					}
				}
				if (opened)
				{
					Trace("closed" + (error != null ? ": " + error : ""));
					Raise("close", JsonWrap.Wrap(null));
				}
				else if (!s.stop)
				{
					var d = new Dictionary<string, object>();
					d["message"] = error ?? "connection failed";
					Raise("wserror", JsonWrap.Wrap(d));
				}
				lock (m_Lock)
				{
					if (s.stop || serverDisconnect)
					{
						s.stop = true;
						s.state = State.Ended;
						break;
					}
					s.state = State.Waiting;
				}
				s.wake.WaitOne(Math.Max(0, reconnectDelay));
			}
			lock (m_Lock)
			{
				s.stop = true;
				s.state = State.Ended;
			}
		}

		// One connection from the websocket handshake to its end; returns why it ended (null for a
		// clean end).
		string RunConnection(Session s, ClientWebSocket ws, ref bool opened, ref bool serverDisconnect)
		{
			using (var cts = new CancellationTokenSource(HandshakeTimeoutMs))
			{
				ws.ConnectAsync(new Uri(url), cts.Token).GetAwaiter().GetResult();
			}
			string first = Receive(s, ws, HandshakeTimeoutMs);
			if (first == null)
			{
				return "closed by the server before the Engine.IO open packet";
			}
			if (first.Length == 0 || first[0] != '0')
			{
				return "unexpected first packet: " + first;
			}
			var open = JsonWrap.ParseValue(first.Substring(1)) as Dictionary<string, object>;
			if (open == null)
			{
				return "bad Engine.IO open packet: " + first;
			}
			int pingInterval = ReadInt(open, "pingInterval", 25000);
			int pingTimeout = ReadInt(open, "pingTimeout", 20000);
			Send(s, ws, "40");

			while (true)
			{
				string msg = Receive(s, ws, pingInterval + pingTimeout);
				if (msg == null)
				{
					return null;
				}
				if (msg.Length == 0)
				{
					continue;
				}
				switch (msg[0])
				{
					case '1':
						return "Engine.IO close";
					case '2':
						Send(s, ws, "3" + msg.Substring(1));
						break;
					case '4':
						string err = OnSocketPacket(s, ws, msg.Substring(1), ref opened, ref serverDisconnect);
						if (err != null || serverDisconnect)
						{
							if (serverDisconnect)
							{
								// The server ended the session: close the websocket cleanly.
								CloseOutput(s, ws);
							}
							return err;
						}
						break;
				}
			}
		}

		// A socket.io packet: type, optional "/namespace,", optional ack id, then JSON.
		string OnSocketPacket(Session s, ClientWebSocket ws, string p, ref bool opened, ref bool serverDisconnect)
		{
			if (p.Length == 0)
			{
				return null;
			}
			char type = p[0];
			int i = 1;
			if (i < p.Length && p[i] == '/')
			{
				int comma = p.IndexOf(',', i);
				string nsp = comma < 0 ? p.Substring(i) : p.Substring(i, comma - i);
				i = comma < 0 ? p.Length : comma + 1;
				if (nsp != "/")
				{
					// Only the default namespace is used.
					return null;
				}
			}
			while (i < p.Length && char.IsDigit(p[i]))
			{
				i++;
			}
			string json = p.Substring(i);
			object payload = json.Length == 0 ? null : JsonWrap.ParseValue(json);
			switch (type)
			{
				case '0':
					lock (m_Lock)
					{
						if (s.stop)
						{
							return null;
						}
						s.state = State.Open;
						opened = true;
						foreach (string packet in m_Buffer)
						{
							Send(s, ws, packet);
						}
						m_Buffer.Clear();
					}
					Raise("open", JsonWrap.Wrap(payload));
					return null;
				case '1':
					serverDisconnect = true;
					return null;
				case '2':
					var args = payload as List<object>;
					if (args == null || args.Count == 0 || !(args[0] is string))
					{
						return null;
					}
					Raise((string)args[0], JsonWrap.Wrap(args.Count > 1 ? args[1] : null));
					return null;
				case '4':
					var d = payload as Dictionary<string, object>;
					object message;
					if (d != null && d.TryGetValue("message", out message) && message != null)
					{
						return "connect error: " + message;
					}
					return "connect error: " + json;
				default:
					// Acks and binary packets are not used.
					return null;
			}
		}

		// One whole text message; null when the server closed the websocket.
		string Receive(Session s, ClientWebSocket ws, int timeoutMs)
		{
			var buffer = new byte[8192];
			var ms = new MemoryStream();
			using (var cts = new CancellationTokenSource(timeoutMs))
			{
				while (true)
				{
					WebSocketReceiveResult r;
					try
					{
						r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token).GetAwaiter().GetResult();
					}
					catch (OperationCanceledException)
					{
						throw new TimeoutException("no packet from the server for " + timeoutMs + " ms");
					}
					if (r.MessageType == WebSocketMessageType.Close)
					{
						Trace("recv: (websocket close " + r.CloseStatus + ")");
						if (ws.State == WebSocketState.CloseReceived)
						{
							CloseOutput(s, ws);
						}
						return null;
					}
					ms.Write(buffer, 0, r.Count);
					if (r.EndOfMessage)
					{
						if (r.MessageType != WebSocketMessageType.Text)
						{
							return "";
						}
						string text = Encoding.UTF8.GetString(ms.ToArray());
						Trace("recv: " + text);
						return text;
					}
				}
			}
		}

		// Queues a text message; messages go out one at a time, in order.
		void Send(Session s, ClientWebSocket ws, string text)
		{
			Trace("send: " + text);
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			Chain(s, () => ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait());
		}

		// Queues a clean websocket close after the sends already queued.
		void CloseOutput(Session s, ClientWebSocket ws)
		{
			Chain(s, () => ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(CloseTimeoutMs));
		}

		void Chain(Session s, Action step)
		{
			lock (s)
			{
				s.sendChain = s.sendChain.ContinueWith(_ =>
				{
					try
					{
						step();
					}
					catch (Exception)
					{
						// A failed send means a broken connection, which the receive side reports.
					}
				}, TaskScheduler.Default);
			}
		}

		// Ends one connection: lets queued sends finish briefly, then drops the websocket.
		void Finish(Session s, ClientWebSocket ws)
		{
			if (ws == null)
			{
				return;
			}
			Task chain;
			lock (s) chain = s.sendChain;
			if (chain != null)
			{
				chain.Wait(CloseTimeoutMs);
			}
			Abort(ws);
			lock (m_Lock)
			{
				if (s.ws == ws)
				{
					s.ws = null;
				}
			}
			try
			{
				ws.Dispose();
			}
			catch (Exception)
			{
			}
		}

		static void Abort(ClientWebSocket ws)
		{
			try
			{
				if (ws.State != WebSocketState.Closed && ws.State != WebSocketState.Aborted)
				{
					ws.Abort();
				}
			}
			catch (Exception)
			{
			}
		}

		static int ReadInt(Dictionary<string, object> d, string key, int def)
		{
			object v;
			if (d.TryGetValue(key, out v) && (v is long || v is double))
			{
				return Convert.ToInt32(v);
			}
			return def;
		}

		static Exception Unwrap(Exception ex)
		{
			while (ex is AggregateException && ex.InnerException != null)
			{
				ex = ex.InnerException;
			}
			return ex;
		}
	}
}
