// Stands in for the game server: the HTTP side, which tests can also start in-process.
//
// Envelope (the client's side is Obnedor.MFRequest): the client POSTs to <base URL><request code>
// (e.g. http://127.0.0.1:8080/main_status) a body that is the request's parameter string:
// "uuid=<player id>&appver=<app version>" followed by the caller's "&key=value" pieces, whose values
// are JSON or plain text, URL-escaped or not. The reply is JSON:
// {"response_code":"2000","server_time":"yyyyMMddHHmmss" (Japan time),"maintenance":0,
//  "appver":"ok" or "ng","message":"","data":{...} or null}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Game game = new Game();

		public int Port { get; private set; }

		/// <summary>While true every request is answered with the maintenance mark and no data.</summary>
		public bool Maintenance { get; set; }

		/// <summary>Clients below this app version get the app-version mark "ng".</summary>
		public string MinAppVersion { get; set; }

		/// <summary>The downloadable files that resource_list names (none unless set) and the URL they are under.</summary>
		public List<string> ResourceFiles { get { return game.ResourceFiles; } }
		public string ResourceRoot { get { return game.ResourceRoot; } set { game.ResourceRoot = value; } }

		public Server(int port)
		{
			Port = port;
			MinAppVersion = "0.0.0";
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
		}

		/// <summary>A loopback port that is free now.</summary>
		public static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			if (listener.IsListening) listener.Stop();
		}

		public void Dispose()
		{
			Stop();
			listener.Close();
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			try
			{
				string code = context.Request.Url.AbsolutePath.Trim('/');
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				Dictionary<string, string> param = ParseParams(body);

				DateTime now = Game.Now();
				var reply = new Dictionary<string, object>();
				string appver;
				param.TryGetValue("appver", out appver);
				Reply result;
				if (Maintenance) result = new Reply("2000", null);
				else lock (game) result = game.Handle(code, param, now);
				reply["response_code"] = result.Code;
				reply["server_time"] = now.ToString("yyyyMMddHHmmss");
				reply["maintenance"] = Maintenance ? 1 : 0;
				reply["appver"] = Game.CompareVersion(appver, MinAppVersion) < 0 ? "ng" : "ok";
				reply["message"] = result.Code == "2000" ? string.Empty : "error " + result.Code;
				reply["data"] = result.Data;
				Write(context, 200, JsonSerializer.Serialize(reply));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try { Write(context, 500, e.Message); } catch (Exception) { }
			}
		}

		static void Write(HttpListenerContext context, int status, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>"&a=1&b=[...]" into a=1, b=[...]; each value is form-unescaped once ('+' is a space).</summary>
		static Dictionary<string, string> ParseParams(string body)
		{
			var param = new Dictionary<string, string>();
			foreach (string piece in body.Split('&'))
			{
				if (piece.Length == 0) continue;
				int eq = piece.IndexOf('=');
				string key = eq < 0 ? piece : piece.Substring(0, eq);
				string value = eq < 0 ? string.Empty : piece.Substring(eq + 1);
				param[Unescape(key)] = Unescape(value);
			}
			return param;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}

	/// <summary>A reply's response code and data (null for none).</summary>
	struct Reply
	{
		public readonly string Code;
		public readonly object Data;

		public Reply(string code, object data)
		{
			Code = code;
			Data = data;
		}

		public static Reply Ok(object data) { return new Reply("2000", data); }
		public static Reply Error(string code) { return new Reply(code, null); }
	}
}
