// Stand-in for the game's own server (R2): an HttpListener on 127.0.0.1 answering the paths of R2Settings' URLs from what it was sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class R2Call
{
	public string Method;
	public string Path;
	public Dictionary<string, string> Query;
	public string Body;
}

public class R2Server : IDisposable
{
	private const int WORLD_TOKEN = 1;

	private class Player
	{
		public int m_index;
		public string m_game;
		public string m_token;
		public string m_name;
		public bool m_hasLocation;
		public double m_lat;
		public double m_lon;
		public Dictionary<string, double> m_scores = new Dictionary<string, double>();
	}

	private int m_port;
	private string m_tweakFolder;
	private string m_developerToken;
	private HttpListener m_listener;
	private Thread m_thread;
	private readonly object m_lock = new object();
	private readonly List<R2Call> m_calls = new List<R2Call>();
	private readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
	private readonly Dictionary<string, Player> m_playersByIdentity = new Dictionary<string, Player>();
	private readonly Dictionary<string, string> m_nameOwners = new Dictionary<string, string>();
	private readonly Dictionary<string, string> m_userNames = new Dictionary<string, string>();
	private readonly Dictionary<string, Dictionary<string, long>> m_inventories = new Dictionary<string, Dictionary<string, long>>();
	private readonly List<JsonObject> m_offers = new List<JsonObject>();

	// port 0 picks a free port; tweakFolder holds the tweak files served by /v1/content/ (null: none);
	// developerToken, when given, must come in the X-R2-Developer header of every request.
	public R2Server(int port = 0, string tweakFolder = null, string developerToken = null)
	{
		m_port = port;
		m_tweakFolder = tweakFolder;
		m_developerToken = developerToken;
	}

	public string BaseUrl
	{
		get { return "http://127.0.0.1:" + m_port; }
	}

	// added to the server's clock when it answers a time sync
	public TimeSpan ClockOffset { get; set; }

	public R2Call[] Calls
	{
		get { lock (m_lock) { return m_calls.ToArray(); } }
	}

	// the query of each analytics call (ZALTAVANAnalytics' GET v1/track/)
	public Dictionary<string, string>[] Tracked
	{
		get { lock (m_lock) { return m_calls.Where(c => c.Path.TrimEnd('/') == "/v1/track").Select(c => c.Query).ToArray(); } }
	}

	// an offer the offer wall answers with, on every page
	public void AddOffer(string name, string publisher, string url, string iconUrl, string description, int price, int payout)
	{
		lock (m_lock)
		{
			m_offers.Add(new JsonObject { ["name"] = name, ["publisher"] = publisher, ["url"] = url, ["icon_url"] = iconUrl, ["description"] = description, ["price"] = price, ["payout"] = payout });
		}
	}

	public void Start()
	{
		if (m_listener != null)
		{
			return;
		}
		for (int attempt = 0; ; ++attempt)
		{
			int port = m_port;
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try
			{
				listener.Start();
			}
			catch (HttpListenerException)
			{
				listener.Close();
				if (m_port != 0 || attempt >= 5)
				{
					throw;
				}
				continue;
			}
			m_port = port;
			m_listener = listener;
			break;
		}
		m_thread = new Thread(Serve);
		m_thread.IsBackground = true;
		m_thread.Name = "R2Server";
		m_thread.Start();
	}

	public void Stop()
	{
		HttpListener listener = m_listener;
		if (listener == null)
		{
			return;
		}
		m_listener = null;
		listener.Close();
		m_thread.Join(2000);
		m_thread = null;
	}

	public void Dispose()
	{
		Stop();
	}

	private void Serve()
	{
		HttpListener listener = m_listener;
		while (listener != null && listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				lock (m_lock)
				{
					Handle(context);
				}
			}
			catch (Exception e)
			{
				try
				{
					Reply(context, 500, Meta(500, e.Message));
				}
				catch (Exception)
				{
				}
			}
		}
	}

	private void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string body = string.Empty;
		if (request.HasEntityBody)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
		}
		Dictionary<string, string> query = new Dictionary<string, string>();
		foreach (string key in request.QueryString.AllKeys)
		{
			if (key != null)
			{
				query[key] = request.QueryString[key];
			}
		}
		string path = request.Url.AbsolutePath;
		m_calls.Add(new R2Call { Method = request.HttpMethod, Path = Uri.UnescapeDataString(path), Query = query, Body = body });

		if (!string.IsNullOrEmpty(m_developerToken) && request.Headers["X-R2-Developer"] != m_developerToken)
		{
			Reply(context, 401, Meta(401, "unknown developer token"));
			return;
		}

		string[] s = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
		string method = request.HttpMethod;
		string route = string.Join("/", s.Select((p, i) => IsVariable(s, i) ? "*" : p));
		switch (method + " " + route)
		{
			case "GET v1/sync":
				ReplyBytes(context, 200, Encoding.ASCII.GetBytes((DateTimeOffset.UtcNow + ClockOffset).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture)), "text/plain");
				return;
			case "GET v1/content":
				TweakFile(context, query, false);
				return;
			case "GET v1/content/version":
				TweakFile(context, query, true);
				return;
			case "PUT v1/user":
				User(context, Parse(body));
				return;
			case "POST v1/inventory/purchase":
				Inventory(context, Parse(body), "purchase");
				return;
			case "POST v1/inventory/consume":
				Inventory(context, Parse(body), "consume");
				return;
			case "GET v1/track":
				Reply(context, 200, Meta(200, null));
				return;
			case "POST api/v2/games/*/identify":
				Identify(context, s[3], Parse(body));
				return;
			case "POST api/v2/games/*/players/*/events":
				Event(context, s[3], s[5], Parse(body));
				return;
			case "GET api/v2/games/*/local_leaderboards":
				Leaderboards(context, s[3], null, WORLD_TOKEN.ToString(), query);
				return;
			case "GET api/v2/games/*/local_leaderboards/*":
				Leaderboards(context, s[3], null, s[5], query);
				return;
			case "GET api/v2/players/*/games/*/local_leaderboards":
				Leaderboards(context, s[5], s[3], null, query);
				return;
			case "POST api/v2/players/*/payment/verification":
				Verification(context, Parse(body));
				return;
			case "GET v3/apps/*/users/*/offer_walls.json":
				JsonObject offers = Meta(200, null);
				offers["response"] = new JsonObject { ["recommendations"] = new JsonObject { ["total"] = m_offers.Count, ["data"] = new JsonArray(m_offers.Select(o => o.DeepClone()).ToArray()) } };
				Reply(context, 200, offers);
				return;
		}
		Reply(context, 404, Meta(404, "no such resource: " + method + " " + path));
	}

	// segments that carry a token or an id
	private static bool IsVariable(string[] s, int i)
	{
		if (i == 0 || s.Length < 3)
		{
			return false;
		}
		string prev = s[i - 1];
		if (s[0] == "api")
		{
			return prev == "games" || prev == "players" || prev == "local_leaderboards";
		}
		return s[0] == "v3" && (prev == "apps" || prev == "users");
	}

	//---------------------------------------
	// tweak files: {folder}/{name}.bin (or {name}); the version is the file's last write time in Unix seconds
	private void TweakFile(HttpListenerContext context, Dictionary<string, string> query, bool versionOnly)
	{
		string name;
		query.TryGetValue("name", out name);
		string file = null;
		if (!string.IsNullOrEmpty(m_tweakFolder) && !string.IsNullOrEmpty(name) && Path.GetFileName(name) == name && name != "..")
		{
			foreach (string candidate in new string[] { Path.Combine(m_tweakFolder, name + ".bin"), Path.Combine(m_tweakFolder, name) })
			{
				if (File.Exists(candidate))
				{
					file = candidate;
					break;
				}
			}
		}
		if (file == null)
		{
			Reply(context, 404, Meta(404, "no tweak file " + name));
			return;
		}
		long version = new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds();
		if (versionOnly)
		{
			JsonObject answer = Meta(200, null);
			answer["response"] = new JsonObject { ["name"] = name, ["version"] = version };
			Reply(context, 200, answer);
			return;
		}
		string sent;
		long current;
		if (query.TryGetValue("version", out sent) && long.TryParse(sent, NumberStyles.Integer, CultureInfo.InvariantCulture, out current) && current >= version)
		{
			Reply(context, 200, Meta(304, "tweak file " + name + " is up to date"));
			return;
		}
		ReplyBytes(context, 200, File.ReadAllBytes(file), "application/octet-stream");
	}

	//---------------------------------------
	// user names: one owner per name and game; the status strings are the ones R2User reads
	private void User(HttpListenerContext context, JsonObject body)
	{
		string game = Str(body, "app_token") ?? string.Empty;
		string uid = Str(body, "app_uid");
		string name = (Str(body, "name") ?? string.Empty).Trim();
		if (string.IsNullOrEmpty(uid) || name.Length == 0)
		{
			Reply(context, 400, Meta(400, "app_uid and a non-empty name are required"));
			return;
		}
		string key = game + "\n" + name.ToLowerInvariant();
		string user = game + "\n" + uid;
		string owner;
		string current;
		m_userNames.TryGetValue(user, out current);
		string status;
		if (m_nameOwners.TryGetValue(key, out owner) && owner != uid)
		{
			status = "NOT AVAILABLE";
		}
		else if (current == name)
		{
			status = "ALREADY UP-TO-DATE";
		}
		else
		{
			if (current != null)
			{
				m_nameOwners.Remove(game + "\n" + current.ToLowerInvariant());
			}
			m_nameOwners[key] = uid;
			m_userNames[user] = name;
			status = current == null ? "CREATED" : "UPDATED";
		}
		JsonObject answer = Meta(200, null);
		answer["response"] = new JsonObject { ["status"] = status, ["name"] = status == "NOT AVAILABLE" ? current : name };
		Reply(context, 200, answer);
	}

	//---------------------------------------
	// inventory balances per game and device: {"purchase"|"consume": {item: amount}} -> {"response": {"inventory": {item: balance}}}
	private void Inventory(HttpListenerContext context, JsonObject body, string action)
	{
		string uid = Str(body, "app_uid");
		JsonObject items = body != null ? body[action] as JsonObject : null;
		if (string.IsNullOrEmpty(uid) || items == null)
		{
			Reply(context, 400, Meta(400, "app_uid and " + action + " are required"));
			return;
		}
		string user = (Str(body, "app_token") ?? string.Empty) + "\n" + uid;
		Dictionary<string, long> balances;
		if (!m_inventories.TryGetValue(user, out balances))
		{
			balances = new Dictionary<string, long>();
		}
		Dictionary<string, long> changed = new Dictionary<string, long>(balances);
		bool validate = !(body["validate"] is JsonValue v && v.TryGetValue(out bool b) && !b);
		foreach (KeyValuePair<string, JsonNode> item in items)
		{
			double amount;
			if (!Num(item.Value, out amount) || amount < 0 || amount != Math.Floor(amount) || (action == "consume" && amount < 1))
			{
				Reply(context, 400, Meta(400, "bad amount for " + item.Key));
				return;
			}
			long held;
			changed.TryGetValue(item.Key, out held);
			if (action == "consume")
			{
				if (validate && held < amount)
				{
					Reply(context, 409, Meta(409, "not enough " + item.Key));
					return;
				}
				changed[item.Key] = held - (long)amount;
			}
			else
			{
				changed[item.Key] = held + (long)amount;
			}
		}
		m_inventories[user] = changed;
		JsonObject inventory = new JsonObject();
		foreach (KeyValuePair<string, long> balance in changed)
		{
			inventory[balance.Key] = balance.Value;
		}
		JsonObject answer = Meta(200, null);
		answer["response"] = new JsonObject { ["inventory"] = inventory };
		Reply(context, 200, answer);
	}

	//---------------------------------------
	// payments: the server holds no store key, so no receipt is verified
	private void Verification(HttpListenerContext context, JsonObject body)
	{
		if (body == null || Str(body, "type") == null || !(body["data"] is JsonObject))
		{
			Reply(context, 400, Meta(400, "type and data are required"));
			return;
		}
		JsonObject answer = Meta(200, null);
		answer["verified"] = false;
		answer["reason"] = "receipt signature not verified";
		Reply(context, 200, answer);
	}

	//---------------------------------------
	// leaderboards
	private void Identify(HttpListenerContext context, string game, JsonObject body)
	{
		string identity = Str(body, "identity");
		if (string.IsNullOrEmpty(identity))
		{
			Reply(context, 400, Meta(400, "identity is required"));
			return;
		}
		Player player;
		if (!m_playersByIdentity.TryGetValue(game + "\n" + identity, out player))
		{
			player = new Player { m_index = m_players.Count, m_game = game, m_token = Guid.NewGuid().ToString("N") };
			m_players[player.m_token] = player;
			m_playersByIdentity[game + "\n" + identity] = player;
		}
		player.m_name = Str(body, "name") ?? player.m_name ?? string.Empty;
		JsonObject answer = Meta(200, null);
		answer["response"] = new JsonObject { ["token"] = player.m_token, ["name"] = player.m_name };
		Reply(context, 200, answer);
	}

	private void Event(HttpListenerContext context, string game, string token, JsonObject body)
	{
		Player player;
		if (!m_players.TryGetValue(token, out player) || player.m_game != game)
		{
			Reply(context, 404, Meta(404, "unknown player " + token));
			return;
		}
		JsonObject data = body != null ? body["data"] as JsonObject : null;
		if (data == null || Str(body, "type") == null)
		{
			Reply(context, 400, Meta(400, "type and data are required"));
			return;
		}
		JsonObject location = body["location"] as JsonObject;
		double lat = 0.0;
		double lon = 0.0;
		if (location != null && (!Num(location["latitude"], out lat) || !Num(location["longitude"], out lon) || Math.Abs(lat) > 90.0 || Math.Abs(lon) > 180.0))
		{
			Reply(context, 400, Meta(400, "bad location"));
			return;
		}
		Dictionary<string, double> scores = new Dictionary<string, double>();
		foreach (KeyValuePair<string, JsonNode> field in data)
		{
			double value;
			if (!Num(field.Value, out value))
			{
				Reply(context, 400, Meta(400, "bad value for " + field.Key));
				return;
			}
			scores[field.Key] = value;
		}
		foreach (KeyValuePair<string, double> score in scores)
		{
			double best;
			if (!player.m_scores.TryGetValue(score.Key, out best) || score.Value > best)
			{
				player.m_scores[score.Key] = score.Value;
			}
		}
		if (location != null)
		{
			player.m_hasLocation = true;
			player.m_lat = lat;
			player.m_lon = lon;
		}
		JsonObject answer = Meta(200, null);
		JsonObject kept = new JsonObject();
		foreach (KeyValuePair<string, double> score in player.m_scores)
		{
			kept[score.Key] = (long)score.Value;
		}
		answer["response"] = new JsonObject { ["token"] = player.m_token, ["data"] = kept };
		Reply(context, 200, answer);
	}

	// regions: the world (token 1) and 10-degree cells of latitude and longitude (tokens 100..747)
	private void Leaderboards(HttpListenerContext context, string game, string playerToken, string region, Dictionary<string, string> query)
	{
		string type;
		if (!query.TryGetValue("type", out type) || string.IsNullOrEmpty(type))
		{
			Reply(context, 400, Meta(400, "type is required"));
			return;
		}
		int limit = int.MaxValue;
		string limitText;
		if (query.TryGetValue("limit", out limitText) && (!int.TryParse(limitText, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) || limit < 0))
		{
			Reply(context, 400, Meta(400, "bad limit"));
			return;
		}
		List<Player> ranked = m_players.Values.Where(p => p.m_game == game && p.m_scores.ContainsKey(type)).OrderByDescending(p => p.m_scores[type]).ThenBy(p => p.m_index).ToList();
		JsonArray response = new JsonArray();
		if (playerToken != null)
		{
			Player player;
			if (!m_players.TryGetValue(playerToken, out player) || player.m_game != game)
			{
				Reply(context, 404, Meta(404, "unknown player " + playerToken));
				return;
			}
			response.Add(WorldRegion(ranked, type));
			if (ranked.Contains(player))
			{
				response.Add(Board(WORLD_TOKEN, ranked, type, limit, player));
				if (player.m_hasLocation)
				{
					int cell = Cell(player.m_lat, player.m_lon);
					response.Add(Board(cell, ranked.Where(p => p.m_hasLocation && Cell(p.m_lat, p.m_lon) == cell).ToList(), type, limit, player));
				}
			}
		}
		else
		{
			int id;
			if (!int.TryParse(region, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || (id != WORLD_TOKEN && (id < 100 || id > 747)))
			{
				Reply(context, 404, Meta(404, "unknown region " + region));
				return;
			}
			if (id == WORLD_TOKEN)
			{
				response.Add(WorldRegion(ranked, type));
				response.Add(Board(id, ranked, type, limit, null));
			}
			else
			{
				response.Add(Board(id, ranked.Where(p => p.m_hasLocation && Cell(p.m_lat, p.m_lon) == id).ToList(), type, limit, null));
			}
		}
		JsonObject answer = Meta(200, null);
		answer["response"] = response;
		Reply(context, 200, answer);
	}

	private JsonObject WorldRegion(List<Player> ranked, string type)
	{
		var cells = ranked.Where(p => p.m_hasLocation).GroupBy(p => Cell(p.m_lat, p.m_lon)).Select(g => new { Token = g.Key, Score = g.Sum(p => p.m_scores[type]) }).OrderByDescending(c => c.Score).ThenBy(c => c.Token).ToList();
		JsonArray data = new JsonArray();
		for (int i = 0; i < cells.Count; ++i)
		{
			JsonObject cell = CellInfo(cells[i].Token);
			cell["score"] = (long)cells[i].Score;
			cell["ordinal"] = i + 1;
			data.Add(cell);
		}
		return new JsonObject { ["kind"] = "region", ["token"] = WORLD_TOKEN.ToString(), ["name"] = "World", ["lat"] = null, ["lon"] = null, ["entries"] = new JsonObject { ["total"] = cells.Count, ["data"] = data } };
	}

	private JsonObject Board(int token, List<Player> ranked, string type, int limit, Player player)
	{
		string name = token == WORLD_TOKEN ? "World" : (string)CellInfo(token)["name"];
		JsonArray data = new JsonArray();
		for (int i = 0; i < ranked.Count && i < limit; ++i)
		{
			data.Add(Entry(ranked[i], type, i));
		}
		JsonObject board = new JsonObject { ["kind"] = "player", ["token"] = token.ToString(), ["name"] = name, ["description"] = type + " in " + name, ["units"] = type, ["entries"] = new JsonObject { ["total"] = ranked.Count, ["data"] = data } };
		if (player != null)
		{
			board["player"] = Entry(player, type, ranked.IndexOf(player));
		}
		return board;
	}

	private static JsonObject Entry(Player player, string type, int rank)
	{
		return new JsonObject
		{
			["token"] = player.m_token,
			["name"] = player.m_name,
			["score"] = (long)player.m_scores[type],
			["ordinal"] = rank + 1,
			["lat"] = player.m_hasLocation ? player.m_lat.ToString(CultureInfo.InvariantCulture) : null,
			["lon"] = player.m_hasLocation ? player.m_lon.ToString(CultureInfo.InvariantCulture) : null,
		};
	}

	private static int Cell(double lat, double lon)
	{
		int row = Math.Clamp((int)Math.Floor((lat + 90.0) / 10.0), 0, 17);
		int column = Math.Clamp((int)Math.Floor((lon + 180.0) / 10.0), 0, 35);
		return 100 + row * 36 + column;
	}

	private static JsonObject CellInfo(int token)
	{
		int south = -90 + (token - 100) / 36 * 10;
		int west = -180 + (token - 100) % 36 * 10;
		string name = Degrees(south, "N", "S") + "-" + Degrees(south + 10, "N", "S") + " " + Degrees(west, "E", "W") + "-" + Degrees(west + 10, "E", "W");
		return new JsonObject { ["token"] = token.ToString(), ["name"] = name, ["lat"] = (south + 5).ToString(CultureInfo.InvariantCulture), ["lon"] = (west + 5).ToString(CultureInfo.InvariantCulture) };
	}

	private static string Degrees(int value, string positive, string negative)
	{
		return Math.Abs(value) + (value < 0 ? negative : positive);
	}

	//---------------------------------------
	// JSON
	private static JsonObject Parse(string body)
	{
		try
		{
			return JsonNode.Parse(body) as JsonObject;
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static string Str(JsonObject o, string key)
	{
		if (o == null || !(o[key] is JsonValue value))
		{
			return null;
		}
		string text;
		if (value.TryGetValue(out text))
		{
			return text;
		}
		return value.ToJsonString();
	}

	private static bool Num(JsonNode node, out double number)
	{
		number = 0.0;
		if (!(node is JsonValue value))
		{
			return false;
		}
		string text;
		if (value.TryGetValue(out text))
		{
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}
		return value.TryGetValue(out number);
	}

	private static JsonObject Meta(int status, string message)
	{
		JsonObject meta = new JsonObject { ["status"] = status };
		if (message != null)
		{
			meta["message"] = message;
		}
		return new JsonObject { ["meta"] = meta };
	}

	private static void Reply(HttpListenerContext context, int status, JsonObject body)
	{
		ReplyBytes(context, status, Encoding.UTF8.GetBytes(body.ToJsonString()), "application/json; charset=utf-8");
	}

	private static void ReplyBytes(HttpListenerContext context, int status, byte[] bytes, string contentType)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = contentType;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}
}
