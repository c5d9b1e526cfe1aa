// Stand-in for Unity's WWW (written fresh from Unity's documented behaviour): an HTTP request
// (GET, or POST when post data is given, with its headers) or a file:// read, run on a background
// thread; isDone, progress, bytes, text and error are read from the main thread, and
// `yield return www` waits until it is done. error is null on success, else like Unity's ("404 Not
// Found" for an HTTP error status, the exception's message for a failed connection).
// LoadFromCacheOrDownload fetches an asset bundle the same way (GET), keeps the file in the bundle
// cache (see Caching) and reads it from there next time; assetBundle gives the bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_Url;
		readonly object m_Lock = new object();
		WebRequest m_Request;
		volatile bool m_Done;
		bool m_Disposed;
		float m_Progress;
		byte[] m_Bytes;
		string m_Error;
		Encoding m_Encoding;
		// Bundles: made when the download ends (LoadFromCacheOrDownload) or when first asked for.
		AssetBundle m_Bundle;
		bool m_BundleTried;
		bool m_BundleTaken;
		AudioClip m_AudioClip;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			var copy = headers == null ? null : new Dictionary<string, string>(headers);
			Start(() =>
			{
				byte[] body = Fetch(postData, copy, out string error);
				Finish(body, error, null);
			});
		}

		WWW(string url, Hash128 hash, uint crc)
		{
			m_Url = url;
			string path = Caching.EntryPath(url, hash);
			Start(() => FetchBundle(path, crc));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0u); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, Caching.VersionHash(version), crc); }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return LoadFromCacheOrDownload(url, hash, 0u); }
		// A crc other than 0 must equal the CRC-32 of the bundle file (see Caching.Crc32).
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url, hash, crc); }

		public override bool keepWaiting { get { return !m_Done; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : m_Progress; } }
		public string url { get { return m_Url; } }
		public string error { get { return m_Done ? m_Error : null; } }

		// The body received (also for an HTTP error status); empty until done.
		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				return m_Done && m_Bytes != null ? UnityJson.Text(m_Bytes, m_Encoding) : "";
			}
		}

		// A new texture of the image's size each time (8x8 when the data is no PNG or JPEG).
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(8, 8);
				if (m_Done) tex.LoadImage(bytes);
				return tex;
			}
		}

		// A clip of a WAV file's length; its loadState is Loading until the download ends, then
		// Loaded, or Failed when the data is not a PCM WAV file.
		public AudioClip audioClip
		{
			get
			{
				lock (m_Lock)
				{
					if (m_AudioClip == null)
					{
						m_AudioClip = AudioClip.Create("", 1, 1, 44100, false);
						m_AudioClip.m_LoadState = AudioDataLoadState.Loading;
						if (m_Done) FillClip();
					}
					return m_AudioClip;
				}
			}
		}
		void FillClip()
		{
			AudioClip read = m_Error == null ? AssetLoader.ReadWav("", m_Bytes) : null;
			if (read == null) { m_AudioClip.m_LoadState = AudioDataLoadState.Failed; return; }
			m_AudioClip.m_Samples = read.m_Samples;
			m_AudioClip.m_Channels = read.m_Channels;
			m_AudioClip.m_Frequency = read.m_Frequency;
			m_AudioClip.m_LoadState = AudioDataLoadState.Loaded;
		}

		// The bundle the data holds; null (with the error logged and kept in error) when it is not
		// a bundle or the same bundle is loaded already.
		public AssetBundle assetBundle
		{
			get
			{
				lock (m_Lock)
				{
					if (!m_Done) return null;
					m_BundleTaken = true;
					if (!m_BundleTried && m_Error == null)
					{
						m_BundleTried = true;
						ZipSource source = AssetBundle.Read(m_Bytes ?? new byte[0], m_Url, out string err);
						if (source != null) m_Bundle = AssetBundle.Open(source, BundleName(m_Url), out err);
						if (err != null) { m_Error = err; Debug.LogError(err); }
					}
					return m_Bundle;
				}
			}
		}

		// Aborts a request still running. A bundle that was made but never taken through
		// assetBundle is unloaded.
		public void Dispose()
		{
			WebRequest request;
			lock (m_Lock)
			{
				if (m_Disposed) return;
				m_Disposed = true;
				request = m_Request;
				if (m_Done && m_Bundle != null && !m_BundleTaken) m_Bundle.Unload(false);
				if (!m_Done) { m_Error = "Request aborted"; m_Done = true; }
			}
			try { request?.Abort(); } catch (Exception) { }
		}

		void Start(ThreadStart work)
		{
			var t = new Thread(() =>
			{
				try { work(); }
				catch (Exception e) { Finish(null, e.Message, null); }
			});
			t.IsBackground = true;
			t.Name = "WWW " + m_Url;
			t.Start();
		}

		void Finish(byte[] body, string error, AssetBundle bundle)
		{
			lock (m_Lock)
			{
				if (m_Disposed || m_Done)
				{
					bundle?.Unload(false);
					return;
				}
				m_Bytes = body;
				m_Error = error;
				if (bundle != null) { m_Bundle = bundle; m_BundleTried = true; }
				m_Progress = 1f;
				if (m_AudioClip != null) FillClip();
				m_Done = true;
			}
		}

		// The bundle's name: the last part of the url's path.
		static string BundleName(string url)
		{
			string path = url ?? "";
			if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) path = Uri.UnescapeDataString(uri.AbsolutePath);
			int q = path.IndexOfAny(new[] { '?', '#' });
			if (q >= 0) path = path.Substring(0, q);
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		// LoadFromCacheOrDownload: the cached file when there is one (and its crc matches), else
		// a download that is checked, opened and then cached.
		void FetchBundle(string path, uint crc)
		{
			byte[] data = null;
			string error = null;
			ZipSource source = null;
			if (File.Exists(path))
			{
				try { data = File.ReadAllBytes(path); } catch (IOException) { data = null; }
				if (data != null && crc != 0 && Caching.Crc32(data) != crc) data = null;
				if (data != null) source = AssetBundle.Read(data, m_Url, out error);
				if (source == null) { data = null; error = null; TryDelete(path); }
			}
			bool fetched = false;
			if (source == null)
			{
				data = Fetch(null, null, out error);
				fetched = error == null;
				if (error == null && crc != 0)
				{
					uint actual = Caching.Crc32(data);
					if (actual != crc) error = "CRC Mismatch. Provided " + crc.ToString("x") + ", calculated " + actual.ToString("x") + " from data. Will not load AssetBundle '" + m_Url + "'";
				}
				if (error == null) source = AssetBundle.Read(data, m_Url, out error);
				if (source != null) Store(path, data);
			}
			AssetBundle bundle = null;
			if (source != null)
			{
				lock (m_Lock)
					if (!m_Disposed) bundle = AssetBundle.Open(source, BundleName(m_Url), out error);
			}
			// Unity logs a bundle that could not be made; the log is written on the main thread.
			if (error != null && (fetched || bundle == null && source != null)) { string message = error; Engine.Post(() => Debug.LogError(message)); }
			Finish(data, error, bundle);
		}

		static void Store(string path, byte[] data)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				string tmp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
				File.WriteAllBytes(tmp, data);
				if (File.Exists(path)) File.Delete(path);
				File.Move(tmp, path);
			}
			catch (IOException e) { Debug.LogWarning("Could not cache the AssetBundle: " + e.Message); }
			catch (UnauthorizedAccessException e) { Debug.LogWarning("Could not cache the AssetBundle: " + e.Message); }
		}
		static void TryDelete(string path) { try { File.Delete(path); } catch (Exception) { } }

		// One request on this thread; the body, or null and the error.
		byte[] Fetch(byte[] postData, Dictionary<string, string> headers, out string error)
		{
			error = null;
			if (m_Url != null && m_Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				string file = new Uri(m_Url).LocalPath;
				if (!File.Exists(file)) { error = "Couldn't open file " + file; return null; }
				return File.ReadAllBytes(file);
			}
			WebRequest request;
			try { request = WebRequest.Create(m_Url); }
			catch (Exception e) when (e is UriFormatException || e is NotSupportedException || e is ArgumentNullException)
			{
				error = e is ArgumentNullException ? "URL is null" : "<url> malformed";
				return null;
			}
			lock (m_Lock)
			{
				if (m_Disposed) { error = "Request aborted"; return null; }
				m_Request = request;
			}
			var http = request as HttpWebRequest;
			request.Proxy = null;
			request.Method = postData != null ? "POST" : "GET";
			request.Timeout = Timeout.Infinite;
			if (http != null)
			{
				http.ReadWriteTimeout = Timeout.Infinite;
				http.ServicePoint.Expect100Continue = false;
				http.ServicePoint.ConnectionLimit = Math.Max(http.ServicePoint.ConnectionLimit, 32);
				http.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}
			if (postData != null) request.ContentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers) SetHeader(request, h.Key, h.Value);
			try
			{
				if (postData != null)
				{
					request.ContentLength = postData.Length;
					using (Stream s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				WebResponse response;
				try { response = request.GetResponse(); }
				catch (WebException e) when (e.Response is HttpWebResponse) { response = e.Response; }
				using (response)
				{
					var hr = response as HttpWebResponse;
					m_Encoding = Charset(response.ContentType);
					byte[] body = ReadAll(response);
					if (hr != null && ((int)hr.StatusCode < 200 || (int)hr.StatusCode > 299))
						error = (int)hr.StatusCode + " " + (string.IsNullOrEmpty(hr.StatusDescription) ? hr.StatusCode.ToString() : hr.StatusDescription);
					return body;
				}
			}
			catch (WebException e) { error = e.Message; return null; }
			catch (IOException e) { error = e.Message; return null; }
		}

		byte[] ReadAll(WebResponse response)
		{
			long total = response.ContentLength;
			using (Stream s = response.GetResponseStream())
			using (var ms = new MemoryStream())
			{
				var buffer = new byte[16384];
				int n;
				while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, n);
					if (total > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / total);
				}
				return ms.ToArray();
			}
		}

		static void SetHeader(WebRequest request, string key, string value)
		{
			var http = request as HttpWebRequest;
			try
			{
				switch (key.ToLowerInvariant())
				{
					case "content-type": request.ContentType = value; break;
					case "content-length": case "host": case "connection": case "expect": case "transfer-encoding": case "date": case "range": break;
					case "user-agent": if (http != null) http.UserAgent = value; break;
					case "accept": if (http != null) http.Accept = value; break;
					case "referer": if (http != null) http.Referer = value; break;
					default: request.Headers[key] = value; break;
				}
			}
			catch (ArgumentException e) { Debug.LogWarning("WWW: header " + key + " was not sent: " + e.Message); }
		}

		static Encoding Charset(string contentType)
		{
			if (string.IsNullOrEmpty(contentType)) return null;
			foreach (string part in contentType.Split(';'))
			{
				string p = part.Trim();
				if (!p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase)) continue;
				try { return Encoding.GetEncoding(p.Substring(8).Trim('"', ' ')); }
				catch (ArgumentException) { return null; }
			}
			return null;
		}
	}
}
