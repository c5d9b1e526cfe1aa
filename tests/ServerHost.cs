using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// The game server stand-in (stubs/GameServer, built by `dotnet test Game.slnx`) run for a test on
/// a free port of 127.0.0.1; the game's network setting is pointed at it.
/// </summary>
public sealed class ServerHost : IDisposable
{
	readonly Process m_Process;
	readonly string m_State = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".json");
	public readonly int Port;
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	/// The server's state file and port: a new one each, unless the options name them.
	public ServerHost(params string[] options)
	{
		int port = Array.IndexOf(options, "--port");
		Port = port >= 0 ? int.Parse(options[port + 1]) : Listener.FreePort();
		string dll = Path.Combine(Root(), "artifacts", "bin", "GameServer", "debug", "GameServer.dll");
		if (!File.Exists(dll)) throw new FileNotFoundException("Build the solution first (dotnet test Game.slnx): " + dll);
		Directory.CreateDirectory(Path.GetDirectoryName(m_State));
		var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port + " --state \"" + m_State + "\" " + string.Join(" ", options))
		{
			UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Root(),
		};
		m_Process = Process.Start(info);
		// Ready once it says so (its listener started); no connection is made before that, as
		// HttpListener can fail on a connection that comes while it starts.
		var ready = new ManualResetEventSlim();
		m_Process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("Game server stand-in on")) ready.Set(); };
		m_Process.BeginOutputReadLine();
		m_Process.BeginErrorReadLine();
		for (var waited = Stopwatch.StartNew(); !ready.Wait(50) && waited.ElapsedMilliseconds < 20000; )
			if (m_Process.HasExited) throw new InvalidOperationException("the game server stand-in did not start");
		cNetworkMasterSetting.Instance.Items[0].url = Url;
	}

	static string Root()
	{
		for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.slnx"))) return dir.FullName;
		throw new DirectoryNotFoundException("Game.slnx");
	}

	public void Dispose()
	{
		try { if (!m_Process.HasExited) m_Process.Kill(); m_Process.WaitForExit(5000); } catch (InvalidOperationException) { }
		File.Delete(m_State);
	}
}
