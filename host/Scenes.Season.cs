using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterSeason()
		{
			EngineHost.RegisterAsset("UI/PvPSeasonRewardEntry", BuildSeasonRewardEntry);
			EngineHost.RegisterAsset("UI/PvPSeasonRewardTitle", BuildSeasonRewardTitle);
		}

		/// <summary>
		/// A row of the season's rewards: the rank's badge, the reward's picture and name, and the
		/// box ticked once the rank is behind the player.
		/// </summary>
		private static GameObject BuildSeasonRewardEntry()
		{
			GameObject go = new GameObject("PvPSeasonRewardEntry", typeof(RectTransform));
			go.AddComponent<LootItemBase>();
			PvPSeasonRewardEntry entry = go.AddComponent<PvPSeasonRewardEntry>();
			entry.rankBadge = Badge(go, "RankBadge");
			entry.itemImage = Child<Image>(go, "ItemImage");
			entry.itemName = Child<DragonFireText>(go, "ItemName");
			entry.checkBox = Child<Image>(go, "CheckBox");
			entry.checkBoxOn = Resources.Load<Sprite>("CheckBoxOn");
			entry.checkBoxOff = Resources.Load<Sprite>("CheckBoxOff");
			return go;
		}

		/// <summary>
		/// The heading over the rewards still ahead or over those collected.
		/// </summary>
		private static GameObject BuildSeasonRewardTitle()
		{
			GameObject go = new GameObject("PvPSeasonRewardTitle", typeof(RectTransform));
			PvPSeasonRewardTitle title = go.AddComponent<PvPSeasonRewardTitle>();
			title.title = Child<DragonFireText>(go, "Title");
			return go;
		}
	}
}
