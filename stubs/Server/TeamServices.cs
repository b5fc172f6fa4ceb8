// Stand-in for the game's team services: the clan service (create, read, update and delete a team, its members, ranks and applications) and the team service (the player's team, suggestions, search, member details, the team chat, card requests and donations), over the teams seeded from data/Server/teams.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// A team is kept as the clan service describes it ("id", "name", "applicationStatus",
	/// "metadata", "members" with their "role"); an open team ("AutoAccepted") takes an
	/// application as a join, a moderated one keeps it for its leaders, a closed one refuses it.
	/// A card request asks for as many copies as the card's rarity allows and stays open for
	/// "requestSeconds".
	/// </summary>
	public sealed class TeamServices
	{
		private readonly JObject config;
		private readonly List<JObject> teams = new List<JObject>();
		private readonly List<JObject> applications = new List<JObject>();
		private readonly List<JObject> requests = new List<JObject>();
		private readonly Dictionary<int, JArray> chats = new Dictionary<int, JArray>();
		private readonly Dictionary<int, int> rarities = new Dictionary<int, int>();

		public TeamServices(string dataFolder)
		{
			config = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "teams.json")));
			foreach (JObject team in config["teams"])
			{
				foreach (JToken member in team["members"])
				{
					member["clanId"] = team["id"];
				}
				teams.Add((JObject)team.DeepClone());
			}
			foreach (string file in Directory.GetFiles(Path.Combine(dataFolder, "AssetBundles", "cards"), "Card_*.json"))
			{
				JObject card = JObject.Parse(File.ReadAllText(file));
				rarities[(int)card["Id"]] = (int?)card["Rarity"] ?? 0;
			}
		}

		public static bool Handles(string service)
		{
			return service == "team" || service == "clansservice";
		}

		public JToken Handle(string profileId, Func<string, JObject> playerData, string service, string[] route, string method, JToken body, Func<string, string> query, out int error)
		{
			error = 0;
			JObject own = TeamOf(profileId);
			if (service == "clansservice")
			{
				return HandleClan(profileId, own, route.Skip(2).ToArray(), method, body, out error);
			}
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			switch (route.Length > 0 ? route[0] : string.Empty)
			{
				case "init":
					return new JObject { ["team"] = own == null ? null : Describe(own, profileId), ["applications"] = new JArray(applications.Where(a => (string)a["profileId"] == profileId)) };
				case "suggestions":
					return new JArray(teams.Where(Joinable).Select(t => Summary(t)));
				case "search":
					string name = query("name") ?? string.Empty;
					bool canJoin = query("can_join") != null;
					int min = int.Parse(query("members_min") ?? "0"), max = int.Parse(query("members_max") ?? "0");
					IEnumerable<JObject> found = teams.Where(t => ((string)t["name"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 && (!canJoin || Joinable(t))
						&& Count(t) >= min && (max <= 0 || Count(t) <= max));
					return new JArray(found.Skip(int.Parse(query("offset") ?? "0")).Take(int.Parse(query("limit") ?? "50")).Select(t => Summary(t)));
				case "members":
					JObject data = playerData(route[1]);
					return new JObject { ["avatar"] = data["avatar"], ["active_gear"] = data["active_gear"] };
				case "teams":
					JObject team = Find(int.Parse(route[1]));
					if (team == null)
					{
						break;
					}
					return Describe(team, profileId);
				case "debug":
					if (own == null)
					{
						break;
					}
					JArray chat = Chat((int)own["id"]);
					if (method == "POST")
					{
						chat.Add(new JObject { ["profile_id"] = profileId, ["message"] = body["message"], ["time"] = now, ["type"] = 0 });
					}
					return chat;
				case "requests":
					if (own == null)
					{
						break;
					}
					if (method == "POST")
					{
						int card = (int)body["card_id"];
						JArray amounts = (JArray)config["donationsByRarity"];
						int rarity;
						int copies = rarities.TryGetValue(card, out rarity) && rarity < amounts.Count ? (int)amounts[rarity] : 0;
						if (copies <= 0 || OpenRequests(own, now).Any(r => (string)r["profile_id"] == profileId))
						{
							error = StoreServices.IllegalOperation;
							return null;
						}
						requests.RemoveAll(r => (string)r["profile_id"] == profileId);
						requests.Add(new JObject { ["clanId"] = own["id"], ["profile_id"] = profileId, ["card_id"] = card, ["copies"] = 0, ["max_copies"] = copies, ["valid_until"] = now + (long)config["requestSeconds"] });
						return new JObject();
					}
					return new JObject { ["requests"] = new JArray(OpenRequests(own, now).Select(r => Without(r, "clanId"))) };
				case "donations":
					JObject request = own == null ? null : OpenRequests(own, now).FirstOrDefault(r => (string)r["profile_id"] == (string)body["profile_id"] && (string)body["profile_id"] != profileId);
					if (request == null || !MoveCopy(playerData(profileId), playerData((string)request["profile_id"]), (int)request["card_id"]))
					{
						error = StoreServices.IllegalOperation;
						return null;
					}
					request["copies"] = (int)request["copies"] + 1;
					return new JObject { ["requests"] = new JArray(OpenRequests(own, now).Select(r => Without(r, "clanId"))) };
			}
			error = StoreServices.NotFound;
			return null;
		}

		/// <summary>
		/// The clan service's routes under "clans/default": the team list, one team, its members
		/// and its applications.
		/// </summary>
		private JToken HandleClan(string profileId, JObject own, string[] route, string method, JToken body, out int error)
		{
			error = 0;
			if (route.Length == 0 && method == "POST")
			{
				if (own != null || string.IsNullOrEmpty((string)body["name"]))
				{
					error = StoreServices.IllegalOperation;
					return null;
				}
				JObject created = new JObject { ["id"] = teams.Count == 0 ? 1 : teams.Max(t => (int)t["id"]) + 1, ["members"] = new JArray() };
				Write(created, body);
				((JArray)created["members"]).Add(new JObject { ["clanId"] = created["id"], ["profileId"] = profileId, ["role"] = "Leader" });
				teams.Add(created);
				applications.RemoveAll(a => (string)a["profileId"] == profileId);
				return Describe(created, profileId);
			}
			JObject team = route.Length > 0 ? Find(int.Parse(route[0])) : null;
			if (team == null)
			{
				error = StoreServices.NotFound;
				return null;
			}
			string part = route.Length > 1 ? route[1] : string.Empty;
			string target = route.Length > 3 ? route[3] : null;
			JObject mine = Member(team, profileId);
			string role = mine == null ? null : (string)mine["role"];
			bool leads = role == "Leader" || role == "CoLeader" || role == "Officer";
			if (part == string.Empty && method == "GET")
			{
				return Describe(team, profileId);
			}
			if (part == string.Empty && method == "PUT" && leads)
			{
				Write(team, body);
				return Describe(team, profileId);
			}
			if (part == string.Empty && method == "DELETE" && role == "Leader")
			{
				teams.Remove(team);
				return new JObject();
			}
			if (part == "members" && target != null && Member(team, target) != null && (leads || (target == profileId && method == "DELETE")))
			{
				if (method == "DELETE")
				{
					((JArray)team["members"]).Remove(Member(team, target));
				}
				else
				{
					Member(team, target)["role"] = body["role"];
				}
				return new JObject();
			}
			if (part == "applications" && method == "POST" && own == null && Joinable(team))
			{
				applications.RemoveAll(a => (string)a["profileId"] == profileId);
				if ((string)team["applicationStatus"] == "AutoAccepted")
				{
					Join(team, profileId);
				}
				else
				{
					applications.Add(new JObject { ["clanId"] = team["id"], ["profileId"] = profileId, ["plea"] = body["plea"] });
				}
				return new JObject();
			}
			if (part == "applications" && method == "GET" && mine != null)
			{
				return new JObject { ["applications"] = new JArray(applications.Where(a => (int)a["clanId"] == (int)team["id"])) };
			}
			if (part == "applications" && target != null && leads && applications.RemoveAll(a => (int)a["clanId"] == (int)team["id"] && (string)a["profileId"] == target) > 0)
			{
				if (method == "PUT" && TeamOf(target) == null)
				{
					Join(team, target);
				}
				return new JObject();
			}
			error = StoreServices.IllegalOperation;
			return null;
		}

		private JObject Find(int id)
		{
			return teams.FirstOrDefault(t => (int)t["id"] == id);
		}

		private JObject TeamOf(string profileId)
		{
			return teams.FirstOrDefault(t => Member(t, profileId) != null);
		}

		private static JObject Member(JObject team, string profileId)
		{
			return (JObject)team["members"].FirstOrDefault(m => (string)m["profileId"] == profileId);
		}

		private static int Count(JObject team)
		{
			return ((JArray)team["members"]).Count;
		}

		private bool Joinable(JObject team)
		{
			return (string)team["applicationStatus"] != "Closed" && Count(team) < (int)config["maxMembersCount"];
		}

		private void Join(JObject team, string profileId)
		{
			((JArray)team["members"]).Add(new JObject { ["clanId"] = team["id"], ["profileId"] = profileId, ["role"] = "Member" });
			applications.RemoveAll(a => (string)a["profileId"] == profileId);
		}

		private JArray Chat(int teamId)
		{
			JArray chat;
			if (!chats.TryGetValue(teamId, out chat))
			{
				chat = new JArray();
				chats[teamId] = chat;
			}
			return chat;
		}

		private IEnumerable<JObject> OpenRequests(JObject team, long now)
		{
			return requests.Where(r => (int)r["clanId"] == (int)team["id"] && Member(team, (string)r["profile_id"]) != null && (long)r["valid_until"] > now && (int)r["copies"] < (int)r["max_copies"]);
		}

		/// <summary>
		/// One duplicate ("c") of the card leaves the donor's cards for the receiver's.
		/// </summary>
		private static bool MoveCopy(JObject donor, JObject receiver, int cardId)
		{
			JToken given = donor["inventory"]["cards"].FirstOrDefault(c => (int)c["id"] == cardId && ((int?)c["c"] ?? 0) > 0);
			JToken taken = receiver["inventory"]["cards"].FirstOrDefault(c => (int)c["id"] == cardId);
			if (given == null)
			{
				return false;
			}
			given["c"] = (int)given["c"] - 1;
			if (taken == null)
			{
				((JArray)receiver["inventory"]["cards"]).Add(new JObject { ["id"] = cardId });
			}
			else
			{
				taken["c"] = ((int?)taken["c"] ?? 0) + 1;
			}
			return true;
		}

		private static void Write(JObject team, JToken body)
		{
			foreach (string field in new[] { "name", "countryCode", "metadata", "applicationStatus" })
			{
				team[field] = body[field];
			}
		}

		/// <summary>
		/// The team as a list shows it: no members, only their count.
		/// </summary>
		private JObject Summary(JObject team)
		{
			JObject summary = Without(team, "members");
			summary["membersCount"] = Count(team);
			summary["maxMembersCount"] = config["maxMembersCount"];
			return summary;
		}

		/// <summary>
		/// The whole team; its members also see the applications to it.
		/// </summary>
		private JObject Describe(JObject team, string profileId)
		{
			JObject described = (JObject)team.DeepClone();
			described["membersCount"] = Count(team);
			described["maxMembersCount"] = config["maxMembersCount"];
			if (Member(team, profileId) != null)
			{
				described["applications"] = new JArray(applications.Where(a => (int)a["clanId"] == (int)team["id"]));
			}
			return described;
		}

		private static JObject Without(JObject item, string field)
		{
			JObject copy = (JObject)item.DeepClone();
			copy.Remove(field);
			return copy;
		}
	}
}
