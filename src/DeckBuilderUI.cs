/*
 * Drives the deck-building screen by turning drag-and-drop, button and popup events into edits of
 * DeckBuilder.activeDeck. It keeps the card browser's slot states and the widget deck's slots in
 * step with those edits. When Start runs, it copies every saved deck into
 * DeckBuilder.restoreDecks. Those copies serve as the deck count, as the targets for reset and as
 * the source for switching decks. Edits set deckChanged, which SaveDeck clears. On exit the deck
 * is saved only if it is valid, and an analytics event is logged if it changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{

    /// <summary>
    /// UI for deck builder root.
    /// </summary>
    public class DeckBuilderUI : MenuState
    {

        /// <summary>
        /// Compared against DeckBuilder.restoreDecks.Count, so with decks 0 through 3 present no
        /// further deck can be created.
        /// </summary>
        public const int maximumDecksAmount = 4;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so other components such as MultipleDecksHandler
        /// may only use it while this screen exists.
        /// </summary>
        public static DeckBuilderUI instance;

        /// <summary>
        /// Set by any real change to the active deck, autofill or reset, and cleared only by
        /// SaveDeck. It decides whether a save also requests a deck sync and whether exiting logs
        /// the deck-modified event.
        /// </summary>
        public static bool deckChanged
        {
            get
            {
                return _deckChanged;
            }

            private set
            {
                _deckChanged = value;
            }
        }
        public static bool _deckChanged;

        public CardBrowser cardBrowser;
        public PlayerDeckBrowser playerDeckBrowser;

        public Sprite autoFillIcon;

        /// <summary>
        /// Seconds accumulated in Update since Start. Sent truncated to whole seconds as the
        /// analytics "duration".
        /// </summary>
        private float timeInDeckBuilder;

        #region Loading

        /// <summary>
        /// Created lazily: the first access finds or adds the component on this GameObject, and
        /// later accesses reuse the cached reference.
        /// </summary>
        public AsynchronousLoader loader
        {
            get
            {
                return _loader ?? (_loader = gameObject.GetOrAddComponent<AsynchronousLoader>());
            }
        }
        private AsynchronousLoader _loader;

        public void AddOperationToLoad(AsynchronousLoadOperation operation)
        {
            loader.AddItem(operation);
        }

        #endregion

        /// <summary>
        /// The drag and drop events are static, so OnDestroy must remove these same handlers, or a
        /// destroyed screen would keep receiving them.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            instance = this;

            // Begin and end drag handle removing cards dragged out of the deck. Drop handles
            // placing a card into a deck slot.
            DeckBuilderCardDragHandler.OnCardBeginDrag += OnCardBeginDrag;
            DeckBuilderCardDragHandler.OnCardEndDrag += OnCardEndDrag;
            CardSlotDropHandler.OnCardDropped += OnCardDropped;
        }

        public override void OnFocus(bool focus)
        {
            base.OnFocus(focus);

            if (focus) {
                Music.Instance.SetState("Deckbuilder");
            }
        }

        /// <summary>
        /// Runs as a coroutine when a dropped card's theme is not accepted. It shows
        /// ThemeLimitPopup as a child of whatever state is on top, and the popup reports the user's
        /// choice through OnConfirmThemeSelection.
        /// </summary>
        private IEnumerator ConfirmThemeSelection(CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP");

            MenuState currentMenu = MenuManager.instance.GetTopmostState();
            string popupSceneName = "ThemeLimitPopup";
            ThemeLimitPopup.ThemeLimitData limitData = new ThemeLimitPopup.ThemeLimitData();
            limitData.cardSlotBeingDropped = cardSlotBeingDropped;
            limitData.cardSlotDroppedOn = cardSlotDroppedOn;
            limitData.callback = OnConfirmThemeSelection;
            yield return currentMenu.PushChildAndWait(popupSceneName, limitData);

            // After the push completes, the popup should be the topmost state. If something else
            // is on top, the coroutine ends without waiting.
            var popup = MenuManager.instance.GetTopmostState() as ThemeLimitPopup;
            if (popup != null) {
                yield return popup.YieldUntilClosed();
            }
        }

        /// <summary>
        /// Declining leaves the deck unchanged. Only a confirmation applies the drop.
        /// </summary>
        private void OnConfirmThemeSelection(bool confirm, CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn)
        {
            if (confirm) {
                ProcessCardDopped(cardSlotBeingDropped, cardSlotDroppedOn);
            }
        }

        private void OnCardDropped(CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn)
        {
            var dragHandler = cardSlotBeingDropped.GetComponent<DeckBuilderCardDragHandler>();
            // Prefers the card shown by the drag handler's active card UI, falling back to the
            // card stored in the source slot.
            var card = dragHandler.activeCardUI != null ? dragHandler.activeCardUI.Card : cardSlotBeingDropped.card;

            bool accepted = DeckBuilder.AcceptsCardOfTheme(card.config.theme);
            // The popup is skipped when the card's theme is accepted or the user has turned the
            // popup off. In both cases the drop is applied at once.
            if (!accepted && !ThemeLimitPopup.dontShowThemeLimitPopup) {
                StartCoroutine(ConfirmThemeSelection(cardSlotBeingDropped, cardSlotDroppedOn));
            } else {
                ProcessCardDopped(cardSlotBeingDropped, cardSlotDroppedOn);
                // "OnEndDrag" is broadcast only on this immediate path, not after the popup path.
                Messenger.Broadcast("OnEndDrag");
            }

            // Tells OnCardEndDrag, which handles the same gesture, that the card landed in a slot,
            // so it must not treat the drag as a put-back or a cancel.
            droppedFlag = true;
        }

        /// <summary>
        /// Applies a drop into a deck slot. If the card's theme is not accepted, it first clears
        /// every deck card of the theme chosen by DeckBuilder.GetThemeToRemove. It then swaps or
        /// adds the card, refreshes the browser slots of both cards involved, and writes the card
        /// into the target slot and the widget deck.
        /// </summary>
        private void ProcessCardDopped(CardSlot cardSlotBeingDropped, CardSlot cardSlotDroppedOn)
        {
            var dragHandler = cardSlotBeingDropped.GetComponent<DeckBuilderCardDragHandler>();
            var otherCard = cardSlotDroppedOn.card;
            // Here the source slot's own card takes priority, which is the reverse of the order
            // used in OnCardDropped.
            var droppedCard = cardSlotBeingDropped.card != null
                ? cardSlotBeingDropped.card
                : dragHandler.activeCardUI.Card;

            // Same theme check as in OnCardDropped. On the confirmed-popup path it is still false,
            // so the clearing below runs.
            bool accepted = DeckBuilder.AcceptsCardOfTheme(droppedCard.config.theme);
            if (!accepted) {
                var cardTheme = DeckBuilder.GetThemeToRemove(otherCard);
                if (cardTheme != null) {
                    // Both deck views are filtered by the same theme. The loop pairs them by
                    // position and indexes deckCardSlots with the count of the widget list.
                    var cardSlots = playerDeckBrowser.widgetDeck.slots.FindAll(s => !s.isEmpty && s.card.config.theme == cardTheme);
                    var deckCardSlots = playerDeckBrowser.expanderDeck.slots.FindAll(s => !s.isEmpty && s.card.config.theme == cardTheme);
                    for (int i = 0; i < cardSlots.Count; ++i) {
                        // Clears the expanded view slot, removes the card from the active deck,
                        // and empties the matching widget slot. The browser entry for that card is
                        // set to the not-in-deck state.
                        deckCardSlots[i].SetCardUI(null, null);
                        RemoveFromActiveDeck(cardSlots[i].card);
                        var browserSlot = cardBrowser.cardContainer.Find(slot => !slot.isEmpty && slot.card == cardSlots[i].card);
                        if (browserSlot != null) {
                            browserSlot.SetSelectable(false);
                        }
                        playerDeckBrowser.widgetDeck.SetSlot(cardSlots[i].index, null);
                    }
                }
            }

            //We need to check if the cardSlotDroppedOn had a card or not;
            if (!cardSlotDroppedOn.isEmpty) {
                // Replacing an occupied slot removes the old card before adding the new one. An
                // empty slot only needs the add.
                SwapCardInActiveDeck(droppedCard, otherCard);
            } else {
                AddToActiveDeck(droppedCard);
            }

            //First update the slot of the card that was replaced
            var deckSlot = cardBrowser.cardContainer.Find(slot => !slot.isEmpty && slot.card == otherCard);
            // The replaced card may still be in the deck elsewhere, so its browser state is read
            // back from the deck rather than simply cleared.
            if (deckSlot != null) {
                var contains = DeckBuilder.ActiveDeckContains(otherCard);
                deckSlot.SetSelectable(contains);
            }

            //Now update the slot of the dropped card
            deckSlot = cardBrowser.cardContainer.Find(slot => !slot.isEmpty && slot.card == droppedCard);
            // AddToActiveDeck skips cards that are already present, so this reflects actual
            // membership.
            if (deckSlot != null) {
                var contains = DeckBuilder.ActiveDeckContains(droppedCard);

                deckSlot.SetSelectable(contains);
            }
            // The slot visuals and the widget deck are updated last, after the deck list itself
            // has changed.
            cardSlotDroppedOn.SetCardUI(droppedCard, droppedCard.config);
            playerDeckBrowser.widgetDeck.SetSlot(cardSlotDroppedOn.index, droppedCard);
        }

        /// <summary>
        /// Raised by OnCardDropped and cleared at the end of every OnCardEndDrag. It relies on the
        /// drop being reported before the end of the same drag.
        /// </summary>
        private bool droppedFlag;
        private void OnCardEndDrag(DeckBuilderCardDragHandler handler, CardUI cardUI)
        {
            // Only if we're dragging from the deck (not from the cardbrowser)
            if (handler is PlayerDeckCardDragHandler) {
                // A deck card released outside any slot stays removed from the deck.
                // OnCardBeginDrag already removed it, so this second removal finds nothing,
                // changes nothing and broadcasts nothing. The browser entry is then refreshed to
                // show the card is out of the deck.
                if (!droppedFlag) {
                    DragonFireSound.PlaySoundEvent(this, "Play_DB_CARD_PUTBACK");
                    RemoveFromActiveDeck(cardUI.Card);
                    playerDeckBrowser.widgetDeck.SetSlot(handler.GetComponent<CardSlot>().index, null);

                    var deckSlot = cardBrowser.cardContainer.Find(slot => !slot.isEmpty && slot.card == cardUI.Card);
                    if (deckSlot != null) {
                        var contains = DeckBuilder.ActiveDeckContains(cardUI.Card);
                        deckSlot.SetSelectable(contains);
                    }
                    Messenger.Broadcast("OnEndDrag");
                }
            } else {
                // A browser card released outside any slot changes nothing in the deck. Listeners
                // are only told the drag was cancelled.
                if (!droppedFlag) {
                    DragonFireSound.PlaySoundEvent(this, "Play_DB_CARD_PUTBACK");
                    Messenger.Broadcast("OnCancelDrag");
                }
            }
            droppedFlag = false;
        }

        /// <summary>
        /// Picking a card up from the deck removes it from the active deck and empties its widget
        /// slot immediately. A later drop or put-back decides where it ends up.
        /// </summary>
        private void OnCardBeginDrag(DeckBuilderCardDragHandler handler, CardUI cardUI)
        {
            // Only if we're dragging from the deck (not from the cardbrowser)
            if (handler is PlayerDeckCardDragHandler) {
                RemoveFromActiveDeck(cardUI.Card);
                playerDeckBrowser.widgetDeck.SetSlot(handler.GetComponent<CardSlot>().index, null);
            }
        }

        /// <summary>
        /// Unsubscribing matches the subscriptions made in Awake. Clearing instance stops static
        /// lookups from reaching this destroyed screen.
        /// </summary>
        public override void OnDestroy()
        {
            DragonFireSound.PlaySoundEvent(this, "StopAmbMenuDeckbuilder");
            cardBrowser.UnloadPages();

            base.OnDestroy();

            DeckBuilderCardDragHandler.OnCardBeginDrag -= OnCardBeginDrag;
            DeckBuilderCardDragHandler.OnCardEndDrag -= OnCardEndDrag;
            CardSlotDropHandler.OnCardDropped -= OnCardDropped;

            instance = null;
        }

        /// <summary>
        /// Snapshots must exist before Setup and before any edit, since reset, deck switching and
        /// deck creation all read restoreDecks.
        /// </summary>
        private void Start()
        {
            DragonFireSound.PlaySoundEvent(this, "PlayAmbMenuDeckbuilder");

            foreach (var deckIndex in ClientMetaGame.MetaPlayer.Decks) {
                // Each snapshot is a new List, so later edits to the active deck do not change the
                // restore copy.
                DeckBuilder.restoreDecks[deckIndex] = new List<Card>(ClientMetaGame.MetaPlayer.GetDeck(deckIndex));
            }

            timeInDeckBuilder = 0.0f;

            Setup();
        }

        private void Setup()
        {
            cardBrowser.Setup();
            playerDeckBrowser.Setup();
        }

        /// <summary>
        /// Opens the card popup with a list to page through. For a card in the deck this is the
        /// active deck. Otherwise it is all visible cards of the player, sorted.
        /// </summary>
        public void ExamineCard(CardUI c, float initialScale, bool inDeck)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_CARD_CHOOSE");

            CardPopup.InitializationData data = new CardPopup.InitializationData();
            data.cardUI = c;
            data.showAnim = true;
            if (inDeck) {
                data.cardList = DeckBuilder.activeDeck;
            } else {
                data.cardList = DeckBuilder.GetCardsSorted(ClientMetaGame.MetaPlayer.GetVisibleCards());
            }

            PushChild("CardPopupScene", data);
        }

        /// <summary>
        /// Invalid decks are not saved at all. deckChanged then stays set, and no "DeckSaved"
        /// message is sent.
        /// </summary>
        public void SaveDeck()
        {
            if (!DeckBuilder.CheckIfDeckOK()) {
                return;
            }

            // Makes the edited deck the player's active deck as well as storing its cards under
            // the same index.
            ClientMetaGame.MetaPlayer.ActiveDeckIndex = DeckBuilder.activeDeckIndex;
            ClientMetaGame.MetaPlayer.SetDeck(DeckBuilder.activeDeckIndex, DeckBuilder.activeDeck);

            Messenger.Broadcast("DeckSaved");
            // A sync is requested only for edited decks. The flag is cleared afterwards either
            // way.
            if (deckChanged) {
                Online.Instance.progressManager.SetSyncDeck(ClientMetaGame.MetaPlayer.ActiveDeckIndex);
            }
            deckChanged = false;
        }

        /// <summary>
        /// Shared by every "deck not valid" path. The message text is fixed, while localizationKey
        /// labels the autofill button whose action is onAutofillClick. Cancel and the close button
        /// only play sounds.
        /// </summary>
        public void ShowConfirmationPopup(System.Action onAutofillClick, string localizationKey)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP");

            // Show confirmation popup
            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
            confirmation.Layout = UserConfirmationPopup.Confirmation.PopupLayout.Vertical;
            confirmation.Message = LocalizationManager.Instance.GetText("DF_NOT_ENOUGH_CARDS_IN_DECK");
            confirmation.ButtonOneName = LocalizationManager.Instance.GetText(localizationKey);
            confirmation.ButtonOneType = UserConfirmationPopup.Confirmation.ButtonType.NeutralWithIcon;
            confirmation.ButtonOneClickAction = onAutofillClick;
            confirmation.ButtonOneIcon = autoFillIcon;
            confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_CANCEL");
            confirmation.ButtonTwoClickAction = OnCancelPopup;
            confirmation.ButtonTwoType = UserConfirmationPopup.Confirmation.ButtonType.Positive;
            confirmation.CloseButtonClickAction = OnXButtonPressedPopup;
            UIUtils.ShowUserConfirmationPopup(confirmation);
        }

        private void OnCancelPopup()
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP_GOBACK");
        }

        private void OnXButtonPressedPopup()
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP_X");
        }

        /// <summary>
        /// The autofill fills the deck, so the back-button handler that follows passes validation,
        /// saves and leaves the screen.
        /// </summary>
        private void OnAutofillAndQuitDeckPressed()
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP_AUTOFILL");

            GenerateAndAutoFillActiveDeck();
            // Requests a sync here directly, using the player's stored active index, before
            // OnBackButtonClicked saves.
            Online.Instance.progressManager.SetSyncDeck(ClientMetaGame.MetaPlayer.ActiveDeckIndex);
            OnBackButtonClicked();
        }

        /// <summary>
        /// Autofills, then runs deck creation again, which now finds the current deck valid.
        /// </summary>
        private void OnAutofillAndCreateDeckPressed()
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP_AUTOFILL");

            GenerateAndAutoFillActiveDeck();
            OnCreateNewDeckClick();
        }

        /// <summary>
        /// Offers only a cancel button, since nothing can be done once the limit is reached.
        /// </summary>
        private void ShowMultipleDecksAmountLimitReachedConfirmationPopup()
        {
            DragonFireSound.PlaySoundEvent(this, "Play_DB_POPUP");

            // Show confirmation popup
            UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
            confirmation.Message = LocalizationManager.Instance.GetText("DF_DECK_LIMIT_REACHED");
            confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_CANCEL");
            confirmation.ButtonTwoClickAction = OnCancelPopup;
            confirmation.CloseButtonClickAction = OnXButtonPressedPopup;
            UIUtils.ShowUserConfirmationPopup(confirmation);
        }

        /// <summary>
        /// Collects the expanded deck slots into an array of PlayerConfig.DeckSize by slot
        /// position. Empty slots, and positions past the last slot, stay null.
        /// DeckBuilder.GenerateRandomDeck receives this list and its result replaces the active
        /// deck.
        /// </summary>
        public void GenerateAndAutoFillActiveDeck()
        {
            var cards = new Card[PlayerConfig.DeckSize];
            for (int i = 0; i < playerDeckBrowser.expanderDeck.slots.Count; ++i) {
                var slot = playerDeckBrowser.expanderDeck.slots[i];
                cards[i] = slot.card;
            }

            deckChanged = true;
            DeckBuilder.activeDeck = DeckBuilder.GenerateRandomDeck(cards.ToList());
        }

        /// <summary>
        /// Returns false when a valid deck is required but missing, after offering the
        /// autofill-and-quit popup. Otherwise it logs the modification event if the deck changed,
        /// saves if valid, and returns true. An invalid deck passed with requireValidDeck false is
        /// not saved.
        /// </summary>
        private bool HandleExit(bool requireValidDeck)
        {
            bool isDeckValid = DeckBuilder.CheckIfDeckOK();
            if (requireValidDeck && !isDeckValid) {
                ShowConfirmationPopup(OnAutofillAndQuitDeckPressed, "DF_AUTOFILL_DECK_AND_QUIT");
                return false;
            }

            if (deckChanged) {
                Dictionary<string, object> activeDeckModifiedData = new Dictionary<string, object>();
                // Both values are truncated by the int casts. An average mana of 3.7 is sent as 3,
                // and 125.9 seconds as 125.
                activeDeckModifiedData.Add("rating", (int) DeckBuilder.activeDeckAverageMana);
                activeDeckModifiedData.Add("duration", (int) timeInDeckBuilder);
                activeDeckModifiedData.AddRange(EventTrackingManager.Instance.GetDNAUserAttributes());
                EventTrackingManager.Instance.LogCustomEvent("custom.player.deckModified", activeDeckModifiedData);
            }

            if (isDeckValid) {
                SaveDeck();
            }

            return true;
        }

        /// <summary>
        /// Removal runs first, so swapping a card with itself leaves it in the deck.
        /// </summary>
        public void SwapCardInActiveDeck(Card newCard, Card oldCard)
        {
            RemoveFromActiveDeck(oldCard);
            AddToActiveDeck(newCard);
        }

        /// <summary>
        /// Adding a card already in the deck does nothing: no flag, no broadcast.
        /// </summary>
        public void AddToActiveDeck(Card card)
        {
            if (DeckBuilder.ActiveDeckContains(card)) {
                return;
            }

            deckChanged = true;
            DeckBuilder.activeDeck.Add(card);
            Messenger.Broadcast("ActiveDeckModified");
        }

        /// <summary>
        /// The flag and "ActiveDeckModified" follow only when the card was actually present.
        /// </summary>
        public void RemoveFromActiveDeck(Card card)
        {
            if (DeckBuilder.activeDeck.Remove(card)) {
                deckChanged = true;
                Messenger.Broadcast("ActiveDeckModified");
            }
        }

        public override void Update()
        {
            base.Update();
            timeInDeckBuilder += Time.deltaTime;
        }

        #region UI callbacks

        /// <summary>
        /// Ignored while deck assets are loading or when the deck is already full. Otherwise the
        /// deck is regenerated and both browsers are rebuilt from it.
        /// </summary>
        public void OnAutoFillDeck()
        {
            if (playerDeckBrowser.isLoadingAssets) {
                return;
            }

            if (DeckBuilder.isDeckFull) {
                return;
            }

            GenerateAndAutoFillActiveDeck();

            cardBrowser.Reset();

            playerDeckBrowser.LoadAssetsAndSetupCardBrowser();
            deckChanged = true;

            Messenger.Broadcast("ActiveDeckModified");
        }

        public void OnResetActiveDeck()
        {
            // Copies the snapshot so later edits leave restoreDecks untouched. The reset button is
            // only enabled when this key exists.
            DeckBuilder.activeDeck = new List<Card>(DeckBuilder.restoreDecks[DeckBuilder.activeDeckIndex]);

            cardBrowser.Reset();
            playerDeckBrowser.LoadAssetsAndSetupCardBrowser();

            deckChanged = true;

            Messenger.Broadcast("ActiveDeckModified");
        }

        public void OnOutfitPopupClicked()
        {
            LevelLoader.LoadScene("OutfitPopup", animate: true);
        }

        /// <summary>
        /// HandleExit(true) decides whether to leave. If the deck is not valid it shows the
        /// autofill popup and the screen stays open.
        /// </summary>
        public void OnBackButtonClicked()
        {
            bool exit = HandleExit(true);
            if (exit) {
                DragonFireSound.PlaySoundEvent(this, "Play_DB_EXIT");
                LevelLoader.LoadMainMenu(animate: false);
            }
        }

        public void OnNextPageClick()
        {
            cardBrowser.ShowNextPage();
        }

        public void OnPreviousPageClick()
        {
            cardBrowser.ShowPreviousPage();
        }

        /// <summary>
        /// The current deck count doubles as the index of the new deck, which assumes indices
        /// 0..count-1 are used. With decks 0 and 1 present, count is 2, so deck 2 is created empty
        /// and shown.
        /// </summary>
        public void OnCreateNewDeckClick()
        {
            int decksCount = DeckBuilder.restoreDecks.Count;
            bool isDeckOK = DeckBuilder.CheckIfDeckOK();

            // Limit reached for creating decks
            if (decksCount >= maximumDecksAmount) {
                // At 4 or more decks only the limit popup is shown.
                ShowMultipleDecksAmountLimitReachedConfirmationPopup(); // Show error popup
            }
            else if (decksCount < maximumDecksAmount && isDeckOK) {
                // The current deck is saved before the switch, because ShowDeck replaces the
                // active deck.
                SaveDeck();
                DeckBuilder.restoreDecks.Add(decksCount, new List<Card>());
                ShowDeck(decksCount);
                Messenger.Broadcast("NewDeckCreated");
            }
            else if (!isDeckOK) {
                // Invalid current deck: the popup's autofill action fills it and then re-enters
                // this method.
                ShowConfirmationPopup(OnAutofillAndCreateDeckPressed, "DF_DB_AUTOFILL_DECK_AND_CREATE_DECK");
            }
        }

        /// <summary>
        /// The Android back key leaves the screen when the widget view is active. Otherwise it is
        /// passed to PlayerDeckTouchHandler.OnPlayerDeckClicked.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            if (playerDeckBrowser.isWidgetActive) {
                OnBackButtonClicked();
            } else {
                PlayerDeckTouchHandler.OnPlayerDeckClicked();
            }
        }
        #endregion

        /// <summary>
        /// Indices outside 0..restoreDecks.Count-1 are ignored, leaving the current deck in place.
        /// </summary>
        public void ShowDeck(int deckIndex)
        {
            if (deckIndex >= 0 && deckIndex < DeckBuilder.restoreDecks.Count) {
                // Switch the active deck
                DeckBuilder.activeDeckIndex = deckIndex;
                // The active deck is loaded through DeckBuilder.GetDeck, not from the restore
                // snapshot.
                DeckBuilder.activeDeck = DeckBuilder.GetDeck(DeckBuilder.activeDeckIndex);

                // Update cards listing
                cardBrowser.Reset();

                // Update deck
                playerDeckBrowser.Setup();
            }
        }
    }
}
