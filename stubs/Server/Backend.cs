// Stand-in for the game's backend: the profile sessions, profiles, application configuration and analytics of the services host, the game's sandbox services (session, time, game state, inventory, wallet, level, pvp; store, daily shop, card pack and loot through StoreServices; promo codes through PromoCodeServices; the phone's statistics, achievements and friends through PhoneServices) and the mobile profile, session and receipt services, over the state seeded from data/Server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// accounts.json lists the accounts that can log in; each account's player data starts as a
	/// copy of profile.json, with the game values ("state" pairs) its entry adds, and changes with
	/// what the game writes. settings.json holds the space,
	/// the country, the configuration values and the analytics tags the services answer with.
	/// </summary>
	public sealed class Backend
	{
		private sealed class Account
		{
			public string email;
			public string password;
			public string name;
			public string userId;
			public string profileId;
			public long playerId;
			public JArray state;
		}

		private readonly JObject settings;
		private readonly JObject pvp;
		private readonly string startingProfile;
		private readonly List<Account> accounts = new List<Account>();
		private readonly Dictionary<string, JObject> playerData = new Dictionary<string, JObject>();
		private readonly Dictionary<string, string> tickets = new Dictionary<string, string>();
		private readonly Dictionary<string, string> mobileTokens = new Dictionary<string, string>();
		private readonly Dictionary<string, JArray> buckets = new Dictionary<string, JArray>();
		private readonly Dictionary<string, long> devices = new Dictionary<string, long>();
		private readonly List<JObject> events = new List<JObject>();
		private readonly List<string> requests = new List<string>();
		private readonly StoreServices store;
		private readonly string bundles;
		private readonly TeamServices teams;
		private readonly AsyncPvpServices asyncPvp;
		private readonly PromoCodeServices promoCodes;
		private readonly PhoneServices phone;
		private int issued;

		internal Backend(string dataFolder)
		{
			settings = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "settings.json")));
			startingProfile = File.ReadAllText(Path.Combine(dataFolder, "profile.json"));
			pvp = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "pvp.json")));
			store = new StoreServices(dataFolder);
			bundles = Path.Combine(dataFolder, "AssetBundles");
			teams = new TeamServices(dataFolder);
			asyncPvp = new AsyncPvpServices(dataFolder);
			promoCodes = new PromoCodeServices(dataFolder);
			phone = new PhoneServices(dataFolder);
			foreach (JToken account in JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "accounts.json"))))
			{
				accounts.Add(account.ToObject<Account>());
			}
		}

		/// <summary>
		/// The analytics events the game has sent, oldest first.
		/// </summary>
		public IList<JObject> Events
		{
			get { lock (this) { return events.ToList(); } }
		}

		/// <summary>
		/// The requests the services have answered, oldest first, each as its method, original
		/// host and path ("POST api-services.example/v3/profiles/sessions").
		/// </summary>
		public IList<string> Requests
		{
			get { lock (this) { return requests.ToList(); } }
		}

		/// <summary>
		/// A copy of the player data the server keeps for the account with this e-mail address.
		/// </summary>
		public JObject GetPlayerData(string email)
		{
			lock (this)
			{
				Account account = accounts.FirstOrDefault(a => a.email == email);
				return account == null ? null : (JObject)PlayerData(account.profileId).DeepClone();
			}
		}

		private static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		private string Issue(string prefix)
		{
			return prefix + "-" + (++issued).ToString("x8");
		}

		private JObject PlayerData(string profileId)
		{
			JObject data;
			if (!playerData.TryGetValue(profileId, out data))
			{
				data = JObject.Parse(startingProfile);
				Account account = accounts.FirstOrDefault(a => a.profileId == profileId);
				if (account != null && account.state != null)
				{
					data["state"] = MergePairs((JArray)data["state"], account.state);
				}
				playerData[profileId] = data;
			}
			return data;
		}

		/// <summary>
		/// The profile of a "Vallara_v1 t=ticket" authorization, or null.
		/// </summary>
		private string Authorized(Request request)
		{
			string authorization = request.headers["Authorization"] ?? string.Empty;
			const string scheme = "Vallara_v1 t=";
			string profileId;
			return authorization.StartsWith(scheme) && tickets.TryGetValue(authorization.Substring(scheme.Length), out profileId) ? profileId : null;
		}

		private static Reply Refused(string message)
		{
			return Reply.Json(new JObject { ["errorCode"] = 1, ["httpCode"] = 401, ["message"] = message }, 401);
		}

		/// <summary>
		/// A refusal the game's services read as an error code (the low 16 bits of "error").
		/// </summary>
		private static Reply ServiceError(int error, string message)
		{
			return Reply.Json(new JObject { ["error"] = error, ["message"] = message }, 400);
		}

		internal Reply HandleServices(Request request)
		{
			requests.Add(request.method + " " + request.host + request.path);
			string[] s = request.segments;
			int sandbox = Array.IndexOf(s, "sandboxes");
			if (sandbox >= 0 && s.Length > sandbox + 2)
			{
				return HandleSandbox(request, s[sandbox + 2], s.Skip(sandbox + 3).ToArray());
			}
			if (s.Length >= 2 && s[0] == "public")
			{
				return HandleSandbox(request, s[1], s.Skip(s.Length > 2 && s[2] == "v1" ? 3 : 2).ToArray());
			}
			string path = request.path;
			if (request.method == "GET" && s.Length == 4 && s[1] == "applications" && s[3] == "configuration")
			{
				return Reply.Json(new JObject { ["configuration"] = new JObject { ["platformConfig"] = new JObject { ["spaceId"] = settings["spaceId"] } } });
			}
			if (path.EndsWith("/profiles/sessions"))
			{
				return request.method == "PUT" ? RenewSession(request) : CreateSession(request);
			}
			if (path == "/v1/profiles/me/friends")
			{
				return Authorized(request) == null ? Refused("Invalid ticket") : Reply.Json(new JObject { ["friends"] = new JArray() });
			}
			if (path == "/v1/profiles")
			{
				if (Authorized(request) == null)
				{
					return Refused("Invalid ticket");
				}
				string[] wanted = (request.query["profileId"] ?? string.Empty).Split(',');
				JArray profiles = new JArray(accounts.Where(a => wanted.Contains(a.profileId)).Select(a => new JObject { ["profileId"] = a.profileId, ["nameOnPlatform"] = a.name }));
				return Reply.Json(new JObject { ["profiles"] = profiles });
			}
			if (s.Length == 5 && s[1] == "spaces" && s[3] == "configs" && s[4] == "events")
			{
				return Reply.Json(new JObject { ["config"] = new JObject { ["sendPeriodSeconds"] = settings["eventSendPeriod"], ["tags"] = settings["eventTags"] } });
			}
			if (s.Length == 4 && s[1] == "profiles" && s[3] == "events" && request.method == "POST")
			{
				if (Authorized(request) != s[2])
				{
					return Refused("Invalid ticket");
				}
				events.AddRange(((JArray)request.Json()["events"] ?? new JArray()).OfType<JObject>());
				return Reply.Json(new JObject());
			}
			return Reply.NotFound();
		}

		/// <summary>
		/// A login by e-mail and password ("Basic" authorization); other platforms' credentials
		/// name no account here.
		/// </summary>
		private Reply CreateSession(Request request)
		{
			string authorization = request.headers["Authorization"] ?? string.Empty;
			if (!authorization.StartsWith("Basic "))
			{
				return Refused("No account for these platform credentials");
			}
			string credentials;
			try
			{
				credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length)));
			}
			catch (FormatException)
			{
				return Refused("Malformed credentials");
			}
			int colon = credentials.IndexOf(':');
			Account account = colon < 0 ? null : accounts.FirstOrDefault(a => a.email.Equals(credentials.Substring(0, colon), StringComparison.OrdinalIgnoreCase));
			if (account == null || account.password != credentials.Substring(colon + 1))
			{
				return Refused("Invalid e-mail or password");
			}
			string ticket = Issue("ticket");
			tickets[ticket] = account.profileId;
			return Reply.Json(new JObject
			{
				["ticket"] = ticket,
				["sessionId"] = Issue("session"),
				["profileId"] = account.profileId,
				["userId"] = account.userId,
				["username"] = account.name,
				["nameOnPlatform"] = account.name
			});
		}

		private Reply RenewSession(Request request)
		{
			string profileId = Authorized(request);
			if (profileId == null)
			{
				return Refused("Invalid ticket");
			}
			string ticket = Issue("ticket");
			tickets[ticket] = profileId;
			return Reply.Json(new JObject { ["ticket"] = ticket });
		}

		private Reply HandleSandbox(Request request, string service, string[] route)
		{
			string path = string.Join("/", route);
			if ((service == "timeservice" || service == "session") && path == "time")
			{
				return Reply.Json(new JObject { ["time"] = Now() });
			}
			string profileId = Authorized(request);
			if (profileId == null)
			{
				return Refused("Invalid ticket");
			}
			JObject data = PlayerData(profileId);
			JToken body = request.Json();
			if (StoreServices.Handles(service))
			{
				int error;
				JToken answer = store.Handle(data, service, route, request.method, body, out error);
				return error == 0 ? Reply.Json(answer) : ServiceError(error, service + " refused " + path);
			}
			if (TeamServices.Handles(service))
			{
				int error;
				JToken answer = teams.Handle(profileId, PlayerData, service, route, request.method, body, name => request.query[name], out error);
				return error == 0 ? Reply.Json(answer) : ServiceError(error, service + " refused " + path);
			}
			if (PhoneServices.Handles(service))
			{
				JToken answer = phone.Handle(data, profileId, service, route, body);
				return answer == null ? ServiceError(StoreServices.IllegalOperation, service + " refused " + path) : Reply.Json(answer);
			}
			switch (service + "/" + (route.Length > 0 ? route[0] : string.Empty))
			{
				case "session/start":
					return StartSession(profileId, data, body);
				case "session/resume":
					return Reply.Json(new JObject { ["time"] = Now() });
				case "session/progress":
					if (route.Length == 3 && route[1] == "link")
					{
						JObject target;
						bool linked = playerData.TryGetValue(route[2], out target) && target != data;
						if (linked)
						{
							playerData[profileId] = (JObject)target.DeepClone();
						}
						return Reply.Json(new JObject { ["result"] = linked });
					}
					return Reply.Json(new JObject { ["result"] = true });
				case "session/profiles":
					data["mobile_identifier"] = body["identifier"];
					return Reply.Json(new JObject());
				case "session/cheat":
					playerData.Remove(profileId);
					return Reply.Json(new JObject());
				case "gamestate/entries":
					if (request.method == "POST")
					{
						data["state"] = MergePairs((JArray)data["state"], (JArray)body["state"]);
					}
					return Reply.Json(new JObject { ["state"] = data["state"] });
				case "gamestate/decks":
					StoreServices.Inventory(data)["decks"][route[1]] = new JArray(((JArray)body["cards"]).Select(c => c["id"]));
					return Reply.Json(new JObject());
				case "gamestate/episodes":
					WriteEpisode(data, int.Parse(route[1]), body);
					return Reply.Json(new JObject());
				case "gamestate/gear":
					data["active_gear"] = body["gear"];
					return Reply.Json(new JObject());
				case "gamestate/avatar":
					data["avatar"] = body["avatar"];
					return Reply.Json(new JObject());
				case "gamestate/messages":
					WriteMessages(data, body);
					return Reply.Json(new JObject());
				case "inventory/inventory":
					return Reply.Json(new JObject { ["inventory"] = StoreServices.Inventory(data) });
				case "inventory/items":
					return Reply.Json(new JArray(int.Parse(route[1]), ItemAmount(data, int.Parse(route[1]))));
				case "inventory/cheat":
					if (route.Length == 3 && route[1] == "items")
					{
						StoreServices.Inventory(data)["items"] = MergePairs((JArray)StoreServices.Inventory(data)["items"], new JArray(int.Parse(route[2]), body["value"]));
						return Reply.Json(new JObject());
					}
					if (route.Length == 2 && route[1] == "card_duplicates")
					{
						foreach (JToken cheat in body)
						{
							((JArray)StoreServices.Inventory(data)["cards"]).First(c => (int)c["id"] == (int)cheat["id"])["c"] = cheat["quantity"];
						}
						return Reply.Json(new JObject());
					}
					break;
				case "wallet/balance":
					return Reply.Json(new JObject { ["balance"] = StoreServices.Inventory(data)["balance"] });
				case "wallet/cheat":
					StoreServices.SetBalance(data, (string)body["code"], (int)body["value"]);
					return Reply.Json(new JObject { ["balance"] = StoreServices.Inventory(data)["balance"] });
				case "battle/start":
					data["battle"] = new JObject { ["level_id"] = body["level_id"], ["mode"] = body["mode"], ["time"] = Now() };
					CountLevel(data, body, "s", "a");
					return Reply.Json(new JObject { ["battle"] = new JObject { ["time"] = data["battle"]["time"], ["data"] = new JArray(body["level_id"], body["mode"]) } });
				case "battle/finish":
					// A finish needs the battle the player started; its result is kept with the player.
					if (data["battle"] == null || (int)data["battle"]["level_id"] != (int)body["level_id"])
					{
						break;
					}
					data.Remove("battle");
					if (data["battles"] == null)
					{
						data["battles"] = new JArray();
					}
					((JArray)data["battles"]).Add(body);
					CountLevel(data, body, (int)body["result"] == 1 ? "w" : "l");
					JObject reply = new JObject();
					JObject loot = (int)body["result"] == 1 ? store.LevelLoot(data, (int)body["level_id"]) : null;
					if (loot != null)
					{
						reply["loot"] = loot;
					}
					if ((int)body["mode"] == 1 || (int)body["mode"] == 4)
					{
						reply["pvp"] = PvpResult(data, (int)body["result"]);
					}
					if ((int)body["mode"] == 2)
					{
						asyncPvp.Result(data, (int)body["result"]);
					}
					return Reply.Json(reply);
				case "pvp/init":
					long length = (long)pvp["season"]["length"];
					JObject season = new JObject { ["id"] = pvp["season"]["id"], ["name"] = pvp["season"]["name"], ["start_time"] = Now() - Now() % length, ["end_time"] = Now() - Now() % length + length, ["rank_rewards"] = pvp["season"]["rank_rewards"] };
					return Reply.Json(new JObject { ["player"] = PvpPlayer(data), ["season"] = season, ["configuration"] = pvp["configuration"] });
				case "pvp/reward":
					return route.Length == 3 && route[1] == "cardpack" ? PvpCardPack(data, route[2], body) : ServiceError(8, "No reward " + path);
				case "pvp/cheat":
					return Reply.Json(new JObject { ["pvp"] = PvpResult(data, route.Length > 1 && route[1] == "win" ? 1 : 0) });
				case "level/status":
					return Reply.Json(new JObject { ["loot"] = new JObject { ["claimed"] = 0, ["rewards"] = new JArray() } });
				case "techtree/cards":
					if (route.Length == 3 && route[2] == "evolve" && Evolve(data, int.Parse(route[1])))
					{
						return Reply.Json(new JObject());
					}
					break;
				case "promocode/claim":
					JObject claim = promoCodes.Claim(data, (string)body["key"]);
					return claim == null ? ServiceError(StoreServices.IllegalOperation, "No promo code " + body["key"]) : Reply.Json(claim);
				case "pvpasync/player":
				case "pvpasync/leagues":
					JToken asyncAnswer = asyncPvp.Handle(data, accounts.First(a => a.profileId == profileId).name, route, body);
					return asyncAnswer == null ? ServiceError(8, "No league " + path) : Reply.Json(asyncAnswer);
			}
			return ServiceError(8, "No " + service + " service for " + path);
		}

		/// <summary>
		/// The session reply: the player's data, the server time, the configuration values and this
		/// player's and device's ids.
		/// </summary>
		private Reply StartSession(string profileId, JObject data, JToken body)
		{
			Account account = accounts.First(a => a.profileId == profileId);
			string deviceKey = (string)body["device_id"] ?? string.Empty;
			long device;
			if (!devices.TryGetValue(deviceKey, out device))
			{
				device = devices.Count + 1;
				devices[deviceKey] = device;
			}
			return Reply.Json(new JObject
			{
				["time"] = Now(),
				["control"] = settings["control"],
				["device"] = device,
				["country"] = settings["country"],
				["player_id"] = account.playerId,
				["random"] = (Math.Abs(profileId.GetHashCode() % 1000)) / 1000.0,
				["configuration"] = new JObject { ["values"] = settings["configuration"] },
				["store"] = store.SessionStore(data),
				["player_data"] = SessionPlayerData(data)
			});
		}

		private JObject PvpPlayer(JObject data)
		{
			return (JObject)(data["pvp"] ?? (data["pvp"] = pvp["player"].DeepClone()));
		}

		/// <summary>
		/// A PvP win adds a star (a full rank's next win goes up a rank, with one star) and a win
		/// toward the card pack; a loss takes a star while there is one.
		/// </summary>
		private JObject PvpResult(JObject data, int result)
		{
			JObject player = PvpPlayer(data);
			int stars = (int)player["stars"] + (result == 1 ? 1 : result == 0 && (int)player["stars"] > 0 ? -1 : 0);
			if (stars > (int)player["ranking_level"]["stars"])
			{
				JToken reward = pvp["season"]["rank_rewards"].FirstOrDefault(r => (int)r["rank"] == (int)player["rank"]);
				if (reward != null)
				{
					StoreServices.AddToInventory(data, (JObject)reward["contents"]);
				}
				player["rank"] = (int)player["rank"] + 1;
				stars = 1;
			}
			player["stars"] = stars;
			player["cardpack"]["wins"] = Math.Min((int)player["cardpack"]["wins"] + (result == 1 ? 1 : 0), (int)player["cardpack"]["required_wins"]);
			return player;
		}

		/// <summary>
		/// The PvP card pack: claimed once its wins are in and its timer is over, granting its
		/// rewards and starting the timer again; unlocked early for the hard currency price of
		/// the time left, which the client shows and sends.
		/// </summary>
		private Reply PvpCardPack(JObject data, string action, JToken body)
		{
			JObject pack = (JObject)PvpPlayer(data)["cardpack"];
			long left = Math.Max(0, (long)pack["unlock_time"] - Now());
			if (action == "unlock")
			{
				int price = (int)Math.Ceiling((int)store.FindOffer("UnlockPvPCardPack")["price"]["value"] * left / (double)(long)pack["total_time"]);
				if (left == 0 || (int?)body["price"] < price || StoreServices.Balance(data, "HC") < (int)body["price"])
				{
					return ServiceError(StoreServices.IllegalOperation, "No unlock for " + body);
				}
				StoreServices.SetBalance(data, "HC", StoreServices.Balance(data, "HC") - (int)body["price"]);
				pack["unlock_time"] = 0;
				return Reply.Json(new JObject());
			}
			if (left > 0 || (int)pack["wins"] < (int)pack["required_wins"])
			{
				return ServiceError(StoreServices.IllegalOperation, "The PvP card pack is not ready");
			}
			StoreServices.AddToInventory(data, (JObject)pack["rewards"]);
			PhoneServices.CountPack(data, "pvp");
			pack["wins"] = 0;
			pack["unlock_time"] = Now() + (long)pack["total_time"];
			return Reply.Json(pack);
		}

		/// <summary>
		/// The player data as the session gives it: the inventory's lists (items, cards, decks,
		/// balance, gear) stand beside the game state, episodes, gear and avatar.
		/// </summary>
		private static JObject SessionPlayerData(JObject data)
		{
			JObject playerData = (JObject)StoreServices.Inventory(data).DeepClone();
			foreach (JProperty part in data.Properties().Where(p => p.Name != "inventory"))
			{
				playerData[part.Name] = part.Value.DeepClone();
			}
			return playerData;
		}

		private static int ItemAmount(JObject data, int item)
		{
			JArray items = (JArray)StoreServices.Inventory(data)["items"];
			for (int i = 0; i + 1 < items.Count; i += 2)
			{
				if ((int)items[i] == item)
				{
					return (int)items[i + 1];
				}
			}
			return 0;
		}

		/// <summary>
		/// Both lists are flat id, value pairs; the written values replace the kept ones.
		/// </summary>
		private static JArray MergePairs(JArray kept, JArray written)
		{
			List<KeyValuePair<int, JToken>> pairs = new List<KeyValuePair<int, JToken>>();
			foreach (JArray list in new[] { kept ?? new JArray(), written ?? new JArray() })
			{
				for (int i = 0; i + 1 < list.Count; i += 2)
				{
					int id = (int)list[i];
					pairs.RemoveAll(p => p.Key == id);
					pairs.Add(new KeyValuePair<int, JToken>(id, list[i + 1]));
				}
			}
			return new JArray(pairs.SelectMany(p => new[] { (JToken)p.Key, p.Value }));
		}

		/// <summary>
		/// A card's next star level: the copies and coins that techtree_settings asks for the card's
		/// rarity and star level are taken; refused when the player has too few of either.
		/// </summary>
		private bool Evolve(JObject data, int cardId)
		{
			JToken card = ((JArray)StoreServices.Inventory(data)["cards"]).FirstOrDefault(c => (int)c["id"] == cardId);
			JObject config = Directory.GetFiles(Path.Combine(bundles, "cards"), "*.json").Select(f => JObject.Parse(File.ReadAllText(f))).FirstOrDefault(c => (int)c["Id"] == cardId);
			JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(bundles, "configs", "techtree_settings.json")));
			JToken rarity = card == null || config == null ? null : settings["TechTreeSettings"].FirstOrDefault(r => (int)r["Rarity"] == (int)config["Rarity"]);
			JToken evolve = rarity == null ? null : rarity["Levels"].FirstOrDefault(l => (int)l["StarLevel"] == ((int?)card["s"] ?? 0))?["Evolve"];
			Dictionary<string, string> codes = new Dictionary<string, string> { ["SoftCurrency"] = "SC", ["HardCurrency"] = "HC", ["PvpCurrency"] = "PC" };
			if (evolve == null || ((int?)card["c"] ?? 1) < (int)evolve["DuplicatesRequired"] || evolve["Costs"].Any(c => StoreServices.Balance(data, codes[(string)c["ItemType"]]) < (int)c["Amount"]))
			{
				return false;
			}
			foreach (JToken cost in evolve["Costs"])
			{
				StoreServices.SetBalance(data, codes[(string)cost["ItemType"]], StoreServices.Balance(data, codes[(string)cost["ItemType"]]) - (int)cost["Amount"]);
			}
			card["c"] = ((int?)card["c"] ?? 1) - (int)evolve["DuplicatesRequired"];
			card["s"] = ((int?)card["s"] ?? 0) + 1;
			return true;
		}

		/// <summary>
		/// An episode keeps only its furthest node and that node's state bits.
		/// </summary>
		private static void WriteEpisode(JObject data, int episodeId, JToken body)
		{
			JArray episodes = (JArray)data["episodes"];
			if (episodes == null)
			{
				data["episodes"] = episodes = new JArray();
			}
			JToken episode = episodes.FirstOrDefault(e => (int)e["id"] == episodeId);
			if (episode == null)
			{
				episodes.Add(new JObject { ["id"] = episodeId, ["node"] = body["node"], ["state"] = body["state"] });
			}
			else if ((int)body["node"] >= (int)(episode["node"] ?? -1))
			{
				episode["node"] = body["node"];
				episode["state"] = body["state"];
			}
		}

		/// <summary>
		/// A map level's counts (starts "s", attempts "a", wins "w", losses "l") in the status of
		/// the episode its config names; other battles count nowhere.
		/// </summary>
		private void CountLevel(JObject data, JToken battle, params string[] counters)
		{
			JObject config = Directory.GetFiles(Path.Combine(bundles, "levels"), "*.json").Select(f => JObject.Parse(File.ReadAllText(f))).FirstOrDefault(c => (int?)c["Id"] == (int)battle["level_id"]);
			if ((int)battle["mode"] != 0 || config?["EpisodeIndex"] == null)
			{
				return;
			}
			JArray episodes = (JArray)data["episode"];
			JToken episode = episodes.FirstOrDefault(e => (int)e["id"] == (int)config["EpisodeIndex"]);
			if (episode == null)
			{
				episodes.Add(episode = new JObject { ["id"] = config["EpisodeIndex"], ["star_level"] = 1, ["levels"] = new JArray() });
			}
			JToken level = episode["levels"].FirstOrDefault(l => (int)l["id"] == (int)config["Id"]);
			if (level == null)
			{
				((JArray)episode["levels"]).Add(level = new JObject { ["id"] = config["Id"], ["w"] = 0, ["s"] = 0, ["l"] = 0, ["a"] = 0 });
			}
			foreach (string counter in counters)
			{
				level[counter] = (int)level[counter] + 1;
			}
		}

		private static void WriteMessages(JObject data, JToken body)
		{
			JObject messages = (JObject)data["messages"] ?? new JObject();
			data["messages"] = messages;
			string thread = (string)body["thread_id"];
			JArray kept = (JArray)messages[thread] ?? new JArray();
			foreach (JToken message in (JArray)body["messages"] ?? new JArray())
			{
				if (!kept.Any(k => (long)k == (long)message))
				{
					kept.Add(message);
				}
			}
			messages[thread] = kept;
		}

		/// <summary>
		/// The mobile services take their action and token in the query; the receipt service takes
		/// a form and answers with a transaction id.
		/// </summary>
		internal Reply HandleMobile(Request request)
		{
			requests.Add(request.method + " " + request.host + request.path);
			if (request.host == "accounts.google.com")
			{
				string code = request.Form()["code"];
				return string.IsNullOrEmpty(code) ? Reply.Json(new JObject { ["error"] = "invalid_grant" }, 400)
					: Reply.Json(new JObject { ["access_token"] = "access-" + code, ["token_type"] = "Bearer" });
			}
			if (request.path.StartsWith("/partners/google"))
			{
				if (request.Form()["action"] != "transaction")
				{
					return Reply.Json(new JObject { ["error"] = "unknown action" }, 400);
				}
				Reply receipt = Reply.Json(new JObject { ["status"] = "ok" });
				receipt.headers["Valdemex-Transaction-ID"] = Issue("transaction");
				return receipt;
			}
			string action = request.query["action"];
			if (request.path.StartsWith("/profile"))
			{
				string deviceUid = request.query["deviceuid"] ?? string.Empty;
				if (action != "register" || !accounts.Any(a => a.profileId == deviceUid))
				{
					return Reply.Json(new JObject { ["error"] = "unknown device" }, 400);
				}
				string token = Issue("mobile");
				mobileTokens[token] = deviceUid;
				return Reply.Json(new JObject { ["device"] = new JObject { ["ubimobi_access_token"] = token, ["federated_id"] = "federated-" + deviceUid } });
			}
			if (!mobileTokens.ContainsKey(request.query["ubimobi_access_token"] ?? string.Empty))
			{
				return Refused("Invalid access token");
			}
			string bucket = request.query["bucket"] ?? string.Empty;
			switch (action)
			{
				case "start":
					return Reply.Json(new JObject { ["game_session_id"] = Issue("game-session"), ["cluster"] = request.host });
				case "bucket_create":
					if (!buckets.ContainsKey(bucket))
					{
						buckets[bucket] = new JArray();
					}
					return Reply.Json(new JObject { ["bucket"] = bucket });
				case "set":
					if (!buckets.ContainsKey(bucket))
					{
						return Reply.Json(new JObject { ["error"] = "unknown bucket" }, 400);
					}
					buckets[bucket].Add(request.query["data"]);
					return Reply.Json(new JObject());
				case "get":
					if (!buckets.ContainsKey(bucket))
					{
						return Reply.Json(new JObject { ["error"] = "unknown bucket" }, 400);
					}
					// Entries are numbered from 1 in the order written; start and end are entry ids.
					int start = int.Parse(request.query["start"] ?? "1");
					int end = int.Parse(request.query["end"] ?? buckets[bucket].Count.ToString());
					return Reply.Json(new JArray(buckets[bucket].Select((entry, index) => new JObject { ["id"] = index + 1, ["data"] = JToken.Parse((string)entry) })
						.Where(entry => (int)entry["id"] >= start && (int)entry["id"] <= end)));
			}
			return Reply.Json(new JObject { ["error"] = "unknown action" }, 400);
		}
	}
}
