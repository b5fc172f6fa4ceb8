/*
 * Shows the player's cards in pages of twelve slots: owned cards first, then the configs of
 * visible cards the player does not own, sorted by how locked they are. Setup builds the page list
 * once, and SetupPage then writes one page into the DeckCardSlot array and shows or hides the
 * navigation buttons. Card art is loaded ahead of time through CardBrowserLoadOperation. On
 * devices that AssetBundleLoader allows, every page is loaded at once; otherwise only the current
 * page's neighbours are loaded, and pages two steps away are unloaded while paging. The
 * isLoadingAssets flag blocks paging and new prewarms while a load runs.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire {
    public class CardBrowser : MonoBehaviour {

        #region data fields

        /// <summary>
        /// Page size used both when splitting the card list into pages and in SetupPage, where
        /// container slots at index 12 or higher are hidden.
        /// </summary>
        public const int maximumCardsPerPage = 12;

        /// <summary>
        /// Vertical grid spacing is chosen in Start by screen aspect: the iPad value when UIUtils
        /// reports an iPad aspect ratio, otherwise the iPhone value.
        /// </summary>
        public int gridYSpacingIphone = 50;
        public int gridYSpacingIpad = 100;

        public GridLayoutGroup gridLayout;

        public GameObject nextButton;
        public GameObject previousButton;

        /// <summary>
        /// Pages in display order, appended by GeneratePages during Setup; the currentPage field
        /// indexes into this list.
        /// </summary>
        public List<DeckBuilderPage> pages = new List<DeckBuilderPage>();
        public int currentPage = 0;

        /// <summary>
        /// Slots are filled in array order by SetupPage; the GetCardContainers context menu can
        /// collect them from the children.
        /// </summary>
        public DeckCardSlot[] cardContainer;

        private List<Card> cachedCards;

        /// <summary>
        /// Scratch list of page indices, reused for each prewarm request and cleared before it is
        /// refilled.
        /// </summary>
        private List<int> pagesToPrewarm;
        /// <summary>
        /// True when all pages were prewarmed in Setup; while it is true, paging neither unloads
        /// pages nor prewarms neighbours, and CheckForLoadingAllAssets can turn it off once the
        /// memory limit is reached.
        /// </summary>
        private bool shouldLoadAllAssets;

        #endregion

        public static float selectedCardOpacity = 0.5f;

        void Start() {
            // Vector2 is a struct, so the spacing is copied, changed and written back; assigning
            // gridLayout.spacing.y directly would not compile.
            Vector2 spacing = gridLayout.spacing;
            spacing.y = UIUtils.ScreenHasIpadAspectRatio() ? gridYSpacingIpad : gridYSpacingIphone;
			gridLayout.spacing = spacing;
        }

        void OnDestroy() {
        }

        /// <summary>
        /// Asset names handed to the last load operation that PrewarmPages started;
        /// UnloadNotNeededAssets checks the player deck browser's copy of this list before
        /// releasing anything.
        /// </summary>
        public string[] prewarmedAssets;

        /// <summary>
        /// Pages must exist before any prewarm, because GetNeededAssetsForPages indexes into them;
        /// SetupPage(0) runs last, so in all-pages mode it skips its own neighbour prewarm.
        /// </summary>
        public void Setup() {

            pagesToPrewarm = new List<int>();
            GeneratePages(GetCards(), GetHiddenCards());

            // Decided once per Setup: full preloading only on high-end Android devices that are
            // still under the memory limit.
            shouldLoadAllAssets = AssetBundleLoader.isHighEndAndroidDevice && !AssetBundleLoader.MemoryLimitReached();

            if (shouldLoadAllAssets) 
            {
                pagesToPrewarm.Clear();

                for (int i = 0; i < pages.Count; i++) 
                {
                    pagesToPrewarm.Add(i);
                }
                PrewarmPages(pagesToPrewarm.ToArray());
            }

            SetupPage(0);
        }

        /// <summary>
        /// Returns the first twelve or fewer sorted visible cards, which are the owned cards on
        /// page 0; for example, 5 visible cards give 5 and 30 give 12. It is static, so it needs no
        /// instance and no built pages.
        /// </summary>
        public static List<Card> GetRequiredAssets() 
        {

            var cards = GetCards();
            var cardsToReturn = new List<Card>();

            for (int i = 0; i < CardBrowser.maximumCardsPerPage; i++) {

                // Stops early when there are fewer than twelve cards, so the index never passes
                // the end of the list.
                if (i == cards.Count) break;

                cardsToReturn.Add(cards[i]);
            }

            return cardsToReturn;
        }

        /// <summary>
        /// Ignored while a load runs. After moving forward, the page two behind is unloaded unless
        /// everything stays loaded: going from page 2 to page 3 unloads page 1, keeps page 2 and
        /// leaves page 4 for SetupPage to prewarm.
        /// </summary>
        public void ShowNextPage() {

            if(isLoadingAssets) return;

            if(currentPage >= pages.Count)
                return;

            currentPage++;

            // currentPage > 1 keeps the index currentPage - 2 at 0 or above.
            if(currentPage > 1 && !shouldLoadAllAssets)
                UnloadNotNeededAssets(currentPage - 2);

            SetupPage(currentPage);

        }

        /// <summary>
        /// Mirrors ShowNextPage: with 6 pages, moving from page 3 to page 2 unloads page 4, keeping
        /// the new page's neighbours 1 and 3.
        /// </summary>
        public void ShowPreviousPage() {

            if(isLoadingAssets) return;

            if(currentPage < 0)
                return;

            currentPage--;

            // The bound keeps currentPage + 2 inside the page list.
            if(currentPage < pages.Count-2 && !shouldLoadAllAssets)
                UnloadNotNeededAssets(currentPage + 2);

            SetupPage(currentPage);

        }

        /// <summary>
        /// A single running counter spans both loops, so the page holding the last owned cards is
        /// topped up with locked configs. For example, 15 owned cards and 10 locked configs give
        /// page 0 with 12 cards, page 1 with 3 cards and 9 configs, and page 2 with 1 config.
        /// </summary>
        private void GeneratePages(List<Card> cards, List<CardConfig> lockedCards) {

            int count = 0;
            var page = new DeckBuilderPage();

            // Fill first page with cards

            for(int i = 0; i < cards.Count; i++) {

                count++;

                page.cards.Add(cards[i]);
                if(count == maximumCardsPerPage)
                {
                    count = 0;
                    pages.Add(page);
                    page = new DeckBuilderPage();
                }
            }

            // Fill next pages with locked cards

            for(int i = 0; i < lockedCards.Count; i++) {

                var card = lockedCards[i];
                count++;

                page.configs.Add(card);
                if(count == maximumCardsPerPage) {
                    count = 0;
                    pages.Add(page);
                    page = new DeckBuilderPage();
                }
            }

            // Adds the partly filled last page. When the total is an exact multiple of twelve, the
            // loop has already added the last page and the fresh one is empty, so nothing more is
            // added.
            if(page.configs.Count > 0 || page.cards.Count > 0)
                pages.Add(page);

        }

        private void GeneratePages(List<Card> cards) {

            int count = 0;
            var page = new DeckBuilderPage();

            // Fill first page with cards

            for(int i = 0; i < cards.Count; i++) {

                count++;

                page.cards.Add(cards[i]);
                if(count == maximumCardsPerPage) {
                    count = 0;
                    pages.Add(page);
                    page = new DeckBuilderPage();
                }
            }

            if(page.cards.Count > 0)
                pages.Add(page);

        }

        private void GeneratePagesForHiddenCards(List<CardConfig> cards) {

            int count = 0;
            var page = new DeckBuilderPage();

            for(int i = 0; i < cards.Count; i++) {

                var card = cards[i];
                count++;

                page.configs.Add(card);
                if(count == maximumCardsPerPage) {
                    count = 0;
                    pages.Add(page);
                    page = new DeckBuilderPage();
                }

            }

            if(page.configs.Count > 0)
                pages.Add(page);

        }

        /// <summary>
        /// Releases the simplified image of each owned card on the page. It keeps the image when
        /// the card is in the active deck or when the card's low-res image name is in the player
        /// deck browser's prewarmed list. Locked configs on the page are not touched.
        /// </summary>
        private void UnloadNotNeededAssets(int page) {

            var cards = pages[page].cards;

            for(int i = 0; i < cards.Count; i++) {

                var card = cards[i];
                if(card == null)
                    continue;
                if(DeckBuilder.ActiveDeckContains(card) ||
                    DeckBuilderUI.instance.playerDeckBrowser.prewarmedAssets.Contains(card.config.ImageLowRes))
                    continue;

                var asset = GameManagers.Instance.AssetConfigs.FindAssetConfig(card.config.ImageSimplified);
                if(asset == null)
                    continue;
                // Only assets present in the cache are removed, and the removal is tagged with
                // this scene's name, so unloading a page that was never loaded does nothing.
                if(AssetManagement.Instance.AssetCache.IsAssetLoaded(asset.Name)) {
                    AssetManagement.Instance.AssetCache.RemoveAsset(asset.Bundle, asset.Name, this.gameObject.scene.name);
                    AssetManagement.Instance.AssetBundleManager.UnloadAssetBundle(asset.Bundle, false);
                }

            }

        }

        /// <summary>
        /// Raised by the CardBrowserLoadOperation constructor and cleared in its OnLoad; while it
        /// is set, paging and PrewarmPages return at once.
        /// </summary>
        protected bool isLoadingAssets;

        /// <summary>
        /// Collects the image names for the given pages, stores them in prewarmedAssets and queues
        /// one load operation with DeckBuilderUI; an empty name list queues nothing. A call made
        /// while a load runs is dropped, not queued.
        /// </summary>
        private void PrewarmPages(int[] pages) 
        {
            if(isLoadingAssets) return;

            prewarmedAssets = GetNeededAssetsForPages(pages);

            if(prewarmedAssets.Length > 0)
            {
                DeckBuilderUI.instance.AddOperationToLoad(new CardBrowserLoadOperation(this, prewarmedAssets));
            }
        }

        /// <summary>
        /// Gathers the simplified image name of every owned card on the listed pages. The HashSet
        /// removes duplicates, so two cards that share an image yield one name. Locked configs add
        /// nothing, and every index must be a valid page.
        /// </summary>
        public string[] GetNeededAssetsForPages(int[] pages) {

            HashSet<string> assetSet = new System.Collections.Generic.HashSet<string>();

            for (int p = 0; p < pages.Length; p++) 
            {
                int page = pages[p];

                List<Card> cards = this.pages[page].cards;

                for (int i = 0; i < cards.Count; i++) 
                { 
                    assetSet.Add(cards[i].config.ImageSimplified); 
                }
            }

            return assetSet.ToArray();
        }

        public class CardBrowserLoadOperation : AsynchronousLoadOperation 
        {
            CardBrowser cardBrowser;

            /// <summary>
            /// The flag is raised as soon as the operation is built, before DeckBuilderUI runs it,
            /// so no second prewarm can start in between.
            /// </summary>
            public CardBrowserLoadOperation(CardBrowser cardBrowser, string[] neededAssets) : base(neededAssets) 
            {
                this.cardBrowser = cardBrowser;
                cardBrowser.isLoadingAssets = true;
            }
 
            /// <summary>
            /// Clears the flag, then re-checks memory, so a full prewarm that reached the limit
            /// falls back to loading only neighbour pages.
            /// </summary>
            public override void OnLoad()
            {
                cardBrowser.isLoadingAssets = false;
                Debug.Log("CardBrowserCardLoadOperation Done");
                cardBrowser.CheckForLoadingAllAssets();
            }

        }

        /// <summary>
        /// Only ever switches the all-pages mode off; nothing in this class switches it back on.
        /// </summary>
        public void CheckForLoadingAllAssets() {
            if(shouldLoadAllAssets && AssetBundleLoader.MemoryLimitReached())
                shouldLoadAllAssets = false;
        }

        private void SetupPage(int page) {

            // Inside this method currentPage names the local page object, while
            // IsNextPageAvailable and IsPreviousPageAvailable read the field, so callers set the
            // field to the same index first, as the Show methods do.
            var currentPage = pages[page];
            int configCount = 0;
            int cardCount = 0;

            for (int i = 0; i < cardContainer.Length; i++) {

                // Slots 0 to 11 receive content; any further slot is deactivated.
                if (i <= CardBrowser.maximumCardsPerPage-1) {
                
                    // Owned cards fill the first slots, then locked configs, then empty slots: a
                    // page with 3 cards and 9 configs puts cards in slots 0 to 2 and configs in
                    // slots 3 to 11.
                    if (cardCount < currentPage.cards.Count)
                    {

                        Card card = currentPage.cards[cardCount];
                        cardContainer[i].SetCardUI(i, card, card.config);
                        cardCount++;

                    }
                    else if (configCount < currentPage.configs.Count)
                    {

                        CardConfig c = currentPage.configs[configCount];
                        cardContainer[i].SetCardUI(i, null, c);
                        configCount++;

                    }
                    else
                    {
                        // Passing both values as null makes the CardSlot return its card UI to the
                        // pool and set its alpha to 0.
                        cardContainer[i].SetCardUI(i, null, null);
                    }
                } else {
                    cardContainer[i].gameObject.SetActive(false);
                }

            }

            bool nextPageAvailable = IsNextPageAvailable();
            bool previousPageAvailable = IsPreviousPageAvailable();

            nextButton.SetActive(nextPageAvailable);
            previousButton.SetActive(previousPageAvailable);

            // Outside all-pages mode, only the neighbours of the shown page are prewarmed: on page
            // 0 of 3 pages, that is page 1 alone.
            if(!shouldLoadAllAssets) 
            {
                pagesToPrewarm.Clear();

                if(nextPageAvailable) pagesToPrewarm.Add(page + 1);
                if(previousPageAvailable) pagesToPrewarm.Add(page - 1);

                PrewarmPages(pagesToPrewarm.ToArray());
            }
        }
            
        private bool IsNextPageAvailable() {
            // The last valid index is Count - 1, so a single page shows no next button.
            return currentPage < pages.Count-1;
        }

        private bool IsPreviousPageAvailable() {
            return currentPage > 0;
        }

        /// <summary>
        /// Starts at 1, so the first page's assets stay loaded while every other page is released.
        /// </summary>
        public void UnloadPages() {

            for(int i = 1; i < pages.Count; i++)
                UnloadNotNeededAssets(i);

        }

        /// <summary>
        /// Static so that GetRequiredAssets can call it without an instance; DeckBuilder decides
        /// the order.
        /// </summary>
        private static List<Card> GetCards()
        {

            var cards = ClientMetaGame.MetaPlayer.GetVisibleCards();

            return DeckBuilder.GetCardsSorted(cards);
        }

        private List<CardConfig> GetHiddenCards()
        {
            // Show all cards not in player inventory that will be visible at some point

            var allCardConfigs = CardConfigs.GetCardConfigs().Values;
            // IDs of the configs behind every card the player owns, used to exclude owned cards
            // from the locked list.
            var playerCardConfigIDs = ClientMetaGame.MetaPlayer.Cards.Select(c => c.config.Id);

            // Keeps configs that are marked Visible and whose Id matches no owned card.
            var lockedConfigs = allCardConfigs.Filter((card) => card.Visible && !playerCardConfigIDs.Contains(card.Id));
            var lockedCards = lockedConfigs.ToList();

            // Ranks each config by a lock weight: 3 when its episode is locked, 2 when the player
            // level is too low and 1 when the PvP rank is too low. Lower sums come first, so a
            // card locked only by rank (1) sorts before one locked only by level (2).
            lockedCards.Sort((c1, c2) => 
                {

                    /** compare based on lock reason count
                     *  if lock reason is collection:
                     *  sort in episode order
                     */

                    int lr1 = 0;
                    int lr2 = 0;

                    // epiosde level lock

                    bool c1IsUnlocked = c1.requirements.HasEpisodeUnlocked(ClientMetaGame.MetaPlayer);
                    bool c2IsUnlocked = c2.requirements.HasEpisodeUnlocked(ClientMetaGame.MetaPlayer);

                    lr1 += c1IsUnlocked ? 0 : 3; 
                    lr2 += c2IsUnlocked ? 0 : 3;

                    // player level lock

                    bool c1IsLevelUnlocked = c1.requirements.HasReachedPlayerLevel(ClientMetaGame.MetaPlayer);
                    bool c2IsLevelUnlocked = c2.requirements.HasReachedPlayerLevel(ClientMetaGame.MetaPlayer);

                    lr1 += c1IsLevelUnlocked ? 0 : 2; 
                    lr2 += c2IsLevelUnlocked ? 0 : 2;

                    // pvp rank lock

                    bool c1IsRankUnlocked = c1.requirements.HasReachedPVPRank(ClientMetaGame.MetaPlayer);
                    bool c2IsRankUnlocked = c2.requirements.HasReachedPVPRank(ClientMetaGame.MetaPlayer);

                    lr1 += c1IsRankUnlocked ? 0 : 1; 
                    lr2 += c2IsRankUnlocked ? 0 : 1;

                    if (lr1 == lr2) {

                        // A sum of 3 arises from an episode lock alone or from level plus rank
                        // locks, and both cases compare minEpisodeCompleted. A sum of 4 is episode
                        // plus rank and 5 is episode plus level. Sums of 0 and 6 fall to default
                        // and compare theme only. When all keys match, the comparator returns 0,
                        // and List.Sort does not keep the original order of such pairs.
                        switch (lr2) {
                            case 1: // pvp rank
                                if (c1.requirements.minPVPRank != c2.requirements.minPVPRank)
                                    return c1.requirements.minPVPRank.CompareTo(c2.requirements.minPVPRank);
                                if (c1.theme != c2.theme)
                                    return c1.theme.CompareTo(c2.theme);
                                break;
                            case 2: // player level
                                if (c1.requirements.minPlayerLevel != c2.requirements.minPlayerLevel)
                                    return c1.requirements.minPlayerLevel.CompareTo(c2.requirements.minPlayerLevel);
                                if (c1.theme != c2.theme)
                                    return c1.theme.CompareTo(c2.theme);
                                break;
                            case 3: // episode level
                                if (c1.requirements.minEpisodeCompleted != c2.requirements.minEpisodeCompleted)
                                    return c1.requirements.minEpisodeCompleted.CompareTo(c2.requirements.minEpisodeCompleted);
                                if (c1.theme != c2.theme)
                                    return c1.theme.CompareTo(c2.theme);
                                break;

                            // both cards not level/rank locked

                            case 4: // only episode locked
                                if (c1.requirements.minEpisodeCompleted != c2.requirements.minEpisodeCompleted)
                                    return c1.requirements.minEpisodeCompleted.CompareTo(c2.requirements.minEpisodeCompleted);
                                if (c1.requirements.minPVPRank != c2.requirements.minPVPRank)
                                    return c1.requirements.minPVPRank.CompareTo(c2.requirements.minPVPRank);
                                if (c1.theme != c2.theme)
                                    return c1.theme.CompareTo(c2.theme);
                                break;
                            case 5: // episode and player level locked
                                if (c1.requirements.minEpisodeCompleted != c2.requirements.minEpisodeCompleted)
                                    return c1.requirements.minEpisodeCompleted.CompareTo(c2.requirements.minEpisodeCompleted);
                                if (c1.requirements.minPlayerLevel != c2.requirements.minPlayerLevel)
                                    return c1.requirements.minPlayerLevel.CompareTo(c2.requirements.minPlayerLevel);
                                if (c1.theme != c2.theme)
                                    return c1.theme.CompareTo(c2.theme);
                                break;

                            default:
                                if (c1.theme != c2.theme)
                                    return c1.theme.CompareTo(c2.theme);
                                break;
                        }
                    }

                    // Reached with unequal weights, or with equal weights and equal keys, in which
                    // case it gives 0.
                    return lr1.CompareTo(lr2);
                });

            return lockedCards;
        }

        [ContextMenu("Get Card Containers")]
        private void GetCardContainers() {

            // GetComponentsInChildren also returns a DeckCardSlot on this object itself, in
            // hierarchy order, and that order becomes the slot index order in SetupPage.
            cardContainer = gameObject.GetComponentsInChildren<DeckCardSlot>();

        }

        /// <summary>
        /// Rebuilds the slots and buttons for the current page and reruns the neighbour prewarm
        /// without changing the page list.
        /// </summary>
        public void Reset() {

            SetupPage(currentPage);

        }

        [Serializable]
        public class DeckBuilderPage
        {

            public List<Card> cards;
            public List<CardConfig> configs;

            public DeckBuilderPage()
            {

                cards = new List<Card>();
                configs = new List<CardConfig>();

            }

        }
    }
}
