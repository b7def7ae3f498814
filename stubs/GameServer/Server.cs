// Stand-in for the game's PHP server: the HTTP plumbing.
// One Server = one fresh state. Requests are handled one at a time on the listener thread,
// so handlers need no locks. Routes (path -> handler) are listed in Server.Routes.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
	/// <summary>
	/// Serves the game's script and data requests on loopback. Each request's query string and
	/// form-urlencoded body are merged into one field map, and the body wins on a repeated key. The
	/// exact URL path picks a handler from the route table, and a missing route or a null reply
	/// becomes a 404. Requests are handled one after another on a single background thread, and
	/// Stop waits up to two seconds for it.
	/// </summary>
	public class Request
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();

		// a form (or query) field, "" when missing
		public string this[string field]
		{
			get { string v; return Form.TryGetValue(field, out v) ? v : string.Empty; }
		}
	}

	public class Reply
	{
		public int Status = 200;
		public string Type = "text/plain; charset=utf-8";
		public byte[] Body = new byte[0];

		public static implicit operator Reply(string text)
		{
			return text == null ? null : new Reply { Body = Encoding.UTF8.GetBytes(text) };
		}
	}

	public partial class Server
	{
		HttpListener _listener;
		Thread _thread;
		readonly Dictionary<string, Func<Request, Reply>> _routes;

		public int Port { get; private set; }

		// src/Assets/Resources: the data files served (and loaded by the game)
		public string ResourcesPath { get; private set; }

		public Server()
		{
			ResourcesPath = FindResources();
			_routes = Routes();
		}

		// Listens on 127.0.0.1:port (0 = a free port); returns the port.
		public int Start(int port)
		{
			for (int tries = 0; ; tries++)
			{
				int p = port != 0 ? port : FreePort();
				_listener = new HttpListener();
				_listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					_listener.Start();
					Port = p;
					break;
				}
				catch (HttpListenerException)
				{
					_listener.Close();
					if (port != 0 || tries >= 5)
						throw;
				}
			}
			_thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			_thread.Start();
			return Port;
		}

		public void Stop()
		{
			if (_listener == null)
				return;
			_listener.Close();
			_thread.Join(2000);
			_listener = null;
		}

		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static string FindResources()
		{
			string env = Environment.GetEnvironmentVariable("ANIMAL_RESOURCES");
			if (!string.IsNullOrEmpty(env))
				return env;
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "src", "Assets", "Resources");
				if (Directory.Exists(p))
					return p;
			}
			throw new DirectoryNotFoundException("src/Assets/Resources not found above " + AppContext.BaseDirectory + "; set ANIMAL_RESOURCES");
		}

		void Loop()
		{
			HttpListener listener = _listener;
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					Console.WriteLine("GameServer error: " + e);
					try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			Request req = new Request { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.AbsolutePath };
			AddFields(req.Form, ctx.Request.Url.Query);
			if (ctx.Request.HasEntityBody)
			{
				using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					AddFields(req.Form, r.ReadToEnd());
			}

			Func<Request, Reply> handler;
			Reply reply = _routes.TryGetValue(req.Path, out handler) ? handler(req) : null;
			if (reply == null)
				reply = new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("Not found") };

			StringBuilder line = new StringBuilder(req.Method + " " + req.Path);
			foreach (KeyValuePair<string, string> f in req.Form)
				line.Append(" " + f.Key + "=" + f.Value);
			Console.WriteLine(line + " -> " + reply.Status);

			ctx.Response.StatusCode = reply.Status;
			ctx.Response.ContentType = reply.Type;
			ctx.Response.ContentLength64 = reply.Body.Length;
			ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
			ctx.Response.Close();
		}

		// form-urlencoded body or query string
		static void AddFields(Dictionary<string, string> form, string text)
		{
			var fields = HttpUtility.ParseQueryString(text ?? string.Empty);
			foreach (string key in fields.AllKeys)
			{
				if (key != null)
					form[key] = fields[key];
			}
		}

		// a data file from src/Assets/Resources, null (404) when missing
		Reply Resource(string name)
		{
			string path = Path.Combine(ResourcesPath, name);
			if (!File.Exists(path))
				return null;
			Reply reply = new Reply { Body = File.ReadAllBytes(path) };
			if (name.EndsWith(".xml"))
				reply.Type = "text/xml; charset=utf-8";
			return reply;
		}
	}
}
