// Stand-in for the game's promo code service: the codes of data/Server/promocodes.json, each claimed once by a player for its contents.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DragonFireServer
{
	/// <summary>
	/// promocodes.json maps each code to its contents, as a store product holds them; the codes a
	/// player has claimed are kept with the player ("promo_codes").
	/// </summary>
	public sealed class PromoCodeServices
	{
		private readonly JObject codes;

		public PromoCodeServices(string dataFolder)
		{
			codes = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "promocodes.json")));
		}

		/// <summary>
		/// The code's contents, given to the player; null for an unknown code or one the player
		/// has claimed before.
		/// </summary>
		public JObject Claim(JObject data, string key)
		{
			JObject contents = codes[key ?? string.Empty] as JObject;
			JArray claimed = (JArray)data["promo_codes"] ?? new JArray();
			if (contents == null || claimed.Any(code => (string)code == key))
			{
				return null;
			}
			claimed.Add(key);
			data["promo_codes"] = claimed;
			StoreServices.AddToInventory(data, contents);
			return new JObject { ["contents"] = contents.DeepClone() };
		}
	}
}
