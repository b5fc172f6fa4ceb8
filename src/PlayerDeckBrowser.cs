/*
 * Switches the deck builder's player deck between a compact widget and an expanded view, and
 * preloads card images for the decks next to the active one. Requests from clicks, drag starts,
 * drag cancels and the touch handler go through ShowExpandedOrWidgetView, which sets state at once
 * and queues an animator trigger. Update sends queued triggers one at a time, each after the
 * current animation has reached its end, and inTransition stays true until the queue is empty.
 * Setup builds both views for the active deck and queues a load of low-res images for its
 * neighbours; UnloadNotNeededAssets drops prewarmed images that nothing on screen still uses.
 * Event subscriptions made in Awake are removed in OnDestroy.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PlayerDeckBrowser : MonoBehaviour
    {
        #region Constants
        private const string ShowTrigger = "Show";
        private const string HideTrigger = "Hide";
        #endregion

        #region Types
        public enum State
        {
            Expanded,
            Widget
        }

        /// <summary>
        /// Marks the browser as loading from construction until OnLoad. PrewarmDecks skips while a
        /// load is pending.
        /// </summary>
        public class PlayerDeckBrowserLoadOperation : AsynchronousLoadOperation
        {
            private PlayerDeckBrowser cardBrowser;
            private Action callback;

            public PlayerDeckBrowserLoadOperation(PlayerDeckBrowser cardBrowser, string[] neededAssets, Action callback = null) : base(neededAssets)
            {
                this.cardBrowser = cardBrowser;
                this.callback = callback;
                this.cardBrowser.isLoadingAssets = true;
            }

            public override void OnLoad()
            {
                this.cardBrowser.isLoadingAssets = false;
                if (this.callback != null)
                {
                    this.callback();
                }
                Debug.Log("PlayerDeckBrowserLoadOperation Done");
            }
        }

        #endregion

        #region Public members
        public ExpandedPlayerDeckBrowser expanderDeck;
        public WidgetPlayerDeckBrowser widgetDeck;
        public Animator animatorController;
        /// <summary>
        /// Low-res image names last chosen by PrewarmDecks; UnloadNotNeededAssets walks this list.
        /// </summary>
        public string[] prewarmedAssets;
        #endregion

        #region Private members
        /// <summary>
        /// Time of the last view request; OnPlayerDeckClicked ignores clicks that come within
        /// minimumInputInterval of it.
        /// </summary>
        private float transitionStartTime;
        /// <summary>
        /// Set on each request and cleared by Update only once the trigger queue is empty.
        /// </summary>
        private bool isAnimated;
        #endregion

        #region Private members
        private List<int> deckIndexesToPrewarm = new List<int>();
        /// <summary>
        /// Animator triggers waiting to be played, in the order they were requested.
        /// </summary>
        private Queue<string> activeAnimationTriggers = new Queue<string>();

        private float minimumInputInterval = 0.5f;
        #endregion

        #region Public properties
        public bool isLoadingAssets { get; private set; }
        public int totalDecksAmount { get { return DeckBuilder.restoreDecks.Count; } }


        /// <summary>
        /// Changed at request time, ahead of the animation, so isWidgetActive reflects the target
        /// view, not what is currently on screen.
        /// </summary>
        public State state = State.Widget;
        public bool isWidgetActive
        {
            get
            {
                return state == State.Widget;
            }
        }

        public bool inTransition
        {
            get { return activeAnimationTriggers.Count > 0 || this.isAnimated; }
        }
        #endregion

        void Awake()
        {
            PlayerDeckTouchHandler.OnPlayerDeckClicked += OnPlayerDeckClicked;
            DeckBuilderCardDragHandler.OnCardBeginDrag += OnCardBeginDrag;
            DeckBuilderCardDragHandler.OnCardEndDrag += OnCardEndDrag;
            CardSlotDropHandler.OnCardDropped += OnCardDropped;
            // Each registration here has a matching removal in OnDestroy; the static events would
            // otherwise keep calling into a destroyed browser.
            Messenger.AddListener("OnCancelDrag", OnDragCanceled);
        }

        void OnDragCanceled()
        {
            // Cancelling a drag while expanded returns to the widget.
            if (!isWidgetActive)
            {
                ShowExpandedOrWidgetView(false);
                HideOrShowExpandedDeckView();
            }
        }

        void OnCardBeginDrag(DeckBuilderCardDragHandler handler, CardUI cardUI)
        {
            // A drag from the card browser while the widget shows expands the deck so the card can
            // be dropped into it. A drag out of the player deck while expanded collapses to the
            // widget. Other combinations change nothing.
            if (handler is CardBrowserCardDragHandler && isWidgetActive)
            {
                ShowExpandedOrWidgetView(true);
                HideOrShowExpandedDeckView();
            }
            else if (handler is PlayerDeckCardDragHandler && !isWidgetActive)
            {
                ShowExpandedOrWidgetView(false);
            }
        }

        void OnCardEndDrag(DeckBuilderCardDragHandler handler, CardUI cardUI)
        {
            // At the end of any drag, the expanded view's visibility is synced with state again.
            HideOrShowExpandedDeckView();
        }

        void OnCardDropped(CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn)
        {

        }

        void OnDestroy()
        {
            PlayerDeckTouchHandler.OnPlayerDeckClicked -= OnPlayerDeckClicked;
            DeckBuilderCardDragHandler.OnCardBeginDrag -= OnCardBeginDrag;
            DeckBuilderCardDragHandler.OnCardEndDrag -= OnCardEndDrag;
            CardSlotDropHandler.OnCardDropped -= OnCardDropped;
            Messenger.RemoveListener("OnCancelDrag", OnDragCanceled);
        }

        // called when user clicks playerdeck button
        public void OnPlayerDeckClicked()
        {
            // Debounce: with a transition started at 10.0 s, a click at 10.2 s is ignored and a
            // click at 10.6 s is accepted.
            if (Time.time - transitionStartTime < minimumInputInterval)
                return;

            // Passing isWidgetActive toggles the view: the widget expands, and the expanded view
            // collapses.
            ShowExpandedOrWidgetView(isWidgetActive);
            HideOrShowExpandedDeckView();
        }

        public void ShowExpandedOrWidgetView(DeckBuilderCardDragHandler handler, bool show)
        {
            this.ShowExpandedOrWidgetView(show);
            // Only drags from the card browser also refresh the expanded view.
            if (handler is CardBrowserCardDragHandler)
            {
                HideOrShowExpandedDeckView();
            }
        }

        public void ShowExpandedOrWidgetView(bool show)
        {
            transitionStartTime = Time.time;

            // Marked as animating before the trigger is queued, so inTransition is true at once.
            isAnimated = true;
            string trigger = show == false ? HideTrigger : ShowTrigger;
            this.state = show ? State.Expanded : State.Widget;
            this.activeAnimationTriggers.Enqueue(trigger);

            // The broadcast goes out at request time, not when the animation actually plays.
            Messenger.Broadcast(show == false ? "OnDeckBuilderPlayerDeckHide" : "OnDeckBuilderPlayerDeckShow");
            
        }

        void ShowExpandedOrWidgetViewInternal(bool show, string trigger)
        {
            DragonFireSound.PlaySoundEvent(this, show == false ? "Play_DB_DECK_CLOSE" : "Play_DB_DECK_OPEN");

            animatorController.SetTrigger(trigger);
            StartCoroutine(WaitForAnimationToEnd());
        }

        void Update()
        {
            if (this.activeAnimationTriggers.Count > 0)
            {
                // Waits until the current state on layer 0 reaches normalized time 1 before
                // sending the next trigger. A hide queued during a show therefore plays after the
                // show finishes.
                if (this.animatorController.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    string trigger = this.activeAnimationTriggers.Dequeue();
                    ShowExpandedOrWidgetViewInternal(trigger == ShowTrigger ? true : false, trigger);
                }
            }
            else
            {
                // The animating flag is cleared only here, once no triggers are left.
                isAnimated = false;
            }
        }

        IEnumerator WaitForAnimationToEnd()
        {
            // The widget is switched at the start of each transition, not at its end.
            HideOrShowWidgetDeck();

            // adding one frame delay here, simply because after Animator.SetTrigger it will be a while before it updates
            // and the while loop checking will fail
            yield return null;

            // Loops each frame until the triggered state reaches normalized time 1.
            while (this.animatorController.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) 
                yield return null;
        }

        void HideOrShowWidgetDeck()
        {
            widgetDeck.gameObject.SetActive(isWidgetActive);
            // The widget is active only in widget state. The expanded view is told to be visible
            // only in expanded state; its first argument is false here and true in
            // HideOrShowExpandedDeckView.
            expanderDeck.Show(false, !isWidgetActive);         
        }

        void HideOrShowExpandedDeckView()
        {
            expanderDeck.Show(true, !isWidgetActive);            
        }

        public void Setup()
        {
            // For example, with 3 decks, active index 0 prewarms [1], index 1 prewarms [2, 0] and
            // index 2 prewarms [1].
            bool nextDeckAvailable = this.IsNextDeckAvailable();
            bool previousDeckAvailable = this.IsPreviousDeckAvailable();

            deckIndexesToPrewarm.Clear();
            if (nextDeckAvailable)
            {
                deckIndexesToPrewarm.Add(DeckBuilder.activeDeckIndex + 1);
            }

            if (previousDeckAvailable)
            {
                deckIndexesToPrewarm.Add(DeckBuilder.activeDeckIndex - 1);
            }

            // Both views are built before visibility is applied and before the prewarm load is
            // queued.
            expanderDeck.Setup();
            widgetDeck.Setup();

            HideOrShowWidgetDeck();
            HideOrShowExpandedDeckView();

            PrewarmDecks(deckIndexesToPrewarm.ToArray());
        }

        public void LoadAssetsAndSetupCardBrowser()
        {
            // Loads the active deck's images first; Setup runs from the load callback, so the
            // views are built only after those images are loaded.
            DeckBuilderUI.instance.AddOperationToLoad(new PlayerDeckBrowserLoadOperation(this, GetNeedeedAssetsForActiveDeck(), LoadingAssetsDone));
        }
        void LoadingAssetsDone()
        {
            Setup();
        }

        void PrewarmDecks(int[] deckIndexes)
        {
            // Setup is called from OnLoad after isLoadingAssets has been cleared, so prewarming
            // proceeds there. A Setup call while a load is pending prewarms nothing.
            if (isLoadingAssets)
                return;

            // Replaces prewarmedAssets even when the result is empty; a load is queued only when
            // there is something to load.
            prewarmedAssets = GetNeedeedAssetsForDecks(deckIndexesToPrewarm.ToArray());
            if (prewarmedAssets.Length > 0)
            {
                DeckBuilderUI.instance.AddOperationToLoad(new PlayerDeckBrowserLoadOperation(this, prewarmedAssets));
            }
        }

        public string[] GetNeedeedAssetsForDecks(int[] indexes)
        {
            // The HashSet removes images shared by several cards or decks; the order of the
            // returned array is not defined.
            HashSet<string> neededAssets = new HashSet<string>();

            for (int deckIndex = 0; deckIndex < indexes.Length; deckIndex++)
            {
                List<Card> cards = DeckBuilder.GetDeck(indexes[deckIndex]);
                for (int cardIndex = 0; cardIndex < cards.Count; cardIndex++)
                {
                    Card activeCard = cards[cardIndex];
                    neededAssets.Add(activeCard.config.ImageLowRes);
                }
            }
            return neededAssets.ToArray();
        }

        public string[] GetNeedeedAssetsForActiveDeck()
        {
            HashSet<string> neededAssets = new HashSet<string>();
            List<Card> activeDeck = DeckBuilder.activeDeck;
            for (int cardIndex = 0; cardIndex < activeDeck.Count; cardIndex++)
            {
                Card card = activeDeck[cardIndex];
                neededAssets.Add(card.config.ImageLowRes);
            }

            return neededAssets.ToArray();
        }

        public bool IsNextDeckAvailable()
        {
            // For example, with 3 decks, index 1 has a next deck (1 < 2) and index 2 does not.
            return DeckBuilder.activeDeckIndex < totalDecksAmount - 1;
        }

        public bool IsPreviousDeckAvailable()
        {
            return DeckBuilder.activeDeckIndex > 0;
        }

        public void UnloadNotNeededAssets(int deckIndex)
        {
            // If the given deck needs no images (an empty deck), nothing is unloaded.
            string[] needed = GetNeedeedAssetsForDecks(new int[] { deckIndex });
            if (needed == null || needed.Length == 0)
                return;

            string[] assets = prewarmedAssets;
            CardBrowser.DeckBuilderPage activePage = DeckBuilderUI.instance.cardBrowser.pages[DeckBuilderUI.instance.cardBrowser.currentPage];
            // A prewarmed image is kept if the given deck uses it, if it appears on the card
            // browser's current page, or if the card browser prewarmed it too. Only images that
            // pass all three checks are unloaded.
            for (int assetIndex = 0; assetIndex < assets.Length; assetIndex++)
            {
                if (needed.Contains(assets[assetIndex]))
                    continue;

                // check if this asset is being used in the actual active card browser page
                bool isPrewarmedAssetOnCurrentPage = activePage.cards.Find(c => c.config.ImageLowRes == assets[assetIndex]) != null;
                if (isPrewarmedAssetOnCurrentPage)
                    continue;

                // check if this asset was preloaded in the normal deck builder (prewarming this in deck builder could be pointless)
                bool isPrewarmedAssetAlreadyInUse = DeckBuilderUI.instance.cardBrowser.prewarmedAssets.Contains(assets[assetIndex]);
                if (isPrewarmedAssetAlreadyInUse)
                    continue;

                AssetConfig config = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assets[assetIndex]);
                // Images with no asset config, or not currently in the cache, are skipped.
                if (config != null)
                {
                    if (OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.IsAssetLoaded(config.Name))
                    {
                        // remove the asset from cache
                        OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.RemoveAsset(config.Bundle, config.Name, this.gameObject.scene.name);
                        OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager.UnloadAssetBundle(config.Bundle, false);
                    }
                }
            }
        }
    }
}
