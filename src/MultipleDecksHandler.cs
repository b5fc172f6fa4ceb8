/*
 * Runs the previous/next deck buttons and the "Deck N" label of the deck widget. Its Setup reruns
 * on "NewDeckCreated" and "ActiveDeckModified". Switching saves a valid, edited deck, moves
 * DeckBuilder's active index, unloads assets of a deck two steps away, and shows the new deck
 * through DeckBuilderUI. If the current deck is not valid, the switch is held until the autofill
 * popup fills the deck.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class MultipleDecksHandler : MonoBehaviour
    {
        public Image nextDeckButton;
        public Image previousDeckButton;

        public DragonFireText deckText;

        /// <summary>
        /// Reads DeckBuilderUI.instance, which DeckBuilderUI sets in Awake, so it is available from
        /// Start onwards.
        /// </summary>
        private DeckBuilderUI deckUI
        {
            get
            {
                return DeckBuilderUI.instance;
            }
        }

        private void Start()
        {
            // "ActiveDeckModified" shares this handler, so every deck edit also refreshes the
            // buttons and label.
            Messenger.AddListener("NewDeckCreated", OnNewDeckCreated);
            Messenger.AddListener("ActiveDeckModified", OnNewDeckCreated);

            Setup();
        }

        private void OnDestroy() {
            Messenger.RemoveListener("NewDeckCreated", OnNewDeckCreated);
            Messenger.RemoveListener("ActiveDeckModified", OnNewDeckCreated);
        }

        private void OnNewDeckCreated()
        {
            Setup();
        }

        //The part of the widget gameobject dealing with next/previous deck given index, as well as the text telling the current deck
        private void Setup()
        {
            UpdateButtonsState();
        }

        /// <summary>
        /// Button images are enabled only when both references are assigned. The label is updated
        /// either way.
        /// </summary>
        private void UpdateButtonsState()
        {
            if (nextDeckButton != null && previousDeckButton != null){
                nextDeckButton.enabled = DeckBuilderUI.instance.playerDeckBrowser.IsNextDeckAvailable();
                previousDeckButton.enabled = DeckBuilderUI.instance.playerDeckBrowser.IsPreviousDeckAvailable();
            }

            UpdateText();
        }

        #region UI Callbacks

        /// <summary>
        /// A switch needs a valid deck. An unchanged deck is not saved again.
        /// </summary>
        public void OnNextButtonClick()
        {
            if (DeckBuilderUI.instance.playerDeckBrowser.IsNextDeckAvailable()) {
                if (DeckBuilder.CheckIfDeckOK()) {
                    DragonFireSound.PlaySoundEvent(this, "Play_DB_PAGE_TURN_RIGHT");

                    // Save current deck
                    if (DeckBuilderUI.deckChanged) {
                        deckUI.SaveDeck();
                    }

                    // Show next deck
                    DeckBuilder.IncreaseActiveDeckIndex();
                    // After moving forward, the deck two places back is unloaded. When the index
                    // becomes 3, deck 1's assets are released. For indices 0 and 1 there is no
                    // such deck.
                    if (DeckBuilder.activeDeckIndex > 1) {
                        DeckBuilderUI.instance.playerDeckBrowser.UnloadNotNeededAssets(DeckBuilder.activeDeckIndex - 2);
                    }

                    ShowDeck();
                }
                else {
                    DeckBuilderUI.instance.ShowConfirmationPopup(OnAutofillAndSwitchNextDeck, "DF_DB_AUTOFILL_DECK_AND_SWITCH_DECK");
                }
            }
        }

        public void OnPreviousButtonClick()
        {
            if (DeckBuilderUI.instance.playerDeckBrowser.IsPreviousDeckAvailable()) {
                if (DeckBuilder.CheckIfDeckOK()) {
                    DragonFireSound.PlaySoundEvent(this, "Play_DB_PAGE_TURN_LEFT");

                    // Save current deck
                    if (DeckBuilderUI.deckChanged) {
                        deckUI.SaveDeck();
                    }

                    // Show previous deck
                    DeckBuilder.DecreaseActiveDeckIndex();
                    // Mirrors the forward case. With 4 decks in total, moving back to index 1
                    // unloads deck 3. At index 2 or above nothing is unloaded.
                    if (DeckBuilder.activeDeckIndex < DeckBuilderUI.instance.playerDeckBrowser.totalDecksAmount - 2) {
                        DeckBuilderUI.instance.playerDeckBrowser.UnloadNotNeededAssets(DeckBuilder.activeDeckIndex + 2);
                    }

                    ShowDeck();
                }
                else {
                    DeckBuilderUI.instance.ShowConfirmationPopup(OnAutofillAndSwitchPreviousDeck, "DF_DB_AUTOFILL_DECK_AND_SWITCH_DECK");
                }

            }
        }

        /// <summary>
        /// Autofill sets deckChanged, so the re-run click passes validation and saves the filled
        /// deck before switching.
        /// </summary>
        private void OnAutofillAndSwitchNextDeck()
        {
            DeckBuilderUI.instance.GenerateAndAutoFillActiveDeck();
            OnNextButtonClick();
        }

        private void OnAutofillAndSwitchPreviousDeck()
        {
            DeckBuilderUI.instance.GenerateAndAutoFillActiveDeck();
            OnPreviousButtonClick();
        }

        #endregion

        /// <summary>
        /// ShowDeck replaces the active deck. The broadcast that follows also reaches this
        /// handler's own listener, which runs Setup again.
        /// </summary>
        private void ShowDeck()
        {
            deckUI.ShowDeck(DeckBuilder.activeDeckIndex);
            UpdateButtonsState(); // Update next and previous deck buttons
            Messenger.Broadcast("ActiveDeckModified");
        }

        private void UpdateText()
        {
            // Indices are zero-based, so index 0 is shown as "Deck 1".
            deckText.Text = "Deck " + (DeckBuilder.activeDeckIndex + 1);
        }

    }
}
