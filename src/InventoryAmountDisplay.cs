/*
 * Shows the player's amount of one inventory item in a text and keeps it current through messenger
 * events. Receive and removal events reread the amount directly. A fake-update event shows the
 * amount minus the given pile, so a gain can be revealed later, and an animate event counts from
 * the shown value to the real one. Listeners are added in OnEnable and removed in OnDisable, so a
 * disabled display misses events until its next refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

namespace PrivoTro.DragonFire
{
    public class InventoryAmountDisplay : MonoBehaviour
    {

        public ItemId inventoryItemToDisplay = ItemId.None;

        public DragonFireText targetDisplayText;

        public const float animationDuration = 1.2f;
        private Coroutine animationCoroutine;
        /// <summary>
        /// The value currently shown. Animations start from it, and Interpolate keeps it in step on
        /// every frame.
        /// </summary>
        private int currentValue = 0;
        private bool initialized;
        [NonSerialized]
        private bool updatesEnabled = true;

        void Start()
        {
            // Skips the first read if an event already set the text before Start.
            if (!initialized)
            {
                RefreshInventoryAmount();
            }
        }

        void OnEnable()
        {
            Messenger<ItemPile>.AddListener("ItemReceived", RefreshInventoryAmount);
            Messenger<ItemPile>.AddListener("RemovedItems", RefreshInventoryAmount);
            Messenger<ItemPile>.AddListener("AnimateInventoryItems", AnimateInventoryAmount);
            Messenger<ItemPile>.AddListener("FakeInventoryUpdateItems", FakeInventoryUpdateItems);
        }

        void OnDisable()
        {
            Messenger<ItemPile>.RemoveListener("ItemReceived", RefreshInventoryAmount);
            Messenger<ItemPile>.RemoveListener("RemovedItems", RefreshInventoryAmount);
            Messenger<ItemPile>.RemoveListener("AnimateInventoryItems", AnimateInventoryAmount);
            Messenger<ItemPile>.RemoveListener("FakeInventoryUpdateItems", FakeInventoryUpdateItems);
        }

        public void SetInventoryAmountUpdatesAllowed(bool enable)
        {
            updatesEnabled = enable;
        }

        /// <summary>
        /// The pile argument is not used, so any receive or removal event refreshes the display
        /// whatever item it concerns. Setting updatesEnabled to false freezes the display.
        /// </summary>
        public void RefreshInventoryAmount(ItemPile pile = new ItemPile())
        {
            if (targetDisplayText != null && updatesEnabled)
            {
                currentValue = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(inventoryItemToDisplay);
                targetDisplayText.Text = currentValue.ToString();
                initialized = true;
            }
        }

        private void FakeInventoryUpdateItems(ItemPile pile)
        {
            if (targetDisplayText != null && pile.id == inventoryItemToDisplay)
            {
                // Example: owning 150 with a pile of 50 shows 100, and a later animate event
                // counts from 100 up to 150.
                currentValue = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(inventoryItemToDisplay) - pile.amount;
                targetDisplayText.Text = currentValue.ToString();
                initialized = true;
            }
        }

        public void AnimateInventoryAmount(ItemPile pile)
        {
            if (targetDisplayText != null && pile.id == inventoryItemToDisplay)
            {
                // A running animation is stopped so two never write the text at once; the new one
                // starts from the value already reached.
                if (animationCoroutine != null)
                {
                    StopCoroutine(animationCoroutine);
                }
                int newValue = ClientMetaGame.MetaPlayer.inventory.GetItemAmount(inventoryItemToDisplay);
                animationCoroutine = StartCoroutine(SingletonScriptableObject<NumericTextAnimatorData>.Instance.Animate(targetDisplayText, currentValue, newValue, animationDuration, string.Empty, Interpolate));
            }
        }

        private string Interpolate(int from, int to, float prog)
        {
            if (prog >= 1)
            {
                animationCoroutine = null;
            }

            // Example: going from 100 to 150 at progress 0.5 gives 125.
            var toPoints = Mathf.Lerp(from, to, prog);
            currentValue = Mathf.RoundToInt(toPoints);
            return currentValue.ToString();
        }

        public void CheatAddInventoryItems(int amount)
        {
            if (OnDemandSingletonMonoBehaviour<Online>.Instance.cheatsEnabled)
            {            
                ClientMetaGame.MetaPlayer.inventory.Add(inventoryItemToDisplay, amount);
                OnDemandSingletonMonoBehaviour<Online>.Instance.CheatCoins(inventoryItemToDisplay, amount);
                RefreshInventoryAmount();
            }
        }

    }
}
