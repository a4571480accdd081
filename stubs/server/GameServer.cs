// Stand-in for the game's server: the form POSTs of ElbeTix.PlayerProfile (<name>.php) answered over HTTP on 127.0.0.1, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace StubServer {
	public class GameServer {
		class Mail {
			public int mid, senderID;
			public string sender, subject, message, reward, createTime;
			public bool isRead, isCollected;
		}

		class Player {
			public string pid, nick, device, fb = "", google = "", lang, model, token, save = "";
			public int checkinRow, checkinTotal, replyIndex;
			public DateTime lastCheckin = DateTime.MinValue;
			public HashSet<string> fbFriends = new HashSet<string>(), gFriends = new HashSet<string>();
			public Dictionary<string, int> scores = new Dictionary<string, int>(), stageBest = new Dictionary<string, int>();
			public List<Mail> mails = new List<Mail>();
			public List<KeyValuePair<string, int>> qna = new List<KeyValuePair<string, int>>();
			public List<string> logs = new List<string>();
		}

		class Transaction {
			public Player player;
			public string sku;
			public bool used;
		}

		// 1x1 white PNG, the answer to every GET (profile and share pictures).
		static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly string[] ScoreKeys = { "playerLvl", "coin", "trophy" };
		static readonly string[] Names = { "login", "language", "playerInfo", "checkin", "getMail", "updateMail", "QnAquery", "gamelog",
			"cloudSave", "updateFriend", "updateGFriend", "submitScore", "retreiveLeaderboard", "retreiveLeaderboardTop",
			"retreiveLeaderboardFrd", "submitStageScore", "retreiveStageScore", "extraLevel", "extraString", "iap-gp" };

		readonly object gate = new object();
		readonly JsonObject seed;
		readonly List<Player> players = new List<Player>();
		readonly Dictionary<string, Player> tokens = new Dictionary<string, Player>();
		readonly Dictionary<string, Transaction> transactions = new Dictionary<string, Transaction>();
		readonly Random random = new Random();
		int nextMid = 1;
		DateTime started;
		HttpListener listener;

		public GameServer(string seedFile) {
			if (seedFile == null) {
				seedFile = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "seed.json");
			}
			seed = JsonNode.Parse(File.ReadAllText(seedFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
			foreach (JsonNode s in seed["players"] as JsonArray ?? new JsonArray()) {
				Player p = new Player { pid = (string)s["pid"], nick = (string)s["nick"], fb = (string)s["fb"], google = (string)s["google"], save = Json(s["save"]) };
				p.fbFriends.UnionWith(s["friends"].AsArray().Select(x => (string)x));
				foreach (string k in ScoreKeys) {
					p.scores[k] = (int)s[k];
				}
				foreach (KeyValuePair<string, JsonNode> kv in s["stageBest"].AsObject()) {
					p.stageBest[kv.Key] = (int)kv.Value;
				}
				players.Add(p);
			}
		}

		/// <summary>
		/// Listens on 127.0.0.1 at the given port, or a free one when 0, and returns the base URL.
		/// </summary>
		public string Start(int port = 0) {
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			string url = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			started = DateTime.Now;
			HttpListener l = listener;
			Thread loop = new Thread(() => {
				while (l.IsListening) {
					HttpListenerContext ctx;
					try {
						ctx = l.GetContext();
					} catch {
						return;
					}
					ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
				}
			});
			loop.IsBackground = true;
			loop.Start();
			return url;
		}

		public void Stop() {
			if (listener != null) {
				listener.Close();
				listener = null;
			}
		}

		void Serve(HttpListenerContext ctx) {
			try {
				byte[] body;
				string type = "application/json; charset=utf-8";
				int status = 200;
				if (ctx.Request.HttpMethod != "POST") {
					body = Png;
					type = "image/png";
				} else {
					string text;
					using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) {
						text = r.ReadToEnd();
					}
					string name = ctx.Request.Url.AbsolutePath.TrimEnd('/');
					name = name.Substring(name.LastIndexOf('/') + 1);
					if (!name.EndsWith(".php")) {
						status = 404;
						text = Error("unknown request " + name);
					} else {
						name = name.Substring(0, name.Length - 4);
						lock (gate) {
							text = Post(name, ParseForm(text));
						}
						if (text == null) {
							status = 404;
							text = Error("unknown request " + name);
						}
					}
					if (text.Length > 0 && text[0] != '{') {
						type = "text/plain; charset=utf-8";
					}
					body = Encoding.UTF8.GetBytes(text);
				}
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			} catch {
				try { ctx.Response.Abort(); } catch { }
			}
		}

		static Dictionary<string, string> ParseForm(string text) {
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq);
				string v = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				form[Unescape(k)] = Unescape(v);
			}
			return form;
		}

		static string Unescape(string s) {
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static string Md5(string s) {
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
		}

		static string Json(JsonNode node) {
			return node.ToJsonString(JsonOut);
		}

		static string Error(string message) {
			return Json(new JsonObject { ["error"] = message });
		}

		static string Ok() {
			return Json(new JsonObject { ["status"] = "ok" });
		}

		static string F(Dictionary<string, string> f, string key) {
			string v;
			return f.TryGetValue(key, out v) ? v : null;
		}

		static int Int(string s) {
			int v;
			int.TryParse(s, out v);
			return v;
		}

		JsonObject Seed(string key) {
			return seed[key] as JsonObject ?? new JsonObject();
		}

		/// <summary>
		/// Answers one request by name; null for an unknown name. extraString answers plain text,
		/// and its errors start with "e" because the client tests the first character.
		/// </summary>
		string Post(string name, Dictionary<string, string> f) {
			if (Array.IndexOf(Names, name) < 0) {
				return null;
			}
			string game = F(f, "game") ?? string.Empty;
			if (name == "login") {
				return Login(f, game);
			}
			if (name == "language") {
				JsonNode texts = Seed("languages")[F(f, "lang") ?? string.Empty];
				return texts == null ? "{}" : Json(texts);
			}
			bool plain = name == "extraString";
			Player p;
			string token = F(f, "accessToken") ?? string.Empty;
			if (!tokens.TryGetValue(token, out p)) {
				return plain ? "error: unknown access token" : Error("unknown access token");
			}
			string hashed = game + token;
			switch (name) {
			case "updateMail":
				hashed += F(f, "mid") + F(f, "action");
				break;
			case "submitScore":
				for (int i = 0; F(f, "arg" + i) != null; i++) {
					hashed += F(f, "arg" + i);
				}
				break;
			case "submitStageScore":
				hashed = token + F(f, "stage") + F(f, "score");
				break;
			case "retreiveLeaderboard":
			case "retreiveLeaderboardTop":
			case "retreiveLeaderboardFrd":
				hashed += F(f, "scoreKey");
				break;
			case "iap-gp":
				hashed += F(f, "sku");
				break;
			}
			if (Md5(hashed) != F(f, "hash")) {
				return plain ? "error: hash mismatch" : Error("hash mismatch");
			}
			switch (name) {
			case "playerInfo": return Json(Info(p, true));
			case "checkin": return Checkin(p);
			case "getMail": return GetMail(p);
			case "updateMail": return UpdateMail(p, Int(F(f, "mid")), F(f, "action"));
			case "QnAquery": return QnA(p, F(f, "message"));
			case "gamelog":
				p.logs.Add(F(f, "key") + ": " + F(f, "log"));
				return Ok();
			case "cloudSave":
				if (F(f, "save") == null) {
					Console.WriteLine("Server: cloud save of " + p.nick + " sent (" + p.save.Length + " chars)");
					return Json(new JsonObject { ["save"] = p.save });
				}
				p.save = F(f, "save");
				Console.WriteLine("Server: cloud save of " + p.nick + " stored: " + p.save);
				return Ok();
			case "updateFriend":
			case "updateGFriend":
				HashSet<string> ids = new HashSet<string>((F(f, "friendList") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries));
				if (name == "updateFriend") {
					p.fbFriends = ids;
				} else {
					p.gFriends = ids;
				}
				return Json(new JsonObject { ["status"] = "ok", ["frdCount"] = Friends(p).Count });
			case "submitScore":
				for (int i = 0; i < ScoreKeys.Length && F(f, "arg" + i) != null; i++) {
					p.scores[ScoreKeys[i]] = Int(F(f, "arg" + i));
				}
				return Ok();
			case "retreiveLeaderboard":
			case "retreiveLeaderboardTop":
			case "retreiveLeaderboardFrd":
				return Leaderboard(p, name, F(f, "scoreKey") ?? string.Empty);
			case "submitStageScore": return StageScore(p, F(f, "stage") ?? string.Empty, Int(F(f, "score")));
			case "retreiveStageScore": return HiScores();
			case "extraLevel": return ExtraLevels(p);
			case "extraString":
				JsonNode s = Seed("extraStrings")[F(f, "name") ?? string.Empty];
				if (s == null) {
					return "error: no extra string " + F(f, "name");
				}
				return s is JsonValue ? s.GetValue<string>() : Json(s);
			default: return Iap(p, f);
			}
		}

		/// <summary>
		/// One player per fb id, google id or device, looked up in that order. A device player
		/// with no account of that kind yet is linked to the fb or google id sent.
		/// </summary>
		string Login(Dictionary<string, string> f, string game) {
			string device = F(f, "device") ?? string.Empty;
			if (Md5(game + device) != F(f, "hash")) {
				return Error("hash mismatch");
			}
			string fb = F(f, "fb"), google = F(f, "google");
			Player p = null;
			if (fb != null) {
				p = players.Find(x => x.fb == fb) ?? players.Find(x => x.device == device && x.fb.Length == 0);
			} else if (google != null) {
				p = players.Find(x => x.google == google) ?? players.Find(x => x.device == device && x.google.Length == 0);
			} else {
				p = players.Find(x => x.device == device);
			}
			if (p == null) {
				p = new Player { device = device, nick = F(f, "nick") ?? string.Empty };
				do {
					p.pid = random.Next(100000000, 1000000000).ToString();
				} while (players.Exists(x => x.pid == p.pid));
				players.Add(p);
				foreach (JsonNode m in seed["newPlayerMail"] as JsonArray ?? new JsonArray()) {
					AddMail(p, (string)m["sender"], (int?)m["senderID"] ?? 0, (string)m["subject"], (string)m["message"], (string)m["reward"]);
				}
			}
			if (fb != null) {
				p.fb = fb;
			}
			if (google != null) {
				p.google = google;
			}
			p.lang = F(f, "lang");
			p.model = F(f, "model");
			p.token = Guid.NewGuid().ToString("N");
			tokens[p.token] = p;
			return Json(new JsonObject { ["accessToken"] = p.token, ["pid"] = p.pid });
		}

		void AddMail(Player p, string sender, int senderID, string subject, string message, string reward) {
			p.mails.Add(new Mail {
				mid = nextMid++, sender = sender ?? string.Empty, senderID = senderID, subject = subject ?? string.Empty,
				message = message ?? string.Empty, reward = reward ?? string.Empty,
				createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
			});
		}

		/// <summary>
		/// checkinRow is the running streak: kept while the last check-in was today or yesterday,
		/// 0 after a missed day. canCollect is 1 while today's check-in is not taken.
		/// </summary>
		JsonObject Info(Player p, bool friends) {
			DateTime today = DateTime.Now.Date;
			JsonObject o = new JsonObject {
				["pid"] = p.pid, ["nick"] = p.nick, ["googleID"] = p.google, ["fbID"] = p.fb,
				["checkinRow"] = p.lastCheckin >= today.AddDays(-1) ? p.checkinRow : 0,
				["checkinTotal"] = p.checkinTotal,
				["canCollect"] = p.lastCheckin == today ? 0 : 1
			};
			if (friends) {
				o["frdCount"] = Friends(p).Count;
			}
			return o;
		}

		string Checkin(Player p) {
			DateTime today = DateTime.Now.Date;
			if (p.lastCheckin == today) {
				return Error("already checked in today");
			}
			p.checkinRow = p.lastCheckin == today.AddDays(-1) ? p.checkinRow % 7 + 1 : 1;
			p.checkinTotal++;
			p.lastCheckin = today;
			return Json(Info(p, false));
		}

		string GetMail(Player p) {
			JsonArray a = new JsonArray();
			for (int i = p.mails.Count - 1; i >= 0; i--) {
				Mail m = p.mails[i];
				a.Add(new JsonObject {
					["mid"] = m.mid, ["sender"] = m.sender, ["senderID"] = m.senderID, ["subject"] = m.subject,
					["message"] = m.message, ["isRead"] = m.isRead ? 1 : 0, ["isCollected"] = m.isCollected ? 1 : 0,
					["createTime"] = m.createTime, ["reward"] = m.reward
				});
			}
			return Json(new JsonObject { ["array"] = a });
		}

		string UpdateMail(Player p, int mid, string action) {
			Mail m = p.mails.Find(x => x.mid == mid);
			if (m == null) {
				return Error("no such mail");
			}
			switch (action) {
			case "Open":
				m.isRead = true;
				break;
			case "Check":
				break;
			case "Delete":
				p.mails.Remove(m);
				break;
			case "CollectAttachment":
				if (m.reward.Length == 0) {
					return Error("no attachment");
				}
				if (m.isCollected) {
					return Error("already collected");
				}
				m.isCollected = true;
				m.isRead = true;
				break;
			default:
				return Error("unknown action");
			}
			return Json(new JsonObject { ["status"] = action });
		}

		/// <summary>
		/// With a message, stores the question and one reply from the seed's replies in turn;
		/// without, the thread newest first.
		/// </summary>
		string QnA(Player p, string message) {
			if (message != null) {
				if (message.Length == 0) {
					return Error("empty message");
				}
				p.qna.Add(new KeyValuePair<string, int>(message, 0));
				JsonArray replies = seed["qnaReplies"] as JsonArray;
				if (replies != null && replies.Count > 0) {
					p.qna.Add(new KeyValuePair<string, int>((string)replies[p.replyIndex++ % replies.Count], 1));
				}
				return Ok();
			}
			JsonArray a = new JsonArray();
			for (int i = p.qna.Count - 1; i >= 0; i--) {
				a.Add(new JsonObject { ["message"] = p.qna[i].Key, ["QnA"] = p.qna[i].Value });
			}
			return Json(new JsonObject { ["array"] = a });
		}

		/// <summary>
		/// The other players whose fb or google id is in the lists the player sent.
		/// </summary>
		List<Player> Friends(Player p) {
			return players.FindAll(x => x != p && (x.fb.Length > 0 && p.fbFriends.Contains(x.fb) || x.google.Length > 0 && p.gFriends.Contains(x.google)));
		}

		static int Score(Player p, string key) {
			int v;
			return p.scores.TryGetValue(key, out v) ? v : 0;
		}

		/// <summary>
		/// Plain: up to 5 rows above and below the player. Top: the first 10. Frd: the player and
		/// the friends, ranked among themselves.
		/// </summary>
		string Leaderboard(Player p, string name, string key) {
			List<Player> list = name == "retreiveLeaderboardFrd" ? Friends(p) : new List<Player>(players);
			if (name == "retreiveLeaderboardFrd") {
				list.Add(p);
			}
			list = list.OrderByDescending(x => Score(x, key)).ThenBy(x => players.IndexOf(x)).ToList();
			int from = 0, to = list.Count;
			if (name == "retreiveLeaderboardTop") {
				to = Math.Min(10, list.Count);
			} else if (name == "retreiveLeaderboard") {
				int me = list.IndexOf(p);
				from = Math.Max(0, me - 5);
				to = Math.Min(list.Count, me + 6);
			}
			JsonArray a = new JsonArray();
			for (int i = from; i < to; i++) {
				a.Add(new JsonObject { ["rank"] = i + 1, ["nick"] = list[i].nick, [key] = Score(list[i], key), ["isMe"] = list[i] == p ? 1 : 0 });
			}
			return Json(new JsonObject { ["array"] = a });
		}

		/// <summary>
		/// Keeps the best score; the seed's loot for the stage is mailed to the player and
		/// answered as "type,enum,amount", or "-1,0,0" when the stage has none.
		/// </summary>
		string StageScore(Player p, string stage, int score) {
			int best;
			p.stageBest[stage] = p.stageBest.TryGetValue(stage, out best) ? Math.Max(best, score) : score;
			string loot = (string)Seed("loot")[stage];
			if (loot == null) {
				return Json(new JsonObject { ["loot"] = "-1,0,0" });
			}
			JsonObject m = Seed("lootMail");
			AddMail(p, (string)m["sender"], (int?)m["senderID"] ?? 0, (string)m["subject"], ((string)m["message"] ?? string.Empty).Replace("{stage}", stage), loot);
			return Json(new JsonObject { ["loot"] = loot });
		}

		string HiScores() {
			Dictionary<string, int> hi = new Dictionary<string, int>();
			foreach (Player x in players) {
				foreach (KeyValuePair<string, int> kv in x.stageBest) {
					int v;
					hi[kv.Key] = hi.TryGetValue(kv.Key, out v) ? Math.Max(v, kv.Value) : kv.Value;
				}
			}
			JsonArray a = new JsonArray();
			foreach (KeyValuePair<string, int> kv in hi) {
				a.Add(new JsonObject { ["stage"] = kv.Key, ["hiScore"] = kv.Value });
			}
			return Json(new JsonObject { ["array"] = a });
		}

		/// <summary>
		/// The seed's extra levels. A timed one (remainSec > 0) counts down from the server's start
		/// and is left out once its time is up; one is taken when the player has reached star1 on
		/// every stage of its levelName.
		/// </summary>
		string ExtraLevels(Player p) {
			JsonObject levels = Seed("extraLevels");
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> kv in levels) {
				double remain = (double?)kv.Value["remainSec"] ?? 0;
				if (remain > 0) {
					remain = Math.Floor(remain - (DateTime.Now - started).TotalSeconds);
					if (remain <= 0) {
						continue;
					}
				}
				JsonNode data = kv.Value["levelData"];
				string levelName = (string)data["levelName"];
				bool taken = levels.All(l => (string)l.Value["levelData"]["levelName"] != levelName
					|| p.stageBest.ContainsKey(l.Key) && p.stageBest[l.Key] >= ((int?)l.Value["levelData"]["star1"] ?? 0));
				o[kv.Key] = new JsonObject { ["levelData"] = data.DeepClone(), ["remainSec"] = remain, ["taken"] = taken ? 1 : 0 };
			}
			return Json(o);
		}

		/// <summary>
		/// With sku only: a new transaction id as "payload". With tid, receipt and signature: "sku"
		/// when the tid was issued to this player for this sku, not used before, and the receipt
		/// (the billing's purchase JSON) names the sku and carries the tid as developerPayload.
		/// </summary>
		string Iap(Player p, Dictionary<string, string> f) {
			string sku = F(f, "sku") ?? string.Empty, tid = F(f, "tid");
			if (tid == null) {
				tid = Guid.NewGuid().ToString("N");
				transactions[tid] = new Transaction { player = p, sku = sku };
				return Json(new JsonObject { ["payload"] = tid });
			}
			Transaction t;
			if (!transactions.TryGetValue(tid, out t) || t.player != p || t.sku != sku || t.used) {
				return Error("unknown transaction");
			}
			if (F(f, "receipt") == null || F(f, "signature") == null) {
				return Error("missing receipt");
			}
			JsonNode receipt;
			try {
				receipt = JsonNode.Parse(F(f, "receipt"));
			} catch (JsonException) {
				return Error("bad receipt");
			}
			string payload = ((string)receipt?["developerPayload"] ?? string.Empty).Replace("\"", string.Empty).Replace("\\", string.Empty);
			if ((string)receipt?["productId"] != sku || payload != tid) {
				return Error("receipt does not match");
			}
			t.used = true;
			return Json(new JsonObject { ["sku"] = sku });
		}
	}
}
