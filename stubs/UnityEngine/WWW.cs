// Stand-in for UnityEngine.WWW and WWWForm: a real HTTP request (GET, or POST with the data given),
// sent on a worker when the WWW is made and finished on the main thread at the start of a later
// frame (the frame waits for the answer, up to EngineHost.HttpWaitSeconds of real time, so that
// simulated time does not run past a request). Host names go through EngineHost.HostMap like a
// hosts file ("name" -> "127.0.0.1:port" or another name); only this machine is reached: any other
// host fails as an unreachable one does; a name mapped to this machine is asked over plain HTTP,
// as the stand-in servers speak. Redirects are followed through the same map.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		const string CannotResolve = "Cannot resolve destination host";
		const string CannotConnect = "Cannot connect to destination host";

		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
		static readonly List<WWW> s_Pending = new List<WWW>();

		sealed class Response
		{
			internal byte[] body;
			internal Dictionary<string, string> headers;
			internal string error;
		}

		readonly Task<Response> m_Task;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly int m_Frame;
		readonly DateTime m_Started = DateTime.UtcNow;
		bool m_Disposed;

		static WWW()
		{
			EngineHost.FrameStart += CompleteDue;
			EngineHost.ResetAll += () =>
			{
				foreach (WWW w in s_Pending.ToArray()) w.Dispose();
				s_Pending.Clear();
			};
		}

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Frame = Time.frameCount;
			Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			if (postData != null && !h.Keys.Any(k => string.Equals(k, "Content-Type", StringComparison.OrdinalIgnoreCase)))
				h["Content-Type"] = "application/x-www-form-urlencoded";
			CancellationToken token = m_Cancel.Token;
			m_Task = Task.Run(() => Send(url, postData, h, token));
			s_Pending.Add(this);
		}

		public string url { get; private set; }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// In this stub both progress values read 0 until the request finishes and 1 after it,
		/// unlike Unity, where they report the share transferred so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// Stays 0 here until the request finishes, unlike Unity, where it counts bytes as they
		/// arrive.
		/// </summary>
		public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }

		// A blank texture of the image's size (8x8 when the data is no PNG or JPEG).
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				t.name = url;
				return t;
			}
		}

		/// <summary>
		/// Each read gives a new empty clip here and ignores the downloaded bytes, unlike Unity,
		/// which builds the clip from the response.
		/// </summary>
		public AudioClip audioClip { get { return new AudioClip(); } }

		public override bool keepWaiting { get { return !isDone; } }

		public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadImage(bytes); }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }

		public void Dispose()
		{
			if (m_Disposed) return;
			m_Disposed = true;
			m_Cancel.Cancel();
			s_Pending.Remove(this);
		}

		#region Transport
		// The address the host map gives for a URL, or null when it is not on this machine.
		static Uri Map(Uri uri)
		{
			for (int i = 0; i < 8; i++)
			{
				string host = uri.Host;
				if (IsLocal(host)) return uri;
				string to;
				if (!EngineHost.HostMap.TryGetValue(host, out to))
					to = EngineHost.HostMap.FirstOrDefault(kv => string.Equals(kv.Key, host, StringComparison.OrdinalIgnoreCase)).Value;
				if (string.IsNullOrEmpty(to)) return null;
				UriBuilder b = new UriBuilder(uri);
				int colon = to.LastIndexOf(':');
				if (colon > 0 && to.IndexOf(']') < colon && int.TryParse(to.Substring(colon + 1), out int port))
				{
					b.Host = to.Substring(0, colon);
					b.Port = port;
				}
				else b.Host = to;
				if (IsLocal(b.Host)) b.Scheme = "http";
				uri = b.Uri;
			}
			return null;
		}

		static bool IsLocal(string host)
		{
			IPAddress ip;
			return host == "localhost" || (IPAddress.TryParse(host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip));
		}

		static Response Send(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				return new Response { error = "<url> malformed", body = new byte[0], headers = new Dictionary<string, string>() };
			for (int redirects = 0; ; redirects++)
			{
				Uri target = Map(uri);
				if (target == null) return Failed(CannotResolve);
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> h in headers)
				{
					string key = h.Key.ToLowerInvariant();
					if (key == "content-type" && request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					else if (key != "content-type" && key != "content-length" && key != "host") request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				HttpResponseMessage response;
				try
				{
					response = s_Client.SendAsync(request, token).GetAwaiter().GetResult();
				}
				catch (OperationCanceledException)
				{
					return Failed("aborted");
				}
				catch (HttpRequestException)
				{
					return Failed(CannotConnect);
				}
				int code = (int)response.StatusCode;
				if (code >= 300 && code < 400 && response.Headers.Location != null && redirects < 10)
				{
					uri = new Uri(uri, response.Headers.Location);
					if (code == 303) postData = null;
					continue;
				}
				Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				string reason = response.ReasonPhrase ?? "";
				result["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + reason;
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
					result[h.Key] = string.Join(", ", h.Value);
				byte[] body;
				try
				{
					body = response.Content.ReadAsByteArrayAsync(token).GetAwaiter().GetResult();
				}
				catch (Exception e) when (e is IOException || e is HttpRequestException || e is OperationCanceledException)
				{
					return Failed(CannotConnect);
				}
				return new Response
				{
					body = body,
					headers = result,
					error = code >= 200 && code < 300 ? null : (code + " " + reason).Trim()
				};
			}
		}

		static Response Failed(string error) { return new Response { error = error, body = new byte[0], headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) }; }

		// At the start of a frame: finishes the requests made in earlier frames, waiting for their answers.
		static void CompleteDue()
		{
			foreach (WWW w in s_Pending.ToArray())
			{
				if (w.m_Frame >= Time.frameCount) continue;
				if (!w.m_Task.IsCompleted)
				{
					TimeSpan left = w.m_Started.AddSeconds(EngineHost.HttpWaitSeconds) - DateTime.UtcNow;
					if (left > TimeSpan.Zero) ((IAsyncResult)w.m_Task).AsyncWaitHandle.WaitOne(left);
					if (!w.m_Task.IsCompleted) continue;
				}
				s_Pending.Remove(w);
				if (w.m_Disposed) continue;
				Response r = w.m_Task.IsFaulted ? Failed(CannotConnect) : w.m_Task.Result;
				w.bytes = r.body;
				w.responseHeaders = r.headers;
				w.error = r.error;
				w.isDone = true;
			}
		}
		#endregion
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<Part> m_Parts = new List<Part>();
		readonly string m_Boundary;

		sealed class Part
		{
			internal string name;
			internal byte[] data;
			internal string fileName;
			internal string mimeType;
		}

		public WWWForm()
		{
			const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			System.Random random = new System.Random();
			m_Boundary = new string(Enumerable.Range(0, 40).Select(i => chars[random.Next(chars.Length)]).ToArray());
		}

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
			m_Parts.Add(new Part { name = fieldName, data = e.GetBytes(value ?? ""), mimeType = "text/plain; charset=\"" + e.WebName + "\"" });
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Parts.Add(new Part { name = fieldName, data = contents ?? new byte[0], fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream" });
		}

		bool Multipart { get { return m_Parts.Any(p => p.fileName != null); } }

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}

		// The fields url-encoded, or as multipart/form-data once binary data is added.
		public byte[] data
		{
			get
			{
				if (!Multipart)
				{
					StringBuilder sb = new StringBuilder();
					foreach (KeyValuePair<string, string> f in m_Fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (Part p in m_Parts)
				{
					Write("--" + m_Boundary + "\r\n");
					Write("Content-Type: " + p.mimeType + "\r\n");
					Write("Content-disposition: form-data; name=\"" + p.name + "\"" + (p.fileName != null ? "; filename=\"" + p.fileName + "\"" : "") + "\r\n\r\n");
					ms.Write(p.data, 0, p.data.Length);
					Write("\r\n");
				}
				Write("--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
