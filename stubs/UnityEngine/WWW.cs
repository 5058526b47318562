// Stand-in for UnityEngine.WWW and WWWForm (declarations; the HTTP behaviour is another part's).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, System.IDisposable
	{
		public WWW(string url) { this.url = url; }
		public WWW(string url, WWWForm form) { this.url = url; }
		public WWW(string url, byte[] postData) { this.url = url; }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; }

		public string url { get; private set; }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public bool isDone { get; internal set; }
		public string error { get; internal set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public byte[] bytes { get; internal set; }
		public Dictionary<string, string> responseHeaders { get; internal set; } = new Dictionary<string, string>();
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (bytes != null) t.LoadImage(bytes);
				return t;
			}
		}
		public AudioClip audioClip { get { return new AudioClip(); } }

		public override bool keepWaiting { get { return !isDone; } }

		public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadImage(bytes); }

		public static string EscapeURL(string s) { return System.Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return System.Uri.UnescapeDataString(s ?? ""); }

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, System.Convert.ToBase64String(contents)); }

		public Dictionary<string, string> headers { get { return m_Headers; } }

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
