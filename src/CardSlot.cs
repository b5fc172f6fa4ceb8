/*
 * Slot that shows one card through a CardUI taken from CardUIPrefabPool. SetCardUI stores the
 * card, then EnableCorrectPrefab reuses, swaps or returns the pooled UI, the data is written into
 * it, and the canvas alpha hides or shows the slot. The slot also supplies callout data, raising
 * OnCalloutDataUpdate after each change and whenever a CardAttributesChanged message arrives while
 * it is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
    public class CardSlot : MonoBehaviour, ICalloutDataSource, ICardCalloutDataSource
    {
		#region Data Fields

        /// <summary>
        /// Stays -1 until the SetCardUI overload that takes an index assigns it.
        /// </summary>
        [HideInInspector] public int index = -1;
		protected Card activeCard;

		[SerializeField] private CardUI activeCardUI;
		public CanvasGroup canvasGroup;

        private bool selected;

		#endregion

        #region Properties

        public event Action OnCalloutDataUpdate;

		public bool isSelected 
		{
			get 
			{
				return selected;
			}
		}

        public bool isEmpty { 
            get {
                // A slot showing only a locked config has a null card, so it still counts as
                // empty.
                return card == null || card.config == null;
            }
        }

		public GameObject cardGO {
			get {
				// Falls back to the slot's own object when no card UI is attached.
				return cardUI != null ? cardUI.gameObject : gameObject;
			}
		}

		public CardUI cardUI {
			get {
                return activeCardUI;
			}
			// Every swap of the pooled UI, including setting it to null, notifies callout
			// listeners.
			private set {
				activeCardUI = value;
                OnCardDataChanged();
			}
		}

		public Card card 
		{
			get { return activeCard; }
		}

		protected virtual Transform containerParent
		{
			get {
				return this.transform;
			}
		}

		#endregion

        #region ICalloutDataSource

        public int calloutNumber {
            get {
                return 0;
            }
        }

        /// <summary>
        /// True when the card's tech tree reports that a sticker or an evolve is possible; a slot
        /// with no card or no tech tree gives false.
        /// </summary>
        public bool calloutNotification {
            get {
                return card != null && card.techTree != null &&
                (
                     card.techTree.CanSticker( true, true ) ||
                     card.techTree.CanEvolve( true, true )
                );
            }
        }

        public CardCallout.UpgradeType upgradeType {
            get {

                // Evolve takes precedence; in every other case Upgrade is returned, even when no
                // upgrade is available.
                if (card != null && 
                    card.techTree != null &&
                    card.techTree.CanEvolve(true, true)) 
                {
                    return CardCallout.UpgradeType.Evolve;
                }
                else 
                {
                    return CardCallout.UpgradeType.Upgrade;
                }
            }
        }

        #endregion

        #region Monobehaviour

        private void OnEnable()
        {
			// The listener is paired with the removal in OnDisable, so disabled slots get no
			// messages; any card's change triggers an update, because the handler ignores which
			// card it receives.
			Messenger<Card>.AddListener("CardAttributesChanged", OnCardDataChanged);
        }

        private void OnDisable()
        {
            Messenger<Card>.RemoveListener("CardAttributesChanged", OnCardDataChanged);
        }

        /// <summary>
        /// The optional parameter lets one method serve both as the Messenger&lt;Card&gt; callback
        /// and as a plain call.
        /// </summary>
        private void OnCardDataChanged(Card card = null) {

            if(OnCalloutDataUpdate != null)
                OnCalloutDataUpdate();
        }

        #endregion

        /// <summary>
        /// Stores the slot's position for callers such as CardBrowser, then delegates to the
        /// two-argument overload.
        /// </summary>
        public void SetCardUI(int index, Card card, CardConfig config) {
            this.index = index;
            SetCardUI(card, config);
            OnCardDataChanged();
        }

		/// <summary>
		/// Order matters: the UI must exist before SetCardData, so EnableCorrectPrefab runs first.
		/// A null card with a config still creates a UI from that config, which is how locked cards
		/// are shown.
		/// </summary>
		public virtual void SetCardUI(Card card, CardConfig config)
		{
			activeCard = card;
			EnableCorrectPrefab(card, config);

			if (config != null)
			{
				name = "CardSlot(" + config.NameKey + ")";
				cardUI.SetCardData(activeCard, config, true, true);
                cardUI.levelBarVisible = true;
			}
			else
			{
				name = "EmptyCardSlot";
			}

			// Hiding uses alpha 0 rather than deactivating the object, so the slot keeps its place
			// in the layout.
			Activate(card != null || config != null);
            OnCardDataChanged();
		}

        public virtual void UpdateSlot()
        {
            // Only refreshes the prefab choice for a real card, passing no config.
            if (card == null) return;
            EnableCorrectPrefab(card);
        }

        /// <summary>
        /// With no card and no config, the UI goes back to the pool. With no UI, one is made from
        /// the card's config or the given config. With an existing UI, it is replaced only when its
        /// Card is null or its isCharacter flag differs from the new card's; a config-only call
        /// reuses the existing UI.
        /// </summary>
        protected void EnableCorrectPrefab(Card card, CardConfig config = null)
        {
			if (card == null && config == null) {
                if (cardUI != null) {
                    CardUIPrefabPool.Instance.Reclaim(cardUI);
                    cardUI = null;
                }
                return;
            }
            
            if (cardUI == null) {

                if (card != null) {
                    CreateCardUI(card.config);
                } else {
                    CreateCardUI(config);
                }

            } else {

                if (card != null) {

                    if (cardUI.Card == null || cardUI.Card.isCharacter != card.isCharacter)
                    {
                        CardUIPrefabPool.Instance.Reclaim(cardUI);
                        CreateCardUI(card.config);
                    }

                }

            }
        }

        private void CreateCardUI(CardConfig config) {

            // The pool supplies the UI variant that matches the config's CardUIId.
            cardUI = CardUIPrefabPool.Instance.GetCardUI(config.CardUIId);
            RectTransform rt = (RectTransform)cardUI.transform;

            // Reset transform
            cardUI.frontFace.transform.localScale = Vector3.one;
            rt.localPosition = Vector2.zero;
            rt.localScale = Vector2.one;
            // worldPositionStays is false, so the local position and scale set above are kept
            // under the new parent.
            rt.SetParent(containerParent, false);

            // for TechTreeCollisionEventHandler
            rt.SetSiblingIndex(0);

        }

        public void RefreshText() {
            // Inactive UIs are skipped and keep their current text until they are refreshed again.
            if (cardUI != null && cardUI.gameObject.activeInHierarchy) {
                cardUI.RefreshTextComponents();
            }
        }

        public virtual void Activate(bool on)
        {
            canvasGroup.alpha = on ? 1 : 0;
        }

        public void SetSelectable(bool selected)
        {
            // Without a card UI the call does nothing, and the selected flag keeps its old value.
            if (cardUI == null) return;

            this.selected = selected;
            cardUI.SetSelected(selected);
        }
    }
}
