/*
 * Adds spell-specific behaviour to the dragged card. It resolves the card's CardPlayed power and
 * its unique id when configured. It drives the power visualizer while the card is off the hand:
 * initializing on leaving, updating each frame through UpdateVisuals, and notifying on return or
 * cancel. A release plays the card only if the card is playable, the power is valid at the
 * pointer, and the spot is a valid place for the card's lava setting. The listeners of the static
 * OnCardReleasedCallbacks delegate are told the power id just before the card is played.
 */
using System;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class IngameCardDragSpell : IngameCardDrag
    {
        /// <summary>
        /// Stays −1 until SetCardConfig resolves the spell's power.
        /// </summary>
        public int activePowerId = -1;
        private Power spellPower;

        public delegate void OnCardReleased(int powerId);

        /// <summary>
        /// Starting from an empty delegate lets the release path invoke it with no subscribers
        /// without a null check.
        /// </summary>
        public static OnCardReleased OnCardReleasedCallbacks = delegate {};
        
        private PowerVisualizer powerVisualizer
        {
            get { return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerVisualizer; }
        }

        public override void SetCardConfig(Card card)
        {
            base.SetCardConfig(card);
            spellPower = metaCard.GetPowerOfType(TriggerType.CardPlayed);
            activePowerId = metaCard.GetPowerUniqueId(spellPower);
        }

        public override void CancelPlayedCard()
        {
            base.CancelPlayedCard();
            powerVisualizer.OnCardReEnterHand(activePowerId);
        }

        public override bool CanPlayQueuedCard()
        {
            return spellPower.Valid(metaCard, worldPointerPosition, SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
        }

        /// <summary>
        /// A played card keeps its visualization, and only a card that came back to the hand tells
        /// the visualizer to drop it.
        /// </summary>
        protected override void OnReEnterHand(bool withSound, bool cardWasPlayed = false)
        {
            base.OnReEnterHand(withSound, false);

            if (!cardWasPlayed)
                powerVisualizer.OnCardReEnterHand(activePowerId);
        }

        protected override void OnCardLeftHand()
        {
            base.OnCardLeftHand();
            // The result of Valid is not used. It is called before the visualizer is initialized
            // for the spell.
            spellPower.Valid(metaCard, worldPointerPosition, SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
            powerVisualizer.InitVizualizationForSpell(metaCard, activePowerId);
        }

        protected override void ReleaseOnFieldHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                // Checked in order: general playability, the spell power's validity at the
                // pointer, and whether the pointer spot is valid for the card's lava setting.
                // Failing any of them returns the card to the hand.
                if (CanPlayCard() && CanPlayQueuedCard() && UnitPathfinding.IsPlaceValid(worldPointerPosition, metaCard.config.canCastOnLava))
                {
                    OnCardReleasedCallbacks(activePowerId);

                    DebugViewLog.Log("IngameCardDrag", new[] { "ReleaseOnFieldHandler", metaCard.config.Id.ToString() });

                    PlayCard();
                }
                else
                {
                    OnReEnterHand(false);
                }
                
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void UpdateVisuals()
        {
            UpdateHighlights(SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
        }
        
        /// <summary>
        /// Runs only for Spell-type cards with a resolved power. It always refreshes the area
        /// preview, and adds the valid-placement visualization only where the card could be
        /// released.
        /// </summary>
        private void UpdateHighlights(Team team)
        {
            if (metaCard.config.Type == CardType.Spell && spellPower != null)
            {
                PowerHandler powerHandler = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerHandler;
                SimulatedSelections simulatedSelectionse = powerHandler.GetSelectionForSpell(metaCard, spellPower, worldPointerPosition, team);
                powerVisualizer.UpdateActiveVisualization(activePowerId, simulatedSelectionse, worldPointerPosition);

                if (CanPlayCard() && UnitPathfinding.IsPlaceValid(worldPointerPosition, metaCard.config.canCastOnLava))
                {
                    powerVisualizer.UpdateValidMoveActiveVisualization(activePowerId, simulatedSelectionse);
                }
            }
        }
    }
}
