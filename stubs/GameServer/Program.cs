// Stand-in for the game's server (written fresh from the client's code; the real server is not part of this project): start-up, options and routing of the HTTP requests on 127.0.0.1.
//
//   dotnet run --project stubs/GameServer [--port N] [--resources <dir>] [--settings <file>]
//              [--state <file>] [--required-app-version N]
//              [--reply-delay-ms N] [--date-time-seconds N] [--date-answer-seconds N]
//
// --port: default the port of the first url in the client's NetworkMasterSetting.asset.
// --settings: that file (or its folder); default found by walking up from the working directory or
//   the program's folder to src/Resources/Settings. GlobalSetting.asset beside it gives the
//   resource cipher's key and IV.
// --resources: a folder whose subfolders <bundle>/ add files to the bundles (or make new ones);
//   default stubs/GameServer/Bundles when it exists.
// --state: the JSON file that keeps the members (LOV, items, profile, variables, messages,
//   closeness, gifts, contacts, dates) and transfer codes across starts: read at start, written
//   when they change; default run-server-state.json in the working directory (beside the log
//   ./start writes). Delete it to start with no members.
// --required-app-version: checkVersion's requiredAppVersion (default 10000 = 1.0.0, the client's);
//   a higher value sends the client to the force-update path.
// --reply-delay-ms: how long the character takes to answer a message or a date request (1500);
//   HTTP replies are not delayed.
// --date-time-seconds: a date's length (default 600; getGameMaster's dateTime).
// --date-answer-seconds: how long the character waits for the player's answer to a date start
//   or continue question before she withdraws it (60).
//
// Routes: POST /getDomain, POST /api/<name>, POST /api/multi (encrypted MessagePack, see Api.cs);
// GET /resources/Android/manifest.bytes and /resources/Android/<bundle> (see Resources.cs);
// websocket /socket.io/ (socket.io, see Socket.cs and Talk.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Options
	{
		public int Port;
		// http://127.0.0.1:PORT/
		public string BaseUrl;
		public int RequiredAppVersion = Data.DefaultRequiredAppVersion;
		public string SettingsFile;
		public string ResourcesDir;
		public string StateFile = Path.GetFullPath("run-server-state.json");
		public int ReplyDelayMs = 1500;
		public int DateAnswerSeconds = 60;
		public int DateTimeSeconds = 600;
	}

	public static class Program
	{
		const string SettingsPath = "src/Resources/Settings/NetworkMasterSetting.asset";
		const string BundlesPath = "stubs/GameServer/Bundles";

		public static async Task<int> Main(string[] args)
		{
			Options o;
			string key, iv;
			var state = new GameState(DateTime.UtcNow);
			try
			{
				o = ParseArgs(args);
				o.SettingsFile = o.SettingsFile ?? FindUp(SettingsPath);
				if (o.SettingsFile == null) throw new ArgumentException("cannot find " + SettingsPath + " above this folder; give --settings");
				if (o.Port == 0) o.Port = PortOf(o.SettingsFile);
				o.BaseUrl = "http://127.0.0.1:" + o.Port + "/";
				o.ResourcesDir = o.ResourcesDir ?? FindUp(BundlesPath);
				Dictionary<string, string> global = ReadGlobalSetting(Path.Combine(Path.GetDirectoryName(o.SettingsFile), "GlobalSetting.asset"));
				key = global["CRYPTOGRAPHY_KEY"];
				iv = global["CRYPTOGRAPHY_IV"];
				if (File.Exists(o.StateFile)) state.Load(o.StateFile);
			}
			catch (Exception e) when (e is ArgumentException || e is IOException || e is JsonException || e is KeyNotFoundException || e is FormatException || e is InvalidOperationException)
			{
				Console.Error.WriteLine("GameServer: " + e.Message);
				return 2;
			}

			var api = new Api(state, o);
			var talk = new Talk(state, o);
			var sockets = new SocketServer(state, talk);
			ResourceStore resources = ResourceStore.Build(key, iv, o.ResourcesDir);

			using var listener = new HttpListener();
			listener.Prefixes.Add(o.BaseUrl);
			try { listener.Start(); }
			catch (HttpListenerException e)
			{
				Console.Error.WriteLine("GameServer: cannot listen on " + o.BaseUrl + ": " + e.Message);
				return 1;
			}

			// Ctrl+C and SIGTERM stop the server.
			using var stop = new CancellationTokenSource();
			Action<PosixSignalContext> onSignal = ctx => { ctx.Cancel = true; stop.Cancel(); };
			using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal);
			using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal);
			stop.Token.Register(() => { try { listener.Stop(); } catch (ObjectDisposedException) { } });
			_ = talk.Start(stop.Token);

			Console.WriteLine("Game server stand-in on " + o.BaseUrl + " (settings " + o.SettingsFile + ")");
			Console.WriteLine("  state: " + o.StateFile + (state.Members.Count > 0 ? " (" + state.Members.Count + " members)" : " (new)"));
			Console.WriteLine("  bundles: " + string.Join(", ", resources.BundleNames) + (o.ResourcesDir != null ? " (extra files from " + o.ResourcesDir + ")" : ""));
			Console.WriteLine("  required app version " + o.RequiredAppVersion + "; receipts are refused");
			Console.WriteLine("  talk: answers after " + o.ReplyDelayMs + " ms; dates of " + o.DateTimeSeconds + " s; date questions wait " + o.DateAnswerSeconds + " s");

			while (!stop.IsCancellationRequested)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { break; }
				if (ctx.Request.IsWebSocketRequest && ctx.Request.Url.AbsolutePath.StartsWith("/socket.io/", StringComparison.Ordinal)) _ = sockets.Serve(ctx);
				else _ = Task.Run(() => Serve(ctx, api, resources));
			}
			Console.WriteLine("Game server stand-in stopped.");
			return 0;
		}

		// One line of the server's log, with the time.
		internal static void Log(string line) { Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line); }

		static void Serve(HttpListenerContext ctx, Api api, ResourceStore resources)
		{
			HttpListenerRequest req = ctx.Request;
			string path = req.Url.AbsolutePath;
			string line = req.HttpMethod + " " + path;
			int status = 200;
			byte[] reply = null;
			try
			{
				if (req.HttpMethod == "POST" && (path == "/getDomain" || path.StartsWith("/api/", StringComparison.Ordinal)))
				{
					string name = path == "/getDomain" ? "getDomain" : path.Substring("/api/".Length);
					byte[] body;
					using (var ms = new MemoryStream())
					{
						req.InputStream.CopyTo(ms);
						body = ms.ToArray();
					}
					// Failures go inside the reply: the client counts any HTTP error as a lost
					// connection.
					reply = api.Handle(name, body, out string log);
					line += " " + log;
				}
				else if ((req.HttpMethod == "GET" || req.HttpMethod == "HEAD") && path.StartsWith("/resources/", StringComparison.Ordinal))
				{
					reply = resources.Find(Uri.UnescapeDataString(path.Substring("/resources/".Length)));
					if (reply == null) status = 404;
					line += status == 200 ? " " + reply.Length + " bytes" : " not found";
				}
				else
				{
					status = 404;
					line += " not found";
				}
			}
			catch (Exception e)
			{
				status = 500;
				reply = null;
				line += " failed: " + e;
			}
			Log(line);
			try
			{
				HttpListenerResponse res = ctx.Response;
				res.StatusCode = status;
				res.ContentType = "application/octet-stream";
				reply = reply ?? new byte[0];
				res.ContentLength64 = reply.Length;
				if (req.HttpMethod != "HEAD") res.OutputStream.Write(reply, 0, reply.Length);
				res.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
			{
				Console.WriteLine("  (reply not sent: " + e.Message + ")");
			}
		}

		static Options ParseArgs(string[] args)
		{
			var o = new Options();
			for (int i = 0; i < args.Length; i++)
			{
				Func<string> value = () => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
				switch (args[i])
				{
					case "--port": o.Port = int.Parse(value()); break;
					case "--resources":
						o.ResourcesDir = Path.GetFullPath(value());
						if (!Directory.Exists(o.ResourcesDir)) throw new ArgumentException("no folder " + o.ResourcesDir);
						break;
					case "--settings":
						string s = Path.GetFullPath(value());
						o.SettingsFile = Directory.Exists(s) ? Path.Combine(s, "NetworkMasterSetting.asset") : s;
						if (!File.Exists(o.SettingsFile)) throw new ArgumentException("no file " + o.SettingsFile);
						break;
					case "--state": o.StateFile = Path.GetFullPath(value()); break;
					case "--required-app-version": o.RequiredAppVersion = int.Parse(value()); break;
					case "--reply-delay-ms": o.ReplyDelayMs = int.Parse(value()); break;
					case "--date-time-seconds": o.DateTimeSeconds = int.Parse(value()); break;
					case "--date-answer-seconds": o.DateAnswerSeconds = int.Parse(value()); break;
					default: throw new ArgumentException("unknown argument " + args[i] + " (see the top of Program.cs)");
				}
			}
			if (o.Port < 0 || o.Port > 65535) throw new ArgumentException("bad port " + o.Port);
			return o;
		}

		// The first folder above the working directory or the program's folder holding the path.
		static string FindUp(string relative)
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, relative);
					if (File.Exists(p) || Directory.Exists(p)) return p;
				}
			return null;
		}

		// NetworkMasterSetting: {"Items": [{"env", "url", "client"}, ...]}; the first item's url.
		static int PortOf(string settingsFile)
		{
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(settingsFile));
			string url = doc.RootElement.GetProperty("Items")[0].GetProperty("url").GetString();
			return new Uri(url).Port;
		}

		// GlobalSetting: {"m_Define": [{"m_Key", "m_Value"}, ...]}.
		static Dictionary<string, string> ReadGlobalSetting(string file)
		{
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
			return doc.RootElement.GetProperty("m_Define").EnumerateArray()
				.ToDictionary(e => e.GetProperty("m_Key").GetString(), e => e.GetProperty("m_Value").GetString());
		}
	}
}
