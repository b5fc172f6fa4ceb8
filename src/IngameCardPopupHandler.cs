/*
 * Shows an enlarged popup of a unit's card while the player long-presses a non-hero unit, and
 * removes it when the press ends. OnEnable and OnDisable attach the two handlers to the static
 * long-press events. ShowCard pauses the battle, builds the popup through CardPopupUtility, loads
 * its high-resolution image, broadcasts "CardPopupDisplay" and posts sounds. HideCard undoes each
 * of these steps. popupState stops repeated holds from stacking popups, and defaultStatePaused
 * records whether the battle was already paused, so hiding never resumes a pause the popup did not
 * start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
    public class IngameCardPopupHandler : MonoBehaviour
    {
        [SerializeField]
        GameObject cardPopupContainer;

        GameObject cardPopup;

        /// <summary>
        /// Set by PauseGamePlay; true means the battle was already paused before the popup, so
        /// UnpauseGamePlay leaves it paused.
        /// </summary>
        bool defaultStatePaused;
        /// <summary>
        /// Guards ShowCard and HideCard so each runs its effects only once per show/hide cycle.
        /// </summary>
        bool popupState = false;
        UnitGestures _gestures;
        /// <summary>
        /// Cards whose config image name is in this set get no popup on long press.
        /// </summary>
        private HashSet<string> disabledCardsImages = new HashSet<string>{"IkeGenCard", string.Empty};

        /// <summary>
        /// Looked up lazily from BattleField on first use, and looked up again on each access while
        /// it is still null.
        /// </summary>
        private UnitGestures gestures{
            get{
                if ( _gestures == null ){
                    _gestures = BattleField.Instance.unitGestures;
                }
                return _gestures;
            }
        }

        void OnEnable()
        {
            Gestures<Unit>.LongPressStartCallbacks += OnUnitHold;
            Gestures<Unit>.LongPressEndCallbacks += OnUnitReleaseHold;
        }

        void OnDisable()
        {
            Gestures<Unit>.LongPressStartCallbacks -= OnUnitHold;
            Gestures<Unit>.LongPressEndCallbacks -= OnUnitReleaseHold;
        }

        /// <summary>
        /// Hides whatever popup is open, whichever unit was released; HideCard does nothing when no
        /// popup is shown.
        /// </summary>
        void OnUnitReleaseHold(Unit unit)
        {
            HideCard();
        }

        void OnUnitHold(Unit unit)
        {
            // Heroes and cards with an excluded image are ignored.
            if (!unit.isHero && !disabledCardsImages.Contains(unit.card.config.Image))
            {
                ShowCard(unit);
            }
        }

        public void ShowCard(Unit unit)
        {
            if (!popupState)
            {
                PauseGamePlay();
                cardPopup = CardPopupUtility.DisplayCardPopup(unit.card, cardPopupContainer, this.transform.position, 0.7f, Space.World, false);
				// Set before the image load and broadcasts, so a HideCard triggered from them sees
				// the popup as shown.
				popupState = true;
				cardPopup.GetComponent<CardUI>().LoadHighResolutionImage();
                Messenger.Broadcast("CardPopupDisplay");
                DragonFireSound.PostEvent("Play_LOOKAT", this.gameObject, null, null);
                // This pause sound event is posted only when a ScrollBattleConfig instance exists;
                // HideCard posts the matching resume event under the same check.
                if ( ScrollBattleConfig.Instance != null ){
                    DragonFireSound.PostEvent("Pause_Battle_InspectCard", this.gameObject, null, null);
                }
            }
        }

        public void HideCard()
        {
            if (popupState)
            {
                if (cardPopup != null)
                {
                    cardPopup.GetComponent<CardUI>().UnloadHighResolutionImage(false);
                    Destroy(cardPopup);
                    // Cleared so a later HideCard does not touch the destroyed object.
                    cardPopup = null;
                }

                popupState = false;
                // Equivalent to gestures == null || !gestures.canceledInput: when the gesture
                // input was canceled, the battle is left paused.
                if ( gestures == null || gestures != null && !gestures.canceledInput ){
                    UnpauseGamePlay();
                }
                Messenger.Broadcast("CardPopupHide");

                DragonFireSound.PostEvent("Play_UNDO", this.gameObject, null, null);
                if ( ScrollBattleConfig.Instance != null ){
                    DragonFireSound.PostEvent("Resume_Battle_InspectCard", this.gameObject, null, null);
                }
            }
        }

        void PauseGamePlay()
        {
            // Must run before Pause so an existing pause is recorded, not the one this method
            // adds.
            defaultStatePaused = BattleField.Instance.handler.IsPaused();
            if (!defaultStatePaused)
            {
                // Pauses at the cardHighlight priority; UnpauseGamePlay resumes at the same level.
                BattleField.Instance.handler.Pause(BattleHandler.PausePriorityLevel.cardHighlight);
            }
        }

        void UnpauseGamePlay()
        {
            if (!defaultStatePaused)
            {
                BattleField.Instance.handler.Resume(BattleHandler.PausePriorityLevel.cardHighlight);
            }
        }
    }
}
