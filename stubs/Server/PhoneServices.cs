// Stand-in for the game's services that the phone's apps read: the player's statistics from the battles the server keeps, the achievements claimed and their rewards (data/Server/achievements.json), and the friends' ranking.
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
		/// counts them.
		/// </summary>
		private static JObject Statistics(JObject data)
		{
			JArray battles = (JArray)data["battles"] ?? new JArray();
			bool pvp(JToken b) => (int)b["mode"] == 1 || (int)b["mode"] == 4;
			bool won(JToken b) => (int)b["result"] == 1;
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
				["pvp_rank"] = data["pvp"]?["rank"] ?? 1
			};
		}
	}
}
