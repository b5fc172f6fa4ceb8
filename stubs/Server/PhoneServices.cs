// Stand-in for the game's services that the phone's apps read: the player's statistics from the battles, lockers and card packs the server keeps, the achievements claimed and their rewards (data/Server/achievements.json), and the friends' ranking.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// achievements.json maps each achievement's server id to its reward, as a store product holds
	/// its contents; the ids a player has claimed are kept with the player ("achievements").
	/// </summary>
	public sealed class PhoneServices
	{
		/// <summary>
		/// The player's experience item.
		/// </summary>
		private const int PlayerXP = 251;

		private readonly JObject rewards;

		public PhoneServices(string dataFolder)
		{
			rewards = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "achievements.json")));
		}

		public static bool Handles(string service)
		{
			return service == "statistic" || service == "achievement" || service == "friend";
		}

		/// <summary>
		/// The answer, or null for a request these services refuse.
		/// </summary>
		public JToken Handle(JObject data, string profileId, string service, string[] route, JToken body)
		{
			JArray claimed = (JArray)data["achievements"] ?? new JArray();
			switch (service + "/" + (route.Length > 0 ? route[0] : string.Empty))
			{
				case "statistic/statistics":
					return Statistics(data);
				case "achievement/status":
					return new JObject { ["claimed"] = claimed.DeepClone() };
				case "achievement/claim":
					string id = (string)body["achievement_id"] ?? string.Empty;
					JObject reward = rewards[id] as JObject;
					if (reward == null || claimed.Any(c => (string)c == id))
					{
						return null;
					}
					claimed.Add(id);
					data["achievements"] = claimed;
					StoreServices.AddToInventory(data, reward);
					return reward.DeepClone();
				case "friend/leaderboard":
					// The player has no friends on this server: the ranking holds the player alone.
					JArray items = (JArray)StoreServices.Inventory(data)["items"];
					int xp = 0;
					for (int i = 0; i + 1 < items.Count; i += 2)
					{
						xp = (int)items[i] == PlayerXP ? (int)items[i + 1] : xp;
					}
					return new JObject { ["leaderboard"] = new JArray(new JObject { ["uplay"] = profileId, ["xp"] = xp, ["pvp_rank"] = data["pvp"]?["rank"] ?? 1 }) };
			}
			return null;
		}

		/// <summary>
		/// Battles won and lost by mode (0 a level, 1 and 4 PvP), as the statistics service
		/// counts them, and the lockers and card packs (by kind) handed out.
		/// </summary>
		private static JObject Statistics(JObject data)
		{
			JArray battles = (JArray)data["battles"] ?? new JArray();
			bool pvp(JToken b) => (int)b["mode"] == 1 || (int)b["mode"] == 4;
			bool won(JToken b) => (int)b["result"] == 1;
			JObject counts = Counts(data);
			return new JObject
			{
				["wins"] = new JObject
				{
					["pve"] = battles.Count(b => (int)b["mode"] == 0 && won(b)),
					["pvp"] = battles.Count(b => pvp(b) && won(b)),
					["pvp_perfect"] = battles.Count(b => pvp(b) && won(b) && ((bool?)b["perfect"] ?? false))
				},
				["games"] = new JObject { ["pvp"] = battles.Count(pvp) },
				["losses"] = new JObject { ["pvp"] = battles.Count(b => pvp(b) && (int)b["result"] == 0) },
				["pvp_rank"] = data["pvp"]?["rank"] ?? 1,
				["lockers_opened"] = counts["lockers_opened"],
				["card_packs"] = counts["card_packs"].DeepClone()
			};
		}

		/// <summary>
		/// Counts a card pack of a kind (free, pvp, pack_shop, loot) handed out to the player.
		/// </summary>
		internal static void CountPack(JObject data, string kind)
		{
			JObject packs = (JObject)Counts(data)["card_packs"];
			packs[kind] = (int)packs[kind] + 1;
		}

		/// <summary>
		/// Counts a locker handed out to the player with its contents, and these as a loot card
		/// pack when the game opens them as one (more than one card or item in them).
		/// </summary>
		internal static void CountLocker(JObject data, JObject contents)
		{
			JObject counts = Counts(data);
			counts["lockers_opened"] = (int)counts["lockers_opened"] + 1;
			if (contents.Properties().Sum(list => (list.Value as JArray)?.Count ?? 0) > 1)
			{
				CountPack(data, "loot");
			}
		}

		/// <summary>
		/// The lockers and card packs handed out, kept with the player ("statistics").
		/// </summary>
		private static JObject Counts(JObject data)
		{
			JObject counts = (JObject)data["statistics"];
			if (counts == null)
			{
				counts = new JObject { ["lockers_opened"] = 0, ["card_packs"] = new JObject { ["free"] = 0, ["pvp"] = 0, ["pack_shop"] = 0, ["loot"] = 0 } };
				data["statistics"] = counts;
			}
			return counts;
		}
	}
}
