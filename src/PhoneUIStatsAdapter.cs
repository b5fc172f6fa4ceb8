/*
 * Builds the list of player statistics shown in the phone UI. Stats is an iterator, so it reads
 * the PhoneUIData singleton's statistics only when enumeration starts, and it does so again on
 * every enumeration. It yields a fixed sequence of 22 entries, each pairing a label and an OASIS
 * key with a count taken from a fixed array index. Six entries are marked visible.
 */
namespace PrivoTro.DragonFire
{
	using System.Collections.Generic;

	public static class PhoneUIStatsAdapter
	{
		/// <summary>
		/// One displayed statistic. Counts from the statistics are converted to float, and visible
		/// defaults to true but every entry below sets it explicitly.
		/// </summary>
		public class Stat
		{
			public string name;
			public string OASIS;
			public float amount;
			public bool visible = true;
		}

		public static IEnumerable<Stat> Stats()
		{
			// Enumeration fails with an out-of-range error if the donation or placement arrays
			// have fewer than 4 entries, wins fewer than 3, or cardPacksOpened fewer than 5.
			PhoneUIStatistics statistics = Singleton<PhoneUIData>.Instance.statistics;
			// Only the current season's maximum rank is reported.
			yield return new Stat
			{
				name = "Highest PVP Rank",
				OASIS = "DF_PHONE_UI_STAT_HIGHEST_PVP_RANK",
				amount = statistics.currentSeasonPvpStats.pvpMaxRank,
				visible = false
			};
			// Donations by rarity use cardsDonated indices 0 to 3, in the order of the labels.
			yield return new Stat
			{
				name = "Common card donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_CARD_COMMON",
				amount = statistics.cardsDonated[0],
				visible = false
			};
			yield return new Stat
			{
				name = "Rare card donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_CARD_RARE",
				amount = statistics.cardsDonated[1],
				visible = false
			};
			yield return new Stat
			{
				name = "Epic card donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_CARD_EPIC",
				amount = statistics.cardsDonated[2],
				visible = false
			};
			yield return new Stat
			{
				name = "Legendary card donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_CARD_LEGENDARY",
				amount = statistics.cardsDonated[3],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 0 donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_STICKER_0",
				amount = statistics.stickersDonated[0],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 1 donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_STICKER_1",
				amount = statistics.stickersDonated[1],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 2 donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_STICKER_2",
				amount = statistics.stickersDonated[2],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 3 donations",
				OASIS = "DF_PHONE_UI_STAT_DONATION_STICKER_3",
				amount = statistics.stickersDonated[3],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 0 placed",
				OASIS = "DF_PHONE_UI_STAT_PLACED_STICKER_0",
				amount = statistics.stickersPlaced[0],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 1 placed",
				OASIS = "DF_PHONE_UI_STAT_PLACED_STICKER_1",
				amount = statistics.stickersPlaced[1],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 2 placed",
				OASIS = "DF_PHONE_UI_STAT_PLACED_STICKER_2",
				amount = statistics.stickersPlaced[2],
				visible = false
			};
			yield return new Stat
			{
				name = "Sticker 3 placed",
				OASIS = "DF_PHONE_UI_STAT_PLACED_STICKER_3",
				amount = statistics.stickersPlaced[3],
				visible = false
			};
			// Wins are indexed 0 for PVE missions, 1 for PVP matches and 2 for perfect PVP wins.
			yield return new Stat
			{
				name = "PVE Missions Won",
				OASIS = "DF_PHONE_UI_STAT_MISSION_WON",
				amount = statistics.wins[0],
				visible = true
			};
			yield return new Stat
			{
				name = "PVP Matches Won",
				OASIS = "DF_PHONE_UI_STAT_MATCHES_WON",
				amount = statistics.wins[1],
				visible = true
			};
			yield return new Stat
			{
				name = "PVP Matches Won perfectly",
				OASIS = "DF_PHONE_UI_STAT_MATCHES_WON_PERFECT",
				amount = statistics.wins[2],
				visible = true
			};
			// The pack entries do not follow index order: index 2 comes first, then 0, 1 and 3,
			// and index 4 holds the total.
			yield return new Stat
			{
				name = "Pack Shop",
				OASIS = "DF_PHONE_UI_STAT_PACK_SHOP",
				amount = statistics.cardPacksOpened[2],
				visible = false
			};
			yield return new Stat
			{
				name = "Free Packs",
				OASIS = "DF_PHONE_UI_STAT_PACK_FREE",
				amount = statistics.cardPacksOpened[0],
				visible = false
			};
			yield return new Stat
			{
				name = "PVP Packs",
				OASIS = "DF_PHONE_UI_STAT_PACK_PVP",
				amount = statistics.cardPacksOpened[1],
				visible = true
			};
			yield return new Stat
			{
				name = "Reward packs",
				OASIS = "DF_PHONE_UI_STAT_PACK_REWARDS",
				amount = statistics.cardPacksOpened[3],
				visible = false
			};
			yield return new Stat
			{
				name = "Total packs",
				OASIS = "DF_PHONE_UI_STAT_PACK_TOTAL",
				amount = statistics.cardPacksOpened[4],
				visible = true
			};
			yield return new Stat
			{
				name = "Total Lockers opened",
				OASIS = "DF_PHONE_UI_STAT_LOCKERS_OPENED",
				amount = statistics.lockersOpened,
				visible = true
			};
		}
	}
}
