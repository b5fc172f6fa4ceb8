/*
 * Builds a scrollable list of the player's upgradable cards and keeps it in step with later card
 * changes. Activate clears the list, creates one CardUpgradeSlot per card from SortedCards with
 * only the first VisibleCards active, and sets the header text. After a three-frame wait it queues
 * one CardLoadOperation per slot on the AsynchronousCardLoader, and each finished load hands its
 * CardUI back to its slot. The "CardAttributesChanged" message re-runs slot visibility and
 * refreshes upgradableCardList, which the slots' click handler passes to the card popup. Activate
 * must run before that message arrives, because Init reads sortedCards and clears
 * upgradableCardList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace PrivoTro.DragonFire
{
    public class CardUpgradeHandler : MonoBehaviour
    {
        /// <summary>
        /// Maximum number of active slots, and also the number of cards Init puts into
        /// upgradableCardList.
        /// </summary>
        public const int VisibleCards = 12;

        public RectTransform cardList;
        public RectTransform cardReparentList;
        public CardUpgradeSlot cardUpgradeItem;
        public ScrollRectTool scrollRectTool;

        /// <summary>
        /// Holds the first VisibleCards entries of a fresh SortedCards call, rebuilt on every Init.
        /// </summary>
        public List<Card> upgradableCardList { get; private set; }
#pragma warning disable 0649
        public DragonFireText levelUpText;
        public DragonFireText noCardToLevelUpText;
#pragma warning restore 0649
        /// <summary>
        /// One slot per entry of sortedCards, in the same order, refilled by each Activate.
        /// </summary>
        private List<CardUpgradeSlot> cardSlots = new List<CardUpgradeSlot>();
        /// <summary>
        /// Snapshot taken at the last Activate; its Count still picks the header text in later Init
        /// calls, even after cards change.
        /// </summary>
        private List<Card> sortedCards;

        private LootSceneHandler _menuState;
        public LootSceneHandler menuState => _menuState ?? (_menuState = GetComponentInParent<LootSceneHandler>());

        private AsynchronousCardLoader _cardLoader;
        public AsynchronousCardLoader cardLoader => _cardLoader ?? (_cardLoader = GetComponent<AsynchronousCardLoader>());

        void Awake()
        {
            // Registered in Awake and removed in OnDestroy, so the static messenger never keeps a
            // handler for a destroyed component.
            Messenger<Card>.AddListener("CardAttributesChanged", OnCardAttributeChanged);
        }

        void OnDestroy()
        {
            Messenger<Card>.RemoveListener("CardAttributesChanged", OnCardAttributeChanged);
        }

        public void Activate()
        {
            // Destroy takes effect at the end of the frame, so the children stay in place while
            // this loop walks them.
            foreach (RectTransform child in cardList)
            {
                Destroy(child.gameObject);
            }

            sortedCards = SortedCards();

            cardSlots.Clear();
            for (int i = 0; i < sortedCards.Count; ++i)
            {
                Card card = sortedCards[i];

                // The slot gets only its Card here; its CardUI arrives later from the loader. With
                // 15 cards, indexes 0–11 start active and 12–14 start inactive.
                CardUpgradeSlot cardSlot = Instantiate(cardUpgradeItem);
                cardSlot.transform.SetParent(cardList, false);
                cardSlot.Init(card);
                cardSlot.visible = (i < VisibleCards);
                cardSlot.gameObject.SetActive(cardSlot.visible);

                cardSlots.Add(cardSlot);
            }

            // Created before Init because Init clears and refills it.
            upgradableCardList = new List<Card>();
            Init();

            scrollRectTool.ScrollToTop(false, ScrollRectTool.Direction.Left);

            StartCoroutine(WaitForLayout());
        }

        /// <summary>
        /// Picks the header text from the sortedCards snapshot. It then rebuilds upgradableCardList
        /// from a new SortedCards call, so that list reflects the current upgrade state.
        /// </summary>
        void Init()
        {
            if (sortedCards.Count > 0)
            {
                levelUpText.Text = string.Format(LocalizationManager.Instance.GetText("DF_LOOT_CARD_LEVELUP"));
                noCardToLevelUpText.gameObject.SetActive(false);
                levelUpText.gameObject.SetActive(true);
            }
            else
            {
                string str = LocalizationManager.Instance.GetText("DF_LOOT_NO_CARD_LEVELUP");
                // The localized text holds literal backslash-n sequences, which are turned into
                // real line breaks here.
                noCardToLevelUpText.Text = string.Format(str.Replace("\\n", "\n"));
                noCardToLevelUpText.gameObject.SetActive(true);
                levelUpText.gameObject.SetActive(false);
            }

            upgradableCardList.Clear();
            upgradableCardList.AddRange(SortedCards().Take(VisibleCards));
        }

        /// <summary>
        /// Loads one slot's card. The slot's scene name goes to the base loader, and OnLoad gives
        /// the created CardUI to the slot, which parents and scales it.
        /// </summary>
        public class CardLoadOperation : AsynchronousCardLoadOperation
        {
            public CardUpgradeHandler handler;
            public CardUpgradeSlot slot;

            public CardLoadOperation(Card card, CardUpgradeHandler handler, CardUpgradeSlot slot)
                : base(card, slot.gameObject.scene.name)
            {
                this.handler = handler;
                this.slot = slot;
            }

            public override void OnLoad()
            {
                CardUI cardUI = InstantiateCardUI();
                slot.Init(cardUI, handler);
            }
        }

        IEnumerator WaitForLayout()
        {
            // wait a frame to give a chance for the transform rendering to be updated.
            yield return null;
            yield return null;
            yield return null;

            // Every slot is queued, hidden ones included, so their CardUI is ready when visibility
            // changes.
            for (int i = 0; i < cardSlots.Count; ++i)
            {
                var slot = cardSlots[i];
                cardLoader.AddItem(new CardLoadOperation(slot.card, this, slot));
            }
        }


        /// <summary>
        /// Keeps cards that have a techTree and can take a sticker or evolve. It orders them with
        /// deck cards first, then by stickered slot count, highest first. Example: A in deck with 1
        /// sticker, B not in deck with 4, C in deck with 3 gives C, A, B. OrderBy is stable, so
        /// ties keep the GetVisibleCards order.
        /// </summary>
        public List<Card> SortedCards()
        {
            var cards = ClientMetaGame.MetaPlayer.GetVisibleCards().ToList();

            // Deck membership is matched by config Id, not by Card instance.
            var deck = new HashSet<int>(ClientMetaGame.MetaPlayer.Deck.Select((card) => { return card.config.Id; }));
            var sortedCards = cards
                .Where(card => card.techTree != null)
                .Select(card => new
                {
                    card,
                    canBeUpgraded = card.techTree.CanSticker(true,false) || card.techTree.CanEvolve(true, false)
                })
                .Select(a => new {a, numberStickers = a.card.techTree.GetNumStickeredSlots()})
                .Select(a => new {a, inDeck = deck.Contains(a.a.card.config.Id)})
                .Where(a => a.a.a.canBeUpgraded)
                .OrderByDescending(a => a.inDeck)
                .ThenByDescending(a => a.a.numberStickers)
                .Select(a => a.a.a.card);

            return sortedCards.ToList();
        }


        /// <summary>
        /// Only existing slots are considered. A slot whose card can no longer be upgraded is
        /// deactivated while the count is below the cap. An upgradable slot counts toward the cap
        /// and is active only within it, and only once its CardUI has loaded. Otherwise the second
        /// slot Init applies visible when the load finishes.
        /// </summary>
        void OnCardAttributeChanged(Card _)
        {
            var visibleCards = 0;
            foreach (var cardSlot in cardSlots)
            {
                // Unity's null check also skips slots whose objects were destroyed.
                if (cardSlot != null && cardSlot.card != null)
                {
                    if (!cardSlot.card.techTree.CanSticker(true,false) &&
                        !cardSlot.card.techTree.CanEvolve(true, false) && visibleCards < VisibleCards) {
                        // disable the row that contains the card
                        cardSlot.gameObject.SetActive(false);
                        cardSlot.visible = false;
                    }
                    else
                    {
                        cardSlot.visible = (visibleCards < VisibleCards);
                        if (cardSlot.visible && cardSlot.cardUI != null)
                        {
                            cardSlot.gameObject.SetActive(true);
                        }
                        ++visibleCards;
                    }
                }
            }
            Init();
        }
    }
}
