// Stand-in for the backend's asynchronous PvP service ("pvpasync"): joining a league, the player's and the leagues' status, the decks and gear saved for other players to meet, and the league points a reported battle gives; leagues and their other players seeded from data/Server/asyncpvp.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// The player's part of the player data is "asyncpvp": its league, score, deck and gear. A
	/// joining player enters the first league that faces another; a league's status lists its
	/// players (with their saved decks) and the league it faces. Handle answers null for a route
	/// it does not know.
	/// </summary>
	public sealed class AsyncPvpServices
	{
		private readonly JObject seed;
		private readonly long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		private readonly List<Tuple<int, string, JObject>> joined = new List<Tuple<int, string, JObject>>();

		public AsyncPvpServices(string dataFolder)
		{
			seed = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "asyncpvp.json")));
		}

		private static JObject Part(JObject data)
		{
			return (JObject)(data["asyncpvp"] ?? (data["asyncpvp"] = new JObject { ["score"] = 0 }));
		}

		private JObject League(int id)
		{
			return (JObject)seed["leagues"].FirstOrDefault(l => (int)l["id"] == id);
		}

		public JToken Handle(JObject data, string name, string[] route, JToken body)
		{
			JObject part = Part(data);
			string path = string.Join("/", route);
			switch (path)
			{
				case "player/start":
					if (part["league_id"] == null)
					{
						JObject league = (JObject)seed["leagues"].First(l => l["opponent_league_id"] != null);
						part["league_id"] = league["id"];
						joined.Add(Tuple.Create((int)league["id"], name, part));
					}
					return new JObject();
				case "player/deck":
					part["cards"] = body["cards"];
					return new JObject();
				case "player/gear":
					part["gear"] = body["gear"];
					return new JObject();
				case "player/status":
					JObject status = new JObject { ["score"] = part["score"] };
					if (part["league_id"] != null)
					{
						status["league_id"] = part["league_id"];
						status["rank_id"] = 1 + Players(League((int)part["league_id"]), part).Count(p => (int)p["score"] > (int)part["score"]);
					}
					return status;
			}
			JObject asked = route.Length == 2 && route[0] == "leagues" ? League(int.Parse(route[1])) : null;
			if (asked == null)
			{
				return null;
			}
			return new JObject
			{
				["rank_id"] = asked["id"],
				["theme_id"] = asked["theme_id"],
				["start_time"] = start,
				["end_time"] = start + (long)seed["length"],
				["opponent_league_id"] = asked["opponent_league_id"],
				["players"] = new JArray(Players(asked, part))
			};
		}

		/// <summary>
		/// A league's other players as they stand: the seeded ones and those who joined, with the
		/// score and saved deck each has now.
		/// </summary>
		private IEnumerable<JObject> Players(JObject league, JObject asking)
		{
			IEnumerable<JObject> members = joined.Where(j => j.Item1 == (int)league["id"] && j.Item3 != asking).Select(j => new JObject { ["name"] = j.Item2, ["score"] = j.Item3["score"], ["cards"] = j.Item3["cards"] ?? new JArray() });
			return league["players"].Select(p => (JObject)p.DeepClone()).Concat(members);
		}

		/// <summary>
		/// A reported async PvP battle adds its result's league points to the player's score
		/// (result 0 loss, 1 win, 2 draw).
		/// </summary>
		public void Result(JObject data, int result)
		{
			JObject part = Part(data);
			part["score"] = (int)part["score"] + (int)seed["points"][result == 1 ? "win" : result == 2 ? "draw" : "loss"];
		}
	}
}
