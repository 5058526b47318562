// Stand-in for the game's web server: a minimal HTTP/1.1 listener (one request a connection) that
// hands each request to the API and writes its status and body back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
	public class HttpRequest
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
	}

	public class HttpResponse
	{
		public int Status = 200;
		public string Body = "";
		public string ContentType = "application/json";
		// A file's bytes, sent in place of Body.
		public byte[] Data;
		public HttpResponse(int status, string body) { Status = status; Body = body; }
	}

	public class HttpServer
	{
		readonly TcpListener listener;
		readonly Func<HttpRequest, HttpResponse> handler;
		public int Port { get; private set; }

		public HttpServer(IPAddress address, int port, Func<HttpRequest, HttpResponse> handler)
		{
			this.handler = handler;
			listener = new TcpListener(address, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true, Name = "http" }.Start();
		}

		public void Stop() { listener.Stop(); }

		void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				HttpResponse response;
				try
				{
					HttpRequest request = Read(stream);
					if (request == null) return;
					response = handler(request);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					response = new HttpResponse(500, "{\"error\":\"Internal error\"}");
				}
				byte[] body = response.Data ?? Encoding.UTF8.GetBytes(response.Body ?? "");
				string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}; charset=utf-8\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
					response.Status, Reason(response.Status), response.ContentType, body.Length);
				try
				{
					stream.Write(Encoding.ASCII.GetBytes(head));
					stream.Write(body);
				}
				catch (IOException) { }
			}
		}

		static string Reason(int status)
		{
			switch (status)
			{
			case 200: return "OK";
			case 400: return "Bad Request";
			case 401: return "Unauthorized";
			case 404: return "Not Found";
			case 422: return "Unprocessable Entity";
			case 500: return "Internal Server Error";
			// Codes not listed here get the reason phrase Error, so 403 goes out as 403 Error
			// rather than 403 Forbidden; HTTP clients are meant to go by the code alone.
			default: return "Error";
			}
		}

		static HttpRequest Read(Stream stream)
		{
			string line = ReadLine(stream);
			// An empty first line ends the connection with no reply, whereas an HTTP/1.1 server is
			// meant to skip blank lines that come before the request line.
			if (string.IsNullOrEmpty(line)) return null;
			string[] parts = line.Split(' ');
			HttpRequest request = new HttpRequest { Method = parts[0] };
			string target = parts.Length > 1 ? parts[1] : "/";
			int q = target.IndexOf('?');
			request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
			if (q >= 0) ParseForm(target.Substring(q + 1), request.Fields);
			while (!string.IsNullOrEmpty(line = ReadLine(stream)))
			{
				int c = line.IndexOf(':');
				if (c > 0) request.Headers[line.Substring(0, c).Trim()] = line.Substring(c + 1).Trim();
			}
			string length, encoding;
			// Any body, chunked or sized by Content-Length, is read as URL-encoded form fields
			// whatever its Content-Type says. A Content-Length that is not a number throws and is
			// answered with 500 rather than 400.
			if (request.Headers.TryGetValue("Transfer-Encoding", out encoding) && encoding.Contains("chunked"))
			{
				MemoryStream body = new MemoryStream();
				int size;
				while ((size = Convert.ToInt32((ReadLine(stream) ?? "0").Split(';')[0].Trim(), 16)) > 0)
				{
					body.Write(ReadBytes(stream, size));
					ReadLine(stream);
				}
				ReadLine(stream);
				ParseForm(Encoding.UTF8.GetString(body.ToArray()), request.Fields);
			}
			else if (request.Headers.TryGetValue("Content-Length", out length) && int.Parse(length) > 0)
				ParseForm(Encoding.UTF8.GetString(ReadBytes(stream, int.Parse(length))), request.Fields);
			return request;
		}

		static byte[] ReadBytes(Stream stream, int count)
		{
			byte[] bytes = new byte[count];
			int read = 0, n;
			while (read < count && (n = stream.Read(bytes, read, count - read)) > 0) read += n;
			return read == count ? bytes : bytes.AsSpan(0, read).ToArray();
		}

		static string ReadLine(Stream stream)
		{
			List<byte> bytes = new List<byte>();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n') if (b != '\r') bytes.Add((byte)b);
			return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
		}

		public static void ParseForm(string text, Dictionary<string, string> into)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int e = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((e < 0 ? pair : pair.Substring(0, e)).Replace('+', ' '));
				into[key] = e < 0 ? "" : Uri.UnescapeDataString(pair.Substring(e + 1).Replace('+', ' '));
			}
		}
	}
}
