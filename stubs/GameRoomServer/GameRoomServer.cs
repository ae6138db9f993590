// Stand-in for the game room web services: an HTTP server on 127.0.0.1 answering the form posts of
// /Services/GameRoomWebService.asmx/<Method> and /GamesServices/mahjongService.asmx/<Method> with ASMX-style XML,
// and serving placeholder avatars at /avatars/<id>.png.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameRoomServerStandIn
{
	public sealed class GameRoomServer : IDisposable
	{
		private const string GameRoomService = "services/gameroomwebservice.asmx/";
		private const string MahjongService = "gamesservices/mahjongservice.asmx/";

		private readonly GameRoomState state = new GameRoomState();
		private readonly Dictionary<string, Func<Call, string>> methods = new Dictionary<string, Func<Call, string>>();
		private HttpListener listener;

		/// <summary>Port 0 picks a free port.</summary>
		public GameRoomServer(int port)
		{
			Port = port != 0 ? port : FreePort();
			AddGameRoomMethods();
			AddMahjongMethods();
		}

		public int Port { get; }

		/// <summary>Receives one line per request (and password reminders); null for silence.</summary>
		public Action<string> Log { get; set; }

		/// <summary>How long a session lives after its creation or last ProlongGamerSession (15 minutes).</summary>
		public TimeSpan SessionLifetime
		{
			get { lock (state) return state.SessionLifetime; }
			set { lock (state) state.SessionLifetime = value; }
		}

		public void Start()
		{
			if (listener != null)
				throw new InvalidOperationException("The server is already started.");
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			HttpListener own = listener;
			Task.Run(() => Accept(own));
		}

		public void Dispose()
		{
			if (listener == null)
				return;
			listener.Close();
			listener = null;
		}

		#region Methods
		private void AddGameRoomMethods()
		{
			Add(GameRoomService, "CreateNewGamerSessionWithType", c => Xml.String(state.CreateSession(c["SessionType"])));
			Add(GameRoomService, "ProlongGamerSession", c => Xml.Bool(state.Prolong(c["gamerSessionID"])));
			Add(GameRoomService, "QuitGameSession", c => Xml.Bool(state.Quit(c["gamerSessionID"])));
			Add(GameRoomService, "CheckScreenname", c => Xml.Bool(state.IsNameFree(c["nickname"])));
			Add(GameRoomService, "CheckEmail", c => Xml.Bool(state.IsEmailUsed(c["email"])));
			Add(GameRoomService, "RegisterNewUser", c => Xml.Bool(state.Register(c["name"], c["email"], c["password"], c["gamerSessionID"])));
			Add(GameRoomService, "Login", c => Xml.Bool(state.Login(c["email"], c["password"], c["gamerSessionID"])));
			Add(GameRoomService, "LoginFacebook", c => Xml.Bool(state.LoginFacebook(c["gamerSessionID"], c["FacebookToken"])));
			Add(GameRoomService, "LogOut", c => Xml.Bool(state.LogOut(c["gamerSessionID"])));
			Add(GameRoomService, "RestorePassword", c =>
			{
				bool known = state.RestorePassword(c["email"], c["gamerSessionID"]);
				if (known && Log != null)
					Log("RestorePassword: a password reminder would be mailed to " + c["email"].Trim());
				return Xml.Bool(known);
			});
			Add(GameRoomService, "GetSelfID", c => Xml.Long(state.GetSelfId(c["gamerSessionID"])));
			Add(GameRoomService, "GetGameUserCard", c =>
			{
				long id = c.Long("userID");
				return Xml.UserCard(state.GetUserName(c["gamerSessionID"], id), c.AvatarUrl(id.ToString()));
			});
			Add(GameRoomService, "CommitLeaderBoard", c => Xml.Bool(state.CommitLeaderBoard(c["gamerSessionID"], c.Int("gameID"), c["DataString"])));
		}

		private void AddMahjongMethods()
		{
			Add(MahjongService, "CommitGameResult", c => Xml.Bool(state.CommitGameResult(c["gamerSessionID"], c.Int("layoutID"), c.Long("gametime"), c.Bool("victory"))));
			Add(MahjongService, "GetLeaderBoardUserPos", c => Xml.LeaderBoardInfo(state.GetUserPosition(c["gamerSessionID"], c.Int("layoutID")), c));
			Add(MahjongService, "GetLeaderBoard", c => Xml.LeaderBoard(state.GetTopList(c["gamerSessionID"], c.Int("layoutID"), c.Int("startPosition"), c.Int("quantityPositions")), c));
			Add(MahjongService, "GetQuantityPlayers", c => Xml.Int(state.CountPlayers(c["gamerSessionID"], c.Int("layoutID"))));
			Add(MahjongService, "GetPlayerStats", c => Xml.Statistics(state.GetStats(c["gamerSessionID"])));
		}

		private void Add(string service, string method, Func<Call, string> answer)
		{
			methods.Add(service + method.ToLowerInvariant(), answer);
		}
		#endregion

		#region HTTP
		private async Task Accept(HttpListener own)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await own.GetContextAsync();
				}
				catch (Exception)
				{
					return; // closed
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.TrimStart('/');
			int status = 200;
			try
			{
				string lower = path.ToLowerInvariant();
				Func<Call, string> answer;
				if (lower.StartsWith("avatars/") && lower.EndsWith(".png") && request.HttpMethod == "GET")
				{
					byte[] png = AvatarPng.Make(path.Substring(8, path.Length - 12));
					status = png == null ? 404 : 200;
					Reply(context, status, "image/png", png ?? new byte[0]);
				}
				else if (methods.TryGetValue(lower, out answer) && request.HttpMethod == "POST")
				{
					string body;
					using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
						body = reader.ReadToEnd();
					string host = string.IsNullOrEmpty(request.UserHostName) ? "127.0.0.1:" + Port : request.UserHostName;
					var call = new Call(body, "http://" + host);
					string xml;
					lock (state)
						xml = answer(call);
					Reply(context, status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
				}
				else if (lower.StartsWith(GameRoomService) || lower.StartsWith(MahjongService))
				{
					throw new ServiceException("Request format is unrecognized for URL unexpectedly ending in '/"
						+ path.Substring(path.LastIndexOf('/') + 1) + "' (" + request.HttpMethod + ").");
				}
				else
				{
					status = 404;
					Reply(context, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Not found: /" + path));
				}
			}
			catch (Exception e)
			{
				status = 500;
				string text = e is ServiceException ? "System.InvalidOperationException: " + e.Message : e.ToString();
				try
				{
					Reply(context, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
				}
				catch (Exception)
				{
					// The client has gone.
				}
			}
			if (Log != null)
				Log(request.HttpMethod + " /" + path + " -> " + status);
		}

		private static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
		{
			HttpListenerResponse response = context.Response;
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
		#endregion

		/// <summary>
		/// The fields of one form post (the first of repeated names counts). A missing or unconvertible
		/// parameter fails the call as ASMX does.
		/// </summary>
		internal sealed class Call
		{
			private readonly Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			private readonly string baseUrl;

			public Call(string body, string baseUrl)
			{
				this.baseUrl = baseUrl;
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					if (!fields.ContainsKey(name))
						fields.Add(name, eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1)));
				}
			}

			public string this[string name]
			{
				get
				{
					string value;
					if (!fields.TryGetValue(name, out value))
						throw new ServiceException("Missing parameter: " + name + ".");
					return value;
				}
			}

			public int Int(string name)
			{
				return Parse<int>(name, int.TryParse);
			}

			public long Long(string name)
			{
				return Parse<long>(name, long.TryParse);
			}

			public bool Bool(string name)
			{
				return Parse<bool>(name, bool.TryParse);
			}

			private delegate bool TryParse<T>(string text, out T value);

			private T Parse<T>(string name, TryParse<T> tryParse)
			{
				T value;
				if (!tryParse(this[name].Trim(), out value))
					throw new ServiceException("Cannot convert '" + this[name] + "' to " + typeof(T) + " (parameter " + name + ").");
				return value;
			}

			public string AvatarUrl(string id)
			{
				return baseUrl + "/avatars/" + id + ".png";
			}
		}
	}
}
