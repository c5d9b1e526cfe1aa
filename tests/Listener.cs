using System;
using System.Net;
using System.Threading;

/// A plain HTTP listener on 127.0.0.1 for the tests of the HTTP layer. It answers each request by
/// its path: "/fail..." 500 until `Failures` runs out, "/hang..." never, anything else (e.g. "/ok") 200 with
/// `Body` of the path (by default the path itself).
public sealed class Listener : IDisposable
{
	readonly HttpListener m_Listener = new HttpListener();
	public readonly string Url;
	public int Failures;
	public Func<string, byte[]> Body = path => System.Text.Encoding.UTF8.GetBytes(path);
	public int Hang = 3000;
	public int Running, MostAtOnce, Count;
	public Listener()
	{
		int port = FreePort();
		Url = "http://127.0.0.1:" + port + "/";
		m_Listener.Prefixes.Add(Url);
		m_Listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}
	void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext c;
			try { c = m_Listener.GetContext(); } catch { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(c));
		}
	}
	void Answer(HttpListenerContext c)
	{
		int now = Interlocked.Increment(ref Running);
		lock (this) { MostAtOnce = Math.Max(MostAtOnce, now); Count++; }
		try
		{
			string path = c.Request.Url.AbsolutePath;
			if (path.StartsWith("/hang")) { Thread.Sleep(Hang); return; }
			Thread.Sleep(30);
			bool fail = path.StartsWith("/fail") && Interlocked.Decrement(ref Failures) >= 0;
			c.Response.StatusCode = fail ? 500 : 200;
			byte[] body = Body(path);
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
		catch { }
		finally { Interlocked.Decrement(ref Running); }
	}
	public void Dispose() { m_Listener.Close(); }

	public static int FreePort()
	{
		var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}
}
