/*
 * Shows a single loot reward in an Image, either as a sprite with a count or as a card or
 * card-item prefab loaded asynchronously under the icon. UpdateRewardVisualization resets the
 * icon, removes cards left from a previous call, then branches on loot type. Simple types set a
 * sprite and text; currency, sticker, gear, pack and color go through VisualizeCardItem, and Card
 * goes through LoadCard. Both load paths keep one coroutine on MenuManager.instance in coroutine.
 * Starting a load stops the previous one, and OnDestroy stops any pending load.
 */
using System.Collections;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class LootItemBase : MonoBehaviour
    {
        /// <summary>
        /// Run on MenuManager.instance, so deactivating this object does not stop it; only the
        /// explicit StopCoroutine calls do. Cleared to null when a load finishes.
        /// </summary>
        protected Coroutine coroutine;

        public virtual void UpdateRewardVisualization(LootManager.RewardInfo rewardData, Image icon, DragonFireText text, float customScale = 0, bool simplified = false)
        {
            // Reset so that a type that sets no sprite ends with the icon hidden by the final
            // enabled check.
            icon.sprite = null;
            icon.enabled = false;
            icon.transform.localScale = Vector3.one;

            // remove previous cards
            foreach (CardUI previousCard in icon.GetComponentsInChildren<CardUI>())
            {
                // Removes both full cards and card items created by an earlier reward on this
                // icon.
                previousCard.gameObject.DestroyDelayed();
            }
            foreach (CardItemUI previousCardItem in icon.GetComponentsInChildren<CardItemUI>())
            {
                previousCardItem.gameObject.DestroyDelayed();
            }

            switch (rewardData.loot.type)
            {
                case ItemType.AvatarPiece:
                    Debug.LogError("Avatar piece loot not implemented yet");
                    break;
                case ItemType.SoftCurrency:
                {
                    // Currency rewards are wrapped as an ItemPile carrying the loot amount, which
                    // GetNeededAsset later reads.
                    ItemPile item = new ItemPile(ItemId.SoftCurrency, rewardData.loot.amount);
                    VisualizeCardItem(item, rewardData, icon, text, customScale);
                }
                    break;
                case ItemType.PVPCurrency:
                    {
                        ItemPile item = new ItemPile(ItemId.PVPCurrency, rewardData.loot.amount);
                        VisualizeCardItem(item, rewardData, icon, text, customScale);
                    }
                    break;
                case ItemType.HardCurrency:
                    {
                        ItemPile item = new ItemPile(ItemId.HardCurrency, rewardData.loot.amount);
                        VisualizeCardItem(item, rewardData, icon, text, customScale);
                    }
                    break;
                case ItemType.HeroExperience:
                {
                    if (text != null)
                    {
                        text.Text = "" + rewardData.loot.amount;
                    }

                    icon.sprite = ThemeUtil.GetItemTypeSprite(rewardData.loot.type);
                }
                    break;
                case ItemType.ExperiencePotion:
                    {
                        if (text != null)
                        {
                            text.Text = "" + rewardData.loot.amount;
                        }

                        icon.sprite = ThemeUtil.GetItemTypeSprite(rewardData.loot.type);
                    }
                    break;
                case ItemType.Sticker:
                {
                    ItemPile item =
                            new ItemPile(
                                StickerUtils.GetItemId(rewardData.loot.starLevel, rewardData.loot.themeIndex),
                                rewardData.loot.amount);
                        VisualizeCardItem(item, rewardData, icon, text, customScale);
                    }
                    break;
                case ItemType.CardPiece:
                {
                        if (text != null)
                        {
                            // Shows the total pieces, so an amount of 5 with 3 entries shows 15.
                            text.Text = "" + (rewardData.loot.amount * rewardData.loot.itemList.Length);
                        }

                        icon.sprite = ThemeUtil.GetItemTypeSprite(rewardData.loot.type);
                    }
                    break;
                case ItemType.Card:
                {
                    // The first entry picks the card, and the loot amount is the copy count shown
                    // as "Nx".
                    CardConfig cardConfig = CardConfigs.GetCardById(rewardData.loot.itemList[0]);
                    // Uses the player's own card when owned, so level data matches; otherwise a
                    // fresh Card from the config is used for display only.
                    Card card = ClientMetaGame.MetaPlayer.FindCard(cardConfig.Id);
                    if (card == null)
                    {
                        card = new Card(cardConfig);
                    }

                    // Stops a still-running load so two prefabs are not added under the same icon.
                    if (coroutine != null)
                    {
                        MenuManager.instance.StopCoroutine(coroutine);
                    }
                    coroutine = MenuManager.instance.StartCoroutine(LoadCard(card, icon.GetComponent<RectTransform>(), false,
                        rewardData.loot.amount, simplified));

                    if (text != null)
                    {
                        text.Text = rewardData.loot.amount + "x";
                    }
                    }
                    break;
                case ItemType.GenericItem:
                    {
                        if (text != null)
                        {
                            // Shows the number of entries, not the loot amount.
                            text.Text = "" + rewardData.loot.itemList.Length;
                        }

                        icon.sprite = ThemeUtil.GetItemTypeSprite(rewardData.loot.type);
                    }
                    break;
                case ItemType.GearBluePrint:
                    {
                        if (text != null)
                        {
                            text.Text = "" + rewardData.loot.itemList.Length;
                        }

                        icon.sprite = ThemeUtil.GetItemTypeSprite(rewardData.loot.type);
                    }
                    break;
                case ItemType.GearPart:
                    {
                        if (text != null)
                        {
                            text.Text = "" + (rewardData.loot.amount * rewardData.loot.itemList.Length);
                        }

                        icon.sprite = ThemeUtil.GetItemTypeSprite(rewardData.loot.type);
                    }
                    break;
                case ItemType.Gear:
                    {
                        icon.enabled = false;
                        HeroEquippableItemConfig config =
                            HeroEquippableItemConfigs.GetEquippableItemConfig((ItemId)rewardData.loot.itemList[0]);
                        VisualizeCardItem(config, rewardData, icon, text, customScale);
                    }
                    break;
                case ItemType.RandomCardPack:
                        // Pack art comes from the reward tier, and the shown count is the number
                        // of entries.
                        CardItemUI.CardPackItemUI gear =
                            new CardItemUI.CardPackItemUI()
                            {
                                imageId = CardItemUtil.GetCardPackName(rewardData.tier),
                                amount = rewardData.loot.itemList.Length,
                            };
                        VisualizeCardItem(gear, rewardData, icon, text, customScale);
                    break;
                case ItemType.Color: {
                        icon.enabled = false;
                        var itemId = (ItemId)rewardData.loot.itemList[0];
                        ItemPile item = new ItemPile(itemId, rewardData.loot.amount);
                        VisualizeCardItem(item, rewardData, icon, text, customScale);
                    }
                    break;
            }

            // Prefab paths leave sprite null, so the image hides and only the loaded child shows.
            icon.enabled = icon.sprite != null;
        }

        /// <summary>
        /// item may be an ItemPile, a HeroEquippableItemConfig or a CardPackItemUI. It is passed on
        /// as object to GetNeededAsset and CreateCardItemPrefab.
        /// </summary>
        protected void VisualizeCardItem(object item, LootManager.RewardInfo rewardData, Image icon, DragonFireText text, float customScale)
        {
            if (coroutine != null)
            {
                MenuManager.instance.StopCoroutine(coroutine);
            }

            coroutine = MenuManager.instance.StartCoroutine(LoadCardItem(item, rewardData, icon.GetComponent<RectTransform>(), false));
        }

        /// <summary>
        /// Maps the loot type to the asset name to load. a is the ItemPile amount, or 0 for other
        /// item kinds, and only the coin and hard-currency names use it along with the tier. Types
        /// without card-item art return null.
        /// </summary>
        string GetNeededAsset(LootManager.RewardInfo rewardData, object item)
        {
            int a = 0;
            if (item is ItemPile) a = ((ItemPile)item).amount;
            switch (rewardData.loot.type)
            {
                case ItemType.Color:
                    return CardItemUtil.GetColorCardName(true);
                case ItemType.Gear:
                    HeroEquippableItemConfig config = HeroEquippableItemConfigs.GetEquippableItemConfig((ItemId)rewardData.loot.itemList[0]);
                    return CardItemUtil.GetOutfitCardName(config.AssetId, config.slot);
                case ItemType.SoftCurrency:
                    return CardItemUtil.GetCoinCardName(a, true, rewardData.tier);
                case ItemType.PVPCurrency:
                    return CardItemUtil.GetPVPCoinCardName(true);
                case ItemType.HardCurrency:
                    return CardItemUtil.GetHardCurrencyCardName(a, true, rewardData.tier);
                case ItemType.Sticker:
                    return StickerUtils.GetStickerCardImageName(rewardData.loot.starLevel, rewardData.loot.themeIndex, true);
                case ItemType.RandomCardPack:
                    return CardItemUtil.GetCardPackName(rewardData.tier);
                case ItemType.Card:
                case ItemType.HeroExperience:
                case ItemType.ExperiencePotion:
                case ItemType.GearPart:
                case ItemType.GearBluePrint:
                case ItemType.GenericItem:
             default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Waits for the card's bundles, then for the end of the frame, before building the prefab.
        /// It resets local position and scale and sets the amount. coroutine is cleared last so a
        /// later call does not stop a finished load.
        /// </summary>
        protected IEnumerator LoadCard(Card card, RectTransform parent, bool highRes, float amount, bool simplified)
        {
            yield return CardPopupUtility.LoadCardPopupAssetBundles(card.config);

            yield return new WaitForEndOfFrame();
            GameObject go = CardPopupUtility.CreateCardPrefab(card, parent, highRes, simplified);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.GetComponent<CardUI>().SetAmount(amount);
            coroutine = null;
        }

        IEnumerator LoadCardItem(object item, LootManager.RewardInfo rewardData, RectTransform parent, bool highRes)
        {
            yield return CardPopupUtility.LoadCardItemAssetBundles(GetNeededAsset(rewardData, item), gameObject.scene.name);

            yield return new WaitForEndOfFrame();
            // The prefab is created only if the "CardItemUI" asset is in the cache; otherwise
            // nothing is shown and coroutine is still cleared.
            AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig("CardItemUI");
            GameObject cardPrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(assetConfig.Bundle, assetConfig.Name);
            if (cardPrefab != null)
            {
                GameObject go = CardPopupUtility.CreateCardItemPrefab(item, parent, highRes, rewardData.tier);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }

            coroutine = null;
        }

        /// <summary>
        /// Stops a pending load so no prefab is created under this icon after the object is
        /// destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (coroutine != null)
            {
                MenuManager.instance.StopCoroutine(coroutine);
            }
        }
    }
}
