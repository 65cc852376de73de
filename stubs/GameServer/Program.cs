// Stands in for the game's server on this machine: gameService.php (si, upd, kpa, rfh), get_service.php, user_info.php, friends.php, get_news.php, premium_packages.php and errorLogService.php.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	/// <summary>
	/// Usage: GameServer --port N --data FOLDER [--default-game FOLDER]
	/// FOLDER keeps users.json (each user's game data and friends), errorlog.txt and the news served, news.json (a
	/// JSON array of news entries as the client reads them; none when it is missing). A new user's farm
	/// is built from the *_default_0.bytes files of --default-game (the game's Resources/Data folder).
	/// A user's "deliveries" in users.json (garage entries from outside the game, {_id, u, c: {et, i, e}})
	/// go to the client with its next keep-alive and stay until the client reports them redeemed.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] _args)
		{
			int port = 0;
			string dataFolder = null;
			string defaultGameFolder = null;
			for (int i = 0; i + 1 < _args.Length; i += 2)
			{
				switch (_args[i])
				{
					case "--port": port = int.Parse(_args[i + 1]); break;
					case "--data": dataFolder = _args[i + 1]; break;
					case "--default-game": defaultGameFolder = _args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + _args[i]); return 2;
				}
			}
			if (port <= 0 || dataFolder == null)
			{
				Console.Error.WriteLine("usage: GameServer --port N --data FOLDER [--default-game FOLDER]");
				return 2;
			}

			Console.WriteLine("GameServer: stands in for the game's server (gameService.php and backend services) on 127.0.0.1:" + port);
			WebApplication app = Start(port, dataFolder, defaultGameFolder);
			app.WaitForShutdown();
			return 0;
		}

		/// <summary>
		/// Starts answering on 127.0.0.1:_port and returns the running server (StopAsync ends it).
		/// </summary>
		public static WebApplication Start(int _port, string _dataFolder, string _defaultGameFolder)
		{
			var server = new Server(new UserStore(_dataFolder, _defaultGameFolder), _dataFolder);
			WebApplicationBuilder builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			WebApplication app = builder.Build();
			app.Urls.Add("http://127.0.0.1:" + _port);
			app.Run(server.Handle);
			app.StartAsync().GetAwaiter().GetResult();
			return app;
		}
	}

	/// <summary>
	/// The request checksums as the client writes them: MD5(text + Key(service name)), where the key is
	/// the MD5 of the name followed by the name reversed (HarborMaster.CMiscUtils.Calculate).
	/// </summary>
	public static class Checksum
	{
		public const string GameService = "CHTTPGameServiceRequest";
		public const string UserInfo = "CAlvarioInteractionManagerImpl";
		public const string ErrorLog = "CHTTPLogManager";

		public static string Md5(string _text)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(_text));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		public static string Key(string _name)
		{
			char[] reversed = _name.ToCharArray();
			Array.Reverse(reversed);
			return Md5(_name + new string(reversed));
		}

		public static string Sum(string _text, string _name)
		{
			return Md5(_text + Key(_name));
		}
	}

	public class User
	{
		public string Id;
		public string DeviceId;
		public string Token;
		public string SessionId;
		public string Name;
		public JsonObject Game = new JsonObject();
		// deliveries not yet redeemed by the client
		public JsonArray Deliveries = new JsonArray();
		// friend id -> state as the client numbers it (Friend.EState: 1 FRIEND, 2 SENT_REQUEST, ...)
		public Dictionary<string, int> Friends = new Dictionary<string, int>();
		public int LastLogin = -1;
		public int LastUpdate = -1;
		public int LastRequest = -1;
	}

	/// <summary>
	/// Users in memory, written to FOLDER/users.json after every change.
	/// </summary>
	public class UserStore
	{
		private readonly string m_file;
		private readonly string m_defaultGameFolder;
		private readonly List<User> m_users = new List<User>();
		private int m_nextId = 1001;

		public UserStore(string _folder, string _defaultGameFolder)
		{
			Directory.CreateDirectory(_folder);
			m_file = Path.Combine(_folder, "users.json");
			m_defaultGameFolder = _defaultGameFolder;
			if (File.Exists(m_file))
			{
				JsonArray users = JsonNode.Parse(File.ReadAllText(m_file)).AsArray();
				foreach (JsonNode node in users)
				{
					var user = new User();
					user.Id = (string)node["id"];
					user.DeviceId = (string)node["udid"];
					user.Token = (string)node["token"];
					user.SessionId = (string)node["sid"];
					user.Name = (string)node["name"];
					user.Game = node["game"].AsObject().DeepClone().AsObject();
					user.Deliveries = node["deliveries"]?.DeepClone().AsArray() ?? new JsonArray();
					foreach (KeyValuePair<string, JsonNode> friend in node["friends"].AsObject())
					{
						user.Friends[friend.Key] = (int)friend.Value;
					}
					user.LastLogin = (int)node["last_login"];
					user.LastUpdate = (int)node["last_upd"];
					user.LastRequest = (int)node["last_req"];
					m_users.Add(user);
					m_nextId = Math.Max(m_nextId, int.Parse(user.Id) + 1);
				}
			}
		}

		public IEnumerable<User> Users { get { return m_users; } }

		public User ById(string _id) { return m_users.FirstOrDefault(u => u.Id == _id); }

		public User BySession(string _sid)
		{
			return string.IsNullOrEmpty(_sid) ? null : m_users.FirstOrDefault(u => u.SessionId == _sid);
		}

		/// <summary>
		/// The user known by the device id or portal token, else a new one with the starting farm.
		/// </summary>
		public User SignIn(string _deviceId, string _token)
		{
			User user = null;
			if (!string.IsNullOrEmpty(_token))
			{
				user = m_users.FirstOrDefault(u => u.Token == _token);
			}
			if (user == null && !string.IsNullOrEmpty(_deviceId))
			{
				user = m_users.FirstOrDefault(u => u.DeviceId == _deviceId);
			}
			if (user == null)
			{
				user = new User();
				user.Id = (m_nextId++).ToString();
				user.Name = "Player" + user.Id;
				user.DeviceId = _deviceId;
				user.Token = string.IsNullOrEmpty(_token) ? null : _token;
				user.Game = DefaultGame();
				m_users.Add(user);
			}
			user.SessionId = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			Save();
			return user;
		}

		public void Remove(User _user)
		{
			m_users.Remove(_user);
			foreach (User other in m_users)
			{
				other.Friends.Remove(_user.Id);
			}
			Save();
		}

		/// <summary>
		/// The default savegame parts merged into one game container, as a first local start does.
		/// </summary>
		private JsonObject DefaultGame()
		{
			var game = new JsonObject();
			if (m_defaultGameFolder == null)
			{
				return game;
			}
			foreach (string file in Directory.GetFiles(m_defaultGameFolder, "*_default_0.bytes").OrderBy(f => f))
			{
				JsonObject part = JsonNode.Parse(File.ReadAllText(file)).AsObject();
				foreach (KeyValuePair<string, JsonNode> category in part)
				{
					game[category.Key] = category.Value.DeepClone();
				}
			}
			return game;
		}

		public void Save()
		{
			var users = new JsonArray();
			foreach (User user in m_users)
			{
				var friends = new JsonObject();
				foreach (KeyValuePair<string, int> friend in user.Friends)
				{
					friends[friend.Key] = friend.Value;
				}
				users.Add(new JsonObject
				{
					["id"] = user.Id,
					["udid"] = user.DeviceId,
					["token"] = user.Token,
					["sid"] = user.SessionId,
					["name"] = user.Name,
					["game"] = user.Game.DeepClone(),
					["deliveries"] = user.Deliveries.DeepClone(),
					["friends"] = friends,
					["last_login"] = user.LastLogin,
					["last_upd"] = user.LastUpdate,
					["last_req"] = user.LastRequest,
				});
			}
			string tmp = m_file + ".tmp";
			File.WriteAllText(tmp, users.ToJsonString());
			File.Move(tmp, m_file, true);
		}
	}

	public class Server
	{
		// Friend.EState of the client.
		private const int UNFRIENDED = 0, FRIEND = 1, SENT_REQUEST = 2, RECEIVED_REQUEST = 3, SENT_REJECTION = 4, RECEIVED_REJECTION = 5;
		// Answers the client takes as server error codes (negative numbers).
		private const int ERR_CHECKSUM = -10, ERR_SESSION = -11, ERR_REQUEST = -12;

		private static readonly byte[] AvatarPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYPj/HwADAgH/iVfbOQAAAABJRU5ErkJggg==");

		private readonly UserStore m_store;
		private readonly string m_errorLogFile;
		private readonly string m_newsFile;
		private readonly object m_lock = new object();

		public Server(UserStore _store, string _dataFolder)
		{
			m_store = _store;
			m_errorLogFile = Path.Combine(_dataFolder, "errorlog.txt");
			m_newsFile = Path.Combine(_dataFolder, "news.json");
		}

		private static int Now()
		{
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public async Task Handle(HttpContext _context)
		{
			HttpRequest request = _context.Request;
			IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : null;
			string path = request.Path.Value ?? string.Empty;
			int slash = path.LastIndexOf('/');
			string file = path.Substring(slash + 1);
			// The services' base url is wherever this file was asked for.
			string baseUrl = "http://" + request.Host + path.Substring(0, Math.Max(slash, 0));

			if (file == "avatar.png")
			{
				_context.Response.ContentType = "image/png";
				await _context.Response.Body.WriteAsync(AvatarPng);
				return;
			}
			string answer;
			lock (m_lock)
			{
				switch (file)
				{
					case "gameService.php": answer = GameService(form); break;
					case "get_service.php": answer = new JsonObject { ["url"] = baseUrl, ["ovr"] = false }.ToJsonString(); break;
					case "user_info.php": answer = UserInfo(request.Query["cmd"], request.Query["sid"], form, baseUrl); break;
					case "friends.php": answer = Friends(request.Query["cmd"], request.Query["sid"], request.Query["id"]); break;
					case "get_news.php": answer = File.Exists(m_newsFile) ? JsonNode.Parse(File.ReadAllText(m_newsFile)).ToJsonString() : "[]"; break;
					case "premium_packages.php": answer = PremiumPackages(); break;
					case "errorLogService.php": answer = ErrorLog(form); break;
					default:
						_context.Response.StatusCode = 404;
						answer = "unknown service " + path;
						break;
				}
			}
			Console.WriteLine("GameServer: " + request.Method + " " + path + request.QueryString + " -> " + (answer.Length > 120 ? answer.Substring(0, 120) + "..." : answer));
			_context.Response.ContentType = "text/plain";
			await _context.Response.WriteAsync(answer);
		}

		// ============================================================ gameService.php

		/// <summary>
		/// msg = {t, d, seq, v, p, ts, sid}, sum = MD5(msg + key). The answer is {msg, sum} where msg is
		/// the URL-escaped {seq, data} and sum the MD5 of that escaped text plus the key.
		/// </summary>
		private string GameService(IFormCollection _form)
		{
			string msg = _form?["msg"];
			string sum = _form?["sum"];
			if (string.IsNullOrEmpty(msg))
			{
				return ERR_REQUEST.ToString();
			}
			JsonObject request = JsonNode.Parse(msg).AsObject();
			string seq = Text(request["seq"]);
			if (sum != Checksum.Sum(msg, Checksum.GameService))
			{
				return GameServiceAnswer(seq, ERR_CHECKSUM);
			}
			User user = m_store.BySession(Text(request["sid"]));
			if (user == null)
			{
				return GameServiceAnswer(seq, ERR_SESSION);
			}
			JsonNode data = request["d"];
			JsonNode result;
			switch (Text(request["t"]))
			{
				case "si": result = SignIn(user); break;
				case "upd": result = UpdateGame(user, data as JsonObject); break;
				case "kpa": result = new JsonObject { ["now"] = Now(), ["dlvr"] = user.Deliveries.DeepClone() }; break;
				case "rfh": result = ForeignHarbor(user, data); break;
				default: result = ERR_REQUEST; break;
			}
			user.LastRequest = Now();
			m_store.Save();
			return GameServiceAnswer(seq, result);
		}

		private static string GameServiceAnswer(string _seq, JsonNode _data)
		{
			string message = Uri.EscapeDataString(new JsonObject { ["seq"] = _seq, ["data"] = _data }.ToJsonString());
			return new JsonObject { ["msg"] = message, ["sum"] = Checksum.Sum(message, Checksum.GameService) }.ToJsonString();
		}

		/// <summary>
		/// The intervals and times the client requires, with the user's game containers on the same level.
		/// </summary>
		private JsonNode SignIn(User _user)
		{
			var result = new JsonObject
			{
				["keep_alive"] = 47,
				["sync"] = 5,
				["now"] = Now(),
				["last_upd"] = _user.LastUpdate,
				["last_req"] = _user.LastRequest,
				["last_login"] = _user.LastLogin,
				["dlb_last_claim"] = -1,
				["dlb_level"] = 0,
			};
			foreach (KeyValuePair<string, JsonNode> category in _user.Game)
			{
				result[category.Key] = category.Value.DeepClone();
			}
			// The helps done on this farm since the last login ("c" false): who helped, and what the helps gave, summed by
			// resource ({t, s, a}); the owner has them with this answer ("c" true).
			List<JsonObject> helps = (_user.Game["v"] as JsonArray)?.OfType<JsonObject>().Where(h => Text(h["c"]) == "false").ToList();
			if (helps?.Count > 0)
			{
				var resources = new JsonArray();
				foreach (IGrouping<string, JsonNode> items in helps.SelectMany(h => h["r"] as JsonArray ?? new JsonArray()).GroupBy(r => Text(r["t"]) + "/" + Text(r["s"])))
				{
					JsonObject sum = items.First().DeepClone().AsObject();
					sum["a"] = items.Sum(r => int.Parse(Text(r["a"])));
					resources.Add(sum);
				}
				var visitors = new JsonArray(helps.Select(h => Text(h["h"])).Distinct().Select(id => (JsonNode)id).ToArray());
				result["visits"] = new JsonObject { ["visitors"] = visitors, ["r"] = resources };
				helps.ForEach(h => h["c"] = true);
			}
			_user.LastLogin = Now();
			return result;
		}

		/// <summary>
		/// Each category's entries are merged by their uid "u": an entry with id "i" -1 (or a "d" flag in
		/// the garage) is removed, a known one takes the keys sent, a new one is added. KPI data is not
		/// kept; reported deliveries ("dlvr", by "_id") leave the pending ones. Answers 0 (OK).
		/// </summary>
		private JsonNode UpdateGame(User _user, JsonObject _data)
		{
			if (_data == null)
			{
				return ERR_REQUEST;
			}
			foreach (KeyValuePair<string, JsonNode> category in _data)
			{
				if (category.Key == "k" || !(category.Value is JsonArray))
				{
					continue;
				}
				if (category.Key == "dlvr")
				{
					// redeemed (or discarded) deliveries leave the user's pending ones
					foreach (JsonNode done in category.Value.AsArray())
					{
						_user.Deliveries.OfType<JsonObject>().Where(d => Text(d["_id"]) == Text(done?["_id"])).ToList().ForEach(d => _user.Deliveries.Remove(d));
					}
					continue;
				}
				foreach (JsonNode entry in category.Value.AsArray())
				{
					if (!(entry is JsonObject changed))
					{
						continue;
					}
					// Help actions ("v") are kept on the farm helped, with its owner "o", where a visit and the friend list read them.
					User keeper = category.Key == "v" ? m_store.ById(Text(changed["o"])) ?? _user : _user;
					JsonArray list = keeper.Game[category.Key] as JsonArray;
					if (list == null)
					{
						list = new JsonArray();
						keeper.Game[category.Key] = list;
					}
					string uid = Text(changed["u"]) ?? "0";
					JsonObject stored = list.OfType<JsonObject>().FirstOrDefault(e => (Text(e["u"]) ?? "0") == uid);
					bool destroyed = Text(changed["i"]) == "-1" || (category.Key == "g" && changed["d"] != null);
					if (category.Key == "v" && Text(changed["lc"]) == "true" && Text(stored?["lc"]) != "true")
					{
						// a help just done: its helper, and not yet reported to the owner (SignIn)
						changed["h"] = _user.Id;
						changed["c"] = false;
					}
					if (destroyed)
					{
						if (stored != null)
						{
							list.Remove(stored);
						}
					}
					else if (stored != null)
					{
						foreach (KeyValuePair<string, JsonNode> field in changed)
						{
							stored[field.Key] = field.Value?.DeepClone();
						}
					}
					else
					{
						list.Add(changed.DeepClone());
					}
				}
			}
			_user.LastUpdate = Now();
			return 0;
		}

		/// <summary>
		/// A value as text, whether the client wrote it as a JSON string or a number.
		/// </summary>
		private static string Text(JsonNode _node)
		{
			if (_node == null)
			{
				return null;
			}
			if (_node is JsonValue value && value.TryGetValue(out string text))
			{
				return text;
			}
			return _node.ToJsonString();
		}

		/// <summary>
		/// {g: the friend's game containers, v: the help actions kept on that farm}.
		/// </summary>
		private JsonNode ForeignHarbor(User _user, JsonNode _data)
		{
			User friend = m_store.ById(Text(_data?["id"]));
			if (friend == null)
			{
				return ERR_REQUEST;
			}
			return new JsonObject
			{
				["g"] = friend.Game.DeepClone(),
				["v"] = friend.Game["v"]?.DeepClone() ?? new JsonArray(),
			};
		}

		// ============================================================ backend services

		/// <summary>
		/// cmd=getdata: form p = {p, v, t?, s?, udid?}, s = MD5(p + key); answers {id, img, sid, name}.
		/// cmd=link adds the portal token to the signed-in user, cmd=delete removes the user.
		/// </summary>
		private string UserInfo(string _cmd, string _sid, IFormCollection _form, string _baseUrl)
		{
			if (_cmd == "delete")
			{
				User current = m_store.BySession(_sid);
				if (current == null)
				{
					return ERR_SESSION.ToString();
				}
				m_store.Remove(current);
				return "1";
			}
			string p = _form?["p"];
			string s = _form?["s"];
			if (string.IsNullOrEmpty(p))
			{
				return ERR_REQUEST.ToString();
			}
			if (s != Checksum.Sum(p, Checksum.UserInfo))
			{
				return ERR_CHECKSUM.ToString();
			}
			JsonNode parameters = JsonNode.Parse(p);
			string deviceId = Text(parameters["udid"]);
			string token = Text(parameters["t"]);
			if (_cmd == "link")
			{
				User current = m_store.BySession(_sid);
				if (current == null || string.IsNullOrEmpty(token))
				{
					return ERR_SESSION.ToString();
				}
				current.Token = token;
				m_store.Save();
				return "1";
			}
			if (_cmd != "getdata")
			{
				return ERR_REQUEST.ToString();
			}
			User user = m_store.SignIn(deviceId, token);
			var answer = new JsonObject
			{
				["id"] = user.Id,
				["img"] = _baseUrl + "/avatar.png",
				["sid"] = user.SessionId,
				["name"] = user.Name,
			};
			if (!string.IsNullOrEmpty(user.Token))
			{
				answer["portalid"] = user.Id;
			}
			return answer.ToJsonString();
		}

		/// <summary>
		/// getlist answers the user's list [{id, st, name, img, xp, pic, v, x}]; add (by id or name), accept,
		/// reject and delete change both sides and answer the changed entry.
		/// </summary>
		private string Friends(string _cmd, string _sid, string _id)
		{
			User user = m_store.BySession(_sid);
			if (user == null)
			{
				return ERR_SESSION.ToString();
			}
			if (_cmd == "getlist")
			{
				var list = new JsonArray();
				foreach (KeyValuePair<string, int> friend in user.Friends)
				{
					User other = m_store.ById(friend.Key);
					if (other != null)
					{
						list.Add(FriendEntry(other, friend.Value));
					}
				}
				return list.ToJsonString();
			}
			// The player names the friend to add by the name the game shows, or by the id.
			User target = m_store.ById(_id) ?? m_store.Users.FirstOrDefault(u => u.Name == _id);
			if (target == null || target == user)
			{
				return ERR_REQUEST.ToString();
			}
			int mine, theirs;
			switch (_cmd)
			{
				case "add": mine = SENT_REQUEST; theirs = RECEIVED_REQUEST; break;
				case "accept": mine = FRIEND; theirs = FRIEND; break;
				case "reject": mine = SENT_REJECTION; theirs = RECEIVED_REJECTION; break;
				case "delete": mine = UNFRIENDED; theirs = UNFRIENDED; break;
				default: return ERR_REQUEST.ToString();
			}
			if (mine == UNFRIENDED)
			{
				user.Friends.Remove(target.Id);
				target.Friends.Remove(user.Id);
			}
			else
			{
				user.Friends[target.Id] = mine;
				target.Friends[user.Id] = theirs;
			}
			m_store.Save();
			return FriendEntry(target, mine).ToJsonString();
		}

		private static JsonObject FriendEntry(User _friend, int _state)
		{
			JsonNode player = (_friend.Game["d"] as JsonArray)?.FirstOrDefault();
			JsonNode preferences = (_friend.Game["x"] as JsonArray)?.FirstOrDefault();
			return new JsonObject
			{
				["id"] = _friend.Id,
				["st"] = _state,
				["name"] = _friend.Name,
				["img"] = string.Empty,
				["xp"] = player?["xp"]?.DeepClone() ?? 0,
				["pic"] = preferences?["pic"]?.DeepClone() ?? 0,
				["v"] = (_friend.Game["v"] as JsonArray)?.Count(h => Text(h?["lc"]) == "true") ?? 0, // help actions done on that farm
				["x"] = 1,
			};
		}

		/// <summary>
		/// Two packages in the form CPremiumPackageData reads; items are garage entries {et, i, e}.
		/// </summary>
		private static string PremiumPackages()
		{
			var packages = new JsonArray
			{
				Package(1, "Starter pack", "A lodge and 500 coins", 99, 50, new JsonObject
				{
					["1"] = new JsonObject { ["et"] = 1, ["i"] = 13, ["e"] = new JsonObject { ["i"] = 13, ["s"] = 1 } },
					["2"] = new JsonObject { ["et"] = 4, ["i"] = -1, ["e"] = new JsonObject { ["a"] = 500, ["s"] = -1, ["t"] = 0 } },
				}),
				Package(2, "Horse pack", "An Arabian horse and a saddle", 149, 0, new JsonObject
				{
					["1"] = new JsonObject { ["et"] = 2, ["i"] = 5001, ["e"] = new JsonObject { ["i"] = 5001, ["lvl"] = 0, ["lv"] = 0 } },
					["2"] = new JsonObject { ["et"] = 3, ["i"] = 11000002, ["e"] = new JsonObject { ["i"] = 11000002, ["c"] = 1 } },
				}),
			};
			return packages.ToJsonString();
		}

		private static JsonObject Package(int _id, string _title, string _desc, int _price, int _discount, JsonObject _items)
		{
			return new JsonObject
			{
				["_id"] = _id,
				["begin"] = new JsonObject { ["sec"] = 0, ["usec"] = 0 },
				["end"] = new JsonObject { ["sec"] = -1, ["usec"] = 0 },
				["title"] = _title,
				["desc"] = _desc,
				["items"] = _items,
				["price"] = _price,
				["discount"] = _discount,
				["max"] = 1,
				["lang"] = "eng",
				["enabled"] = 1,
			};
		}

		/// <summary>
		/// msg = JSON array of log entries, sum = MD5(msg + key); kept in errorlog.txt.
		/// </summary>
		private string ErrorLog(IFormCollection _form)
		{
			string msg = _form?["msg"];
			if (string.IsNullOrEmpty(msg) || _form["sum"] != Checksum.Sum(msg, Checksum.ErrorLog))
			{
				return ERR_CHECKSUM.ToString();
			}
			File.AppendAllText(m_errorLogFile, msg + Environment.NewLine);
			return "1";
		}
	}
}
