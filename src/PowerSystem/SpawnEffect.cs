using System;
using System.Collections.Generic;
using FullSerializer;
using ExitGames.Client.Photon;

namespace PrivoTro.DragonFire.PowerSystem
{
    using UnityEngine;

    /// <summary>
    /// Spawns Amount units of one card for the casting team near a position. Each unit is set on
    /// the ground, kept apart from other units and held inside the battle area.
    /// </summary>
    public class SpawnEffect : Effect
    {
        private int cardId;
        private Expression spawnAmount;
        private Expression spawnLevel;
        private bool useCardFromPlayer;
        private CardStatConfigFormula amountVariable;
        private CardStatConfigFormula levelVariable;
        private int unitSetupBitmask;
        private bool onSpot;

        /// <summary>
        /// Height added above the ground at spawn; flying units use half of it plus the flying
        /// altitude.
        /// </summary>
        private static float unitHeightAtSpawn = 0.2f;

        public SpawnEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            // CardId is required; a missing value throws while the effect is being built.
            this.cardId = JSONUtils.ParseInt("CardId", prms, -1);
            if (cardId == -1)
            {
                throw new Exception("Spawn effect from " + owner.power.uniqueId + " has invalid CardId.");
            }

            this.onSpot = JSONUtils.ParseBool("OnSpot", prms, false);

            this.spawnAmount = JSONUtils.ParseExpression("Amount", prms, "0");
            this.spawnLevel = JSONUtils.ParseExpression("Level", prms, "0");

            this.amountVariable = CardStatConfigFormula.parse("Amount", prms, this);
            this.levelVariable = CardStatConfigFormula.parse("Level", prms, this);

            this.unitSetupBitmask = JSONUtils.ParseInt("SetupBitmask", prms, 0);

            this.useCardFromPlayer = JSONUtils.ParseBool("UseCardFromPlayer", prms, false);
        }

        public override Pair<List<string>, List<CardConfig>> GetRequiredIngameAssets()
        {
            Pair<List<string>, List<CardConfig>> pair = new Pair<List<string>, List<CardConfig>>();
            pair.second = new List<CardConfig>();

            CardConfig cardConfig = CardConfigs.GetCardById(cardId);
            if (cardConfig == null)
            {
                throw new System.Exception("Unable to load card config for " + cardId);
            }
            pair.second.Add(cardConfig);

            return pair;
        }

        protected override void Activate(Vector3 position)
        {
            Team castTeam = (Team)NamedValues.GetNamedValueValue<int>(data.namedValues, NamedValues.CastTeam);
            BattleLogic logic = BattleField.Instance.handler.Logic;
            Player player = logic.GetPlayerForTeam(castTeam);
            // Units are added only for a locally controlled casting player; for a remote proxy
            // nothing is spawned here.
            if (player.IsRemoteProxy())
            {
                Debug.Log("Spawn for remote proxy, ignore");
                return;
            }

            BattleAreaBounds bounds = BattleField.Instance.battleAreaBounds;
            // Side bounds are looked up at the original z, and x is later clamped into them.
            var battleAreaBounds = bounds.GetBattleAreaBounds(position.z);

            // Constants are refreshed before evaluation so that Amount and Level use the current
            // values.
            this.UpdateConstants(this.spawnAmount);
            this.UpdateConstants(this.spawnLevel);

            int amount = this.spawnAmount.EvaluateInt();
            int level = this.spawnLevel.EvaluateInt();
            Vector3 spawnCenter = position;

            Card card = GetSpawnedCard(player, level);
            // Half a unit is added to the collider radius as a margin from the side bounds. For
            // example, radius 0.7 clamps x into [min+1.2, max-1.2].
            float unitRadius = card.config.GetActualColliderRadius() + 0.5f;
            int configuredBitmask = this.unitSetupBitmask;
            // let's iterate directly over the amount
            for (int i = 0; i < amount; ++i)
            {
                // Every unit starts again from the original center, so offsets do not accumulate
                // across iterations.
                position = spawnCenter;

                // The caster id defaults to -1, so only a positive id runs the caster branch.
                int casterId = NamedValues.GetNamedValueValue<int>(data.namedValues, NamedValues.CasterId, -1);
                // Mind control spawn effect
                if (casterId > 0)
                {
                    Unit parent = GetCharacter(casterId);
                    if (parent != null)
                    {
                        // This ORs into the field, so the mind-control bit stays set for later
                        // units of this activation.
                        this.PassPropertiesToChildren(parent);
                        if(!onSpot)
                        {
                            // With no caster target the offset is Vector3.one; with a target it is
                            // 1.5 units toward it, or zero if both positions coincide.
                            Vector3 posOffset = Vector3.one;
                            if(parent.target.unit != null)
                            {
                                posOffset = parent.target.unit.position - parent.position;
                                posOffset = Vector3.Normalize(posOffset) * 1.5f;
                            }

                            position = position + posOffset;
                        }
                    }
                }

                position = EnsureOffsetFromOverlappingUnit(position, card.config.GetActualColliderRadius());

                Unit.UnitSetupBitmask bm = (Unit.UnitSetupBitmask)this.unitSetupBitmask;
                // Replace spawns keep the incoming y; all other spawns are placed on the ground.
                bool replace = (bm & Unit.UnitSetupBitmask.Replace) == Unit.UnitSetupBitmask.Replace;

                if (!replace)
                {
                    // make sure units don't bounce off each other when spawning
                    position.y = GetNonOverlappingSpawnHeight(position, card.isFlying);
                }

                position.x = Mathf.Clamp(position.x, battleAreaBounds.x + unitRadius, battleAreaBounds.y - unitRadius);
                // z is clamped to the front and back bounds without the radius margin.
                position.z = Mathf.Clamp(position.z, bounds.frontBound, bounds.backBound);

                logic.AddUnit(card, position, castTeam, false, level, casterId, this.unitSetupBitmask);
            }
            this.unitSetupBitmask = configuredBitmask;
        }

        /// <summary>
        /// Snaps the point to the nav mesh when pathfinding is on, then pushes it away from a unit
        /// found beneath it.
        /// </summary>
        private Vector3 EnsureOffsetFromOverlappingUnit(Vector3 position, float unitRadius)
        {
            if (BattleField.Instance.handler.Logic.pathfindingIsEnabled)
            {
                NavMeshHit hit;
                // Sample pos with unit width radius
                if (NavMesh.SamplePosition(position, out hit, unitRadius * 2, 1 ))
                {
                   position.x = hit.position.x;
                   position.z = hit.position.z;
                }
            }
            RaycastHit rayHit;
            float extraOffset = 1f;
			
            // third parameter is currently unnecessary, but is interpreted as the maximum distance of the raycast.
            // maximum since we don't know where we'll hit within that range and it might just hit the ground
            if (Physics.SphereCast(
                new Vector3(position.x, 20f, position.z), // move test position up out of the ground
                unitRadius,
                Vector3.down,
                out rayHit,
                40f
            ))
            {
                // Only capsule colliders are treated as units; any other hit leaves the position
                // unchanged.
                CapsuleCollider otherUnitCollider = rayHit.collider as CapsuleCollider;
                if (otherUnitCollider != null)
                {
                    Unit otherUnit = otherUnitCollider.GetComponent<Unit>();
                    if (otherUnit != null && otherUnit.isHero)
                    {
                        // move the new unit to the target a bit further away if the target is a hero
                        extraOffset = unitRadius + otherUnitCollider.radius;
                    }
                    else
                    {
                        // move the new unit a bit further away from the target
                        extraOffset = otherUnitCollider.radius / 2;
                    }

                    Vector3 otherUnitPos = otherUnitCollider.transform.position;
                    Vector2 diff = new Vector2(position.x - otherUnitPos.x, position.z - otherUnitPos.z);
                    Vector2 offsetVec = Vector2.one * extraOffset;

                    float dist = Vector2.SqrMagnitude(diff);
                    // When the points coincide, offsetVec keeps extraOffset on both axes, so the
                    // new unit is pushed diagonally.
                    if (dist > 0 && dist < extraOffset)
                    {
                        offsetVec = diff.normalized * extraOffset;
                    }

                    // only alter position if it's a too small distance one
                    if (dist < extraOffset)
                    {
                        position.x = otherUnitPos.x + offsetVec.x;
                        position.z = otherUnitPos.z + offsetVec.y;
                    }
                }
            }
            return position;
        }

        private void PassPropertiesToChildren(Unit parent)
        {
            // Units spawned by a mind-controlled caster are set up as mind-controlled too.
            if (parent.HasTag(StringHash.MindControlled))
            {
                this.unitSetupBitmask |= (int)Unit.UnitSetupBitmask.Mindcontrolled;
            }
        }

        public static float GetNonOverlappingSpawnHeight(Vector3 position, bool flying)
        {
            float height = SpawnEffect.unitHeightAtSpawn;
            if (flying)
            {
                height = SpawnEffect.unitHeightAtSpawn * 0.5f + PlayerConfig.FlyingUnitAltitude;
            }

            return GetNonOverlappingSpawnHeight(position, height);
        }

        /// <summary>
        /// Returns the ground height plus the given offset; for example, ground at 0 with the
        /// default 0.2 gives 0.2.
        /// </summary>
        public static float GetNonOverlappingSpawnHeight(Vector3 position, float unitHeightAtSpawn, bool collideWithOtherUnits = true)
        {
            // spawn exactly on the ground to decrease the potential for the unit hitting other units when falling
            position.y = GetGroundHeightAt(position) + unitHeightAtSpawn;

            return position.y;
        }

        public static float GetGroundHeightAt(Vector3 position)
        {
            Vector3 raycastOrigin = position;
            // The ray starts at y 100 and ignores triggers and the unit layer (11); if nothing is
            // hit, the ground height is 0.
            raycastOrigin.y = 100f;

            RaycastHit hit;
            if (Physics.Raycast(
                raycastOrigin,
                Vector3.down,
                out hit,
                Mathf.Infinity,
                Physics.DefaultRaycastLayers & ~(1 << 11),
                QueryTriggerInteraction.Ignore
                )
            )
            {
                raycastOrigin.y = hit.point.y;
            }
            else
            {
                raycastOrigin.y = 0f;
            }

            return raycastOrigin.y;
        }

        private Card GetSpawnedCard(Player player, int level)
        {
            // in some cases the card's data must be taken from the player's collection, like changing unit
            // in all other normal situations the card can be made using the raw config
            // still, optimally we don't use the owner player's cards at all, since that makes the spawns inconsistent between
            // the clients
            Card card = null;
            // The player's card is used only when asked for and found; otherwise a fresh card is
            // built from config.
            if (useCardFromPlayer)
            {
                card = player.MetaPlayer.FindCard(cardId);
            }

            if (card == null)
            {
                card = new Card(CardConfigs.GetCardById(cardId));
                if (card.techTree != null)
                {
                    // A fresh card's tech tree is set from the spawn level alone, so it depends
                    // only on config and level.
                    card.techTree.SetBits(level, 0);
                    card.techTree.Apply(0);
                }
            }

            return card;
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);

            cardVariables.Add(this.amountVariable);
            cardVariables.Add(this.levelVariable);
        }
    }
}
