/*
 * Adds unit-specific behaviour to the dragged card. It shows pooled placeholder figures, one per
 * unit in the card config, that follow the projected pointer and are tinted by whether placement
 * is valid. It can also preview an on-spawn power through the power visualizer. Placeholders are
 * created hidden on drag start and shown on leaving the hand. When the card returns unplayed they
 * are hidden, and when it is played they stay shown. They go back to the pool only through
 * RemovePlaceholderUnit, which is called on cancel and on destroy.
 */
using System.Collections.Generic;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class IngameCardDragUnit : IngameCardDrag
    {
        public int activePowerId = -1;
        private List<GameObject> placeholderUnits;
        private Color activeColor = new Color(0, 0.83f, 1, 0.37f);
        private Color notActiveColor = new Color(0, 0.83f, 1, 0.37f);
        private SpriteRenderer cachedSpriteRenderer;
        private CharacterSprite cachedCharacterSprite;
        private Power onPlayPower;

        /// <summary>
        /// The shader property id is looked up on first use and reused by every instance.
        /// </summary>
        private static int? _materialColor;
        private static int materialColor
        {
            get { return (_materialColor = _materialColor ?? Shader.PropertyToID("_Color")).Value; }
        }
        
        private PowerVisualizer powerVisualizer
        {
            get { return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerVisualizer; }
        }

        private PowerHandler powerHandler
        {
            get { return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerHandler; }
        }

        /// <summary>
        /// Only an area-of-effect Spawned power that is not an aura is kept for previewing.
        /// Otherwise the id is reset to −1 and the power to null, which turns off every
        /// power-visualizer call in this class.
        /// </summary>
        public override void SetCardConfig(Card card)
        {
            base.SetCardConfig(card);
            onPlayPower = metaCard.GetPowerOfType(TriggerType.Spawned);
            if (onPlayPower != null)
            {

                onPlayPower.Valid(
                    metaCard, worldPointerPosition,
                    SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
                activePowerId = metaCard.GetPowerUniqueId(onPlayPower);
                ActivePowerData activePower = powerHandler.GetActivePowerData(activePowerId);

                if (activePower.isAura || !activePower.isAOE)
                {
                    activePowerId = -1;
                    onPlayPower = null;
                }
            }
        }

        protected override void ReleaseOnFieldHandler(IngameCardDrag card)
        {
            if (card == this)
            {
                if (CanPlayCard() && UnitPathfinding.IsPlaceValid(worldPointerPosition, metaCard.config.canCastOnLava))
                {
                    DebugViewLog.Log("IngameCardDrag", new[] { "ReleaseOnFieldHandler", metaCard.config.Id.ToString() });
                    
                    PlayCard();
                }
                else
                {
                    OnReEnterHand(false);
                }
                
            }
        }

        public override void CancelPlayedCard()
        {
            base.CancelPlayedCard();
            RemovePlaceholderUnit();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // At a battle's teardown the field, and the pool its ghosts go back to, may be gone
            // first; the ghosts go with them.
            if (SingletonMonoBehaviour<BattleField>.Instance != null)
                RemovePlaceholderUnit();
        }
        
        /// <summary>
        /// Placeholders are built once and reused across drags until RemovePlaceholderUnit clears
        /// the list. They start hidden so they appear only after the card leaves the hand.
        /// </summary>
        protected override void MakeActiveCard()
        {
            base.MakeActiveCard();

            if (placeholderUnits == null)
            {
                placeholderUnits = CreatePlaceholderUnit();
                foreach (var placeholderUnit in placeholderUnits)
                {
                    placeholderUnit.SetActive(false);
                }
            }
        }

        protected override void OnCardLeftHand()
        {
            base.OnCardLeftHand();
            if (placeholderUnits != null)
            {
                foreach (var placeholderUnit in placeholderUnits)
                {
                    placeholderUnit.SetActive(true);
                }
                // Only the sprite cached from the last placeholder created is switched into drag
                // mode.
                cachedCharacterSprite.Drag( true );
            }

            if (activePowerId > -1)
            {
                onPlayPower.Valid(
                    metaCard, worldPointerPosition,
                    SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
                powerVisualizer.InitVizualizationForUnit(metaCard, activePowerId);
            }
        }

        /// <summary>
        /// Passing cardWasPlayed to SetActive leaves the placeholders visible on the field after a
        /// play, and hides them after an unplayed return.
        /// </summary>
        protected override void OnReEnterHand(bool withSound, bool cardWasPlayed = false)
        {
            base.OnReEnterHand(withSound, false);
            if (placeholderUnits != null)
            {
                cachedCharacterSprite.Drag(false);
                foreach (var placeholderUnit in placeholderUnits)
                {
                    placeholderUnit.SetActive(cardWasPlayed);
                }
            }

            if (!cardWasPlayed && activePowerId > -1)
                powerVisualizer.OnCardReEnterHand(activePowerId);
        }

        /// <summary>
        /// Each placeholder is restored to active at local zero, and then its pooled parent is
        /// returned. Nulling the list makes the next drag create fresh placeholders.
        /// </summary>
        public void RemovePlaceholderUnit()
        {
            if (placeholderUnits != null)
            {
                cachedCharacterSprite.Drag(false);
                foreach (var placeholderUnit in placeholderUnits)
                {
                    // Undo changes that were dragging did to placeholderUnit
                    placeholderUnit.SetActive(true);
                    placeholderUnit.transform.localPosition = Vector3.zero;
                    SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(placeholderUnit.transform.parent.gameObject);
                }
                placeholderUnits = null;
            }
        }

        protected override void UpdateVisuals()
        {
            base.UpdateVisuals();
            if (placeholderUnits != null)
                UpdatePlacheholderUnitPosition();
            if (activePowerId > -1)
            {
                PowerHandler powerHandler = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.powerHandler;
                SimulatedSelections simulatedSelection =
                    powerHandler.GetSelectionForUnitPowerBeforeSpawning(metaCard, onPlayPower, worldPointerPosition,
                        SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
                powerVisualizer.UpdateActiveVisualization(activePowerId, simulatedSelection, worldPointerPosition);
                if (CanPlayCard() && UnitPathfinding.IsPlaceValid(worldPointerPosition, metaCard.config.canCastOnLava))
                {
                    powerVisualizer.UpdateValidMoveActiveVisualization(activePowerId, simulatedSelection);
                }
            }
        }

        /// <summary>
        /// Moving the pooled parent keeps each child's formation offset from creation. Only visible
        /// placeholders are retinted: active colour where releasing would succeed, darker
        /// otherwise.
        /// </summary>
        private void UpdatePlacheholderUnitPosition()
        {
            if (placeholderUnits != null)
            {
                foreach (var placeholderUnit in placeholderUnits)
                {
                    placeholderUnit.transform.parent.position = worldPointerPosition;
                    if (placeholderUnit.activeSelf)
                    {
                        if (CanPlayCard() && UnitPathfinding.IsPlaceValid(worldPointerPosition, metaCard.config.canCastOnLava))
                        {
                            cachedSpriteRenderer.material.SetColor(materialColor, activeColor);
                        }
                        else
                        {
                            cachedSpriteRenderer.material.SetColor(materialColor, notActiveColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spawns one pooled PlaceholderCharacter per unit in the card's config and prepares its
        /// sprite from that unit's in-game asset. It returns the first child of each as the
        /// placeholder. When VFX are disabled, a null spawn is skipped, so the list can be shorter
        /// than the unit count.
        /// </summary>
        private List<GameObject> CreatePlaceholderUnit()
        {
            var newPlaceholderUnits = new List<GameObject>();
            string cardName = metaCard.config.NameKey;
            CardConfig cardConfig = CardConfigs.GetCard(cardName);
            for (int i = 0; i < cardConfig.unitCount; i++)
            {
                string unitMesh = cardConfig.GetIngameAsset(i);

                var cachedGO = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("PlaceholderCharacter", worldPointerPosition, Quaternion.identity);

                if (CheatSceneHandler.IsVFXDisabled() && cachedGO == null)
                    continue;

                cachedCharacterSprite = cachedGO.GetComponent<CharacterSprite>();
                cachedCharacterSprite.PrepareForDrag(unitMesh, 256, 0.1f);

                cachedSpriteRenderer = cachedGO.GetComponentInChildren<SpriteRenderer>();

                // The invalid colour is the material colour with green and blue lowered by 0.3.
                // For example, (0, 0.83, 1, 0.37) becomes (0, 0.53, 0.7, 0.37). These fields are
                // overwritten on every loop pass, so the last spawned unit's values remain.
                activeColor = cachedSpriteRenderer.material.GetColor(materialColor);
                notActiveColor = activeColor;
                notActiveColor.g -= 0.3f;
                notActiveColor.b -= 0.3f;

                var placeholderUnit = cachedGO.transform.GetChild(0)
                    .gameObject;
                newPlaceholderUnits.Add(placeholderUnit);
                // Sets the unit's formation slot as a local offset under its pooled parent, which
                // later tracks the pointer.
                placeholderUnit.transform.localPosition =
                    cardConfig.GetUnitPlacementPosition(worldPointerPosition, i, false);
            }

            return newPlaceholderUnits;
        }
    }
}
