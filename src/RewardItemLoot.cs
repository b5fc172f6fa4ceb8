using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{		
	/// <summary>
	/// Extended reward list item to include uncollected status display. 
	/// </summary>
	public class RewardItemLoot : RewardItem
	{
		/// <summary>
		/// Reward text field to show info about #Amount & ItemType.
		/// </summary>
		public DragonFireText rewardText;

		/// <summary>
		/// Container of rect uncollected state
		/// </summary>
		public RectTransform container;

		/// <summary>
		/// Initialize item based on reward data
		/// </summary>
		/// <param name="rewardData">RewardInfo of the item</param>
		/// <param name="init">Data is set on Initialize (true), Animated updated on update (false)</param>
		public override void Init(LootManager.RewardInfo rewardData, bool init = false, bool simplified = false)
		{
			base.Init(rewardData, init, simplified);

			// Only updates that collect a reward animate; the check is shown when the punch tween
			// completes.
			if (!init && rewardData.hasReward)
			{
				Animate();
			}
		}

		[ContextMenu("Animate")]
		protected void Animate()
		{
			AnimationUtility.PunchScale(container, 1f, 0.5f, 1f, null);
			// The check is shown and stamped only after its punch finishes, so the sound matches
			// the animation.
			AnimationUtility.PunchScale(collectedCheck.transform, 1.5f, 0.5f, 0.5f, OnCompleteTween);
		}

		private void OnCompleteTween()
		{
			SetCollectedItem(true);
		}

		/// <summary>
		/// Update reward visuals to show current reward info on the item.
		/// </summary>
		/// <param name="rewardData">Updated loot and reward data</param>
		/// <param name="icon">Image component link to update icon</param>
		public override void UpdateRewardVisualization(LootManager.RewardInfo rewardData, Image icon, DragonFireText amountText, float customScale = 0.0f, bool simplified = false)
		{
			base.UpdateRewardVisualization(rewardData, icon, amountText, customScale, simplified);

			switch (rewardData.loot.type)
			{
				case ItemType.SoftCurrency:
					rewardText.Text = LocalizationManager.Instance.GetText("DF_COIN");
					break;
				case ItemType.PVPCurrency:
					rewardText.Text = LocalizationManager.Instance.GetText("DF_PVPCOIN");
					break;
				case ItemType.HardCurrency:
					rewardText.Text = LocalizationManager.Instance.GetText("DF_CASH");
					break;
				case ItemType.HeroExperience:
					// Experience types write to amountText, or to rewardText when RewardItem
					// passes null.
					(amountText != null ? amountText : rewardText).Text = string.Empty + rewardData.loot.amount;
					break;
				case ItemType.ExperiencePotion:
					(amountText != null ? amountText : rewardText).Text = string.Empty + rewardData.loot.amount;
					break;
				case ItemType.Sticker:
					rewardText.Text = LocalizationManager.Instance.GetText("DF_STICKER");
					break;
				case ItemType.CardPiece:
					break;
				case ItemType.Card:

					// The first item id names the card, so itemList must not be empty.
					CardConfig config = CardConfigs.GetCardById(rewardData.loot.itemList[0]);

					rewardText.Text = LocalizationManager.Instance.GetCardNameText(config);

					break;
				case ItemType.GenericItem:
				case ItemType.GearBluePrint:
				case ItemType.GearPart:
					break;
				case ItemType.Gear:

					HeroEquippableItemConfig equippableConfig = HeroEquippableItemConfigs.GetEquippableItemConfig((ItemId)rewardData.loot.itemList[0]);

					rewardText.Text = LocalizationManager.Instance.GetText("DF_NAME_" + equippableConfig.nameKey);

					break;

				case ItemType.AvatarPiece:
					Debug.LogError("Avatar piece loot not implemented yet");
					break;
				case ItemType.RandomCardPack:
					rewardText.Text = LocalizationManager.Instance.GetText("DF_CARDPACK");
					break;
				case ItemType.Color:
					rewardText.Text = LocalizationManager.Instance.GetText("DF_COLOR");
					break;

			}
		}		
	}
}
