using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The game server stand-in (stubs/GameServer, built by `dotnet test Game.slnx`) run for a test on
/// a free port of 127.0.0.1; the game's network setting is pointed at it.
/// </summary>
public sealed class ServerHost : IDisposable
{
	readonly Process m_Process;
	public readonly int Port;
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	public ServerHost(params string[] options)
	{
		Port = Listener.FreePort();
		string dll = Path.Combine(Root(), "artifacts", "bin", "GameServer", "debug", "GameServer.dll");
		if (!File.Exists(dll)) throw new FileNotFoundException("Build the solution first (dotnet test Game.slnx): " + dll);
		var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port + " " + string.Join(" ", options))
		{
			UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Root(),
		};
		m_Process = Process.Start(info);
		m_Process.OutputDataReceived += (s, e) => { };
		m_Process.BeginOutputReadLine();
		m_Process.BeginErrorReadLine();
		// Ready once it accepts connections.
		for (var waited = Stopwatch.StartNew(); waited.ElapsedMilliseconds < 20000; System.Threading.Thread.Sleep(50))
		{
			try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, Port); break; } }
			catch (SocketException) { if (m_Process.HasExited) throw new InvalidOperationException("the game server stand-in did not start"); }
		}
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
	}
}
