/*
 * Chooses attack targets from the battle logic's units dictionary. GetAttackTargetFor runs an
 * aggro scan in which enemies within attack range times the aggro multiplier, widened by each
 * enemy's minXZRadiusOpponentTeam, compete on distance, and targets preferred by the unit's
 * targetFilter beat ones that are not. Distances are squared ground-plane distances divided by the
 * square of the larger threat factor of the two units, so a higher threat factor makes a unit seem
 * nearer. In a scrolling battle with no pick, a fallback scan without a range limit can supply
 * one. The scan also records in unit.target.potentialTarget whether any suitable enemy was seen.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
    public class TargetAcquirer : SingletonMonoBehaviour<TargetAcquirer> {
        private Dictionary<int, Unit> units {
            get {
                return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units;
            }
        }

        public Unit GetAttackTargetFor(Unit unit) {
            return GetAgroAttackTargetFor (unit);
        }

        bool IsBossOrHeroOnBattleField(Unit unit) {
           return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.bossOnBattleField || !unit.isFriendly;
        }

        /// <summary>
        /// Example: dx 3 and dz 4 with threat factors 1 and 2 give 25 / (2 × 2) = 6.25, so the pair
        /// counts as 2.5 units apart.
        /// </summary>
        private float GetSquaredDistanceBetween(Unit u1, Unit u2) {
            float dx = u1.position.x - u2.position.x;
            float dz = u1.position.z - u2.position.z;
            float sqrThreadFactor = GetMaxSqrThreadFactor(u1, u2);

            return (dx * dx + dz * dz) / sqrThreadFactor;
        }

        /// <summary>
        /// Takes the nearest alive, active, targetable enemy that is a boss or hero, or that
        /// pathfinding accepts as valid or reachable, and that CanTargetUnit allows. It returns
        /// null when no enemy qualifies.
        /// </summary>
        Unit GetFallBackAttackTargetFor(Unit unit) {

            Unit preferedTarget = null;
            float preferedTargetSquaredDistance = float.MaxValue;
            foreach (KeyValuePair<int, Unit> item in units) {
                if (item.Value != null && item.Value.alive && item.Value.body.activeInHierarchy &&
                    item.Value.team != unit.team && item.Value.canBeTargeted) {
                    Unit other = item.Value;
                    if (other.isBossOrHero || unit.pathfinding.IsTargetValid (other) || unit.pathfinding.IsTargetReachable (other)) {
                        float sqrDistance = GetSquaredDistanceBetween (other, unit);
                        if (sqrDistance < preferedTargetSquaredDistance) {
                            if (unit.CanTargetUnit (other)) { 
                                preferedTarget = other;
                                preferedTargetSquaredDistance = sqrDistance;
                            }
                        }
                    }
                }
            }

            if (preferedTarget == null) {
                return preferedTarget;
            }

            if (unit.HasOtherUnitInAttackRange (preferedTarget)) {
                return preferedTarget;
            }

            return preferedTarget;
        }

        public Vector3 GetMoveToTarget(Unit u, Unit target) {
            if (target == null)
                return u.position;

            return target.position;
        }

        float GetMaxSqrThreadFactor(Unit u1, Unit u2) {
            float sqrThreadFactor = Mathf.Max(u1.GetProperty<RevertablePropertyFloat>(Unit.Property.ThreatFactor).value, u2.GetProperty<RevertablePropertyFloat>(Unit.Property.ThreatFactor).value);
            return sqrThreadFactor * sqrThreadFactor;
        }

        /// <summary>
        /// Uses the same range as the aggro scan, attack range times the aggro multiplier plus the
        /// target's minXZRadiusOpponentTeam, compared in squared, threat-scaled form. A null or
        /// dead target counts as out of range.
        /// </summary>
        public bool IsLockedUnitInRange(Unit unit, Unit target) {
            if (target != null && target.alive) {
                float adjustedMaxTargetRange = getMaxAgroRange(unit);
                float adjustedMaxTargetRange2 = (adjustedMaxTargetRange + target.minXZRadiusOpponentTeam) * (adjustedMaxTargetRange + target.minXZRadiusOpponentTeam);
                float sqrDistance = GetSquaredDistanceBetween(target, unit);
                if (sqrDistance < adjustedMaxTargetRange2) {
                    return true;
                }
            }
            return false;
        }

        float getMaxAgroRange(Unit unit) {
            return unit.GetPropertyValue<float>(Unit.Property.AttackRange) * unit.GetPropertyValue<float>(Unit.Property.AgroRangeMultiplyer);
        }

        Unit GetAgroAttackTargetFor(Unit unit) {

            bool otherFound = false;
            bool prefferedTargetFound = false;
            Unit preferedTarget = null;
            float preferedTargetSquaredDistance = float.MaxValue;

            float maxUnitTargetRange = getMaxAgroRange(unit);
            float agroHeroThreshold = PlayerConfig.AgroHeroThreshold;

            Direction direction = unit.GetDefaultDirection();
            // The distance is negated for units not facing right, which gives the Rect a negative
            // width for them. Contains is later called with allowInverse true so such a rectangle
            // still matches points.
            float distToBattleAreaBoundX = direction == Direction.Right ? unit.GetDistanceToForwardBattleAreaBound() : -unit.GetDistanceToForwardBattleAreaBound();

            // The rectangle spans twice the range in z, centred on the unit, and runs in x from
            // the unit to its forward battle area bound.
            var aggroArea = new Rect(unit.position.x, unit.position.z - maxUnitTargetRange, distToBattleAreaBoundX, maxUnitTargetRange * 2);

            foreach (KeyValuePair<int, Unit> item in units) {
                if (item.Value != null && item.Value.alive && item.Value.body.activeInHierarchy) {
                    Unit other = item.Value;
                    if (other.team != unit.team && unit.CanTargetUnit(other)) {
                        float adjustedMaxTargetRange2 = (maxUnitTargetRange + other.minXZRadiusOpponentTeam) * (maxUnitTargetRange + other.minXZRadiusOpponentTeam);
                        float sqrDistance = GetSquaredDistanceBetween(other, unit);

                        // A target that the filter prefers, with ignoreAgroDistance set, counts as
                        // in range at any distance.
                        bool agroTarget = unit.targetFilter != null && unit.targetFilter.PreferTarget(other);
                        var ignoreAgroDistance = agroTarget && unit.targetFilter.ignoreAgroDistance;
                        if (sqrDistance < adjustedMaxTargetRange2 || ignoreAgroDistance) {
                            // A candidate replaces the current pick in three cases: no preferred
                            // pick exists yet and it is nearer; it is preferred and nearer than a
                            // preferred pick; or it is preferred and the current pick is not,
                            // whatever its distance. A preferred pick is never replaced by a
                            // non-preferred one.
                            if (sqrDistance < preferedTargetSquaredDistance && !prefferedTargetFound || (
                                (sqrDistance < preferedTargetSquaredDistance) && prefferedTargetFound != false && agroTarget != false ||
                                    (!prefferedTargetFound && agroTarget != false))) {
                                // Pathfinding must accept the target as valid, or as reachable for
                                // filter targets that ignore distance. Targets flagged out of
                                // screen are skipped.
                                bool canCancel = unit.pathfinding.IsTargetValid (other) || ignoreAgroDistance && unit.pathfinding.IsTargetReachable (other);

                                if(!other.isOutOfScreen)
                                {
                                    if (canCancel)
                                    {
                                        preferedTarget = other;
                                        preferedTargetSquaredDistance = sqrDistance;
                                        otherFound = true;
                                        prefferedTargetFound = agroTarget;
                                    }
                                }
                            }
                        } else if (preferedTarget == null && !other.isOutOfScreen) {
                            // True when the battle logic reports a boss on the field or when the
                            // unit is not friendly. An out-of-range boss or hero that passes the
                            // threshold test then becomes the pick, and any other enemy only marks
                            // otherFound.
                            if (IsBossOrHeroOnBattleField(unit)) {
                                if (other.isBossOrHero) {
                                    if (IsHeroOrBossPossibleTarget(unit, other, agroHeroThreshold)) {
                                        preferedTarget = other;
                                        preferedTargetSquaredDistance = sqrDistance;
                                        otherFound = true;
                                    }
                                } else {
                                    otherFound = true;
                                }
                            } else {
                                // Otherwise an out-of-range enemy marks otherFound only when it
                                // lies in the forward rectangle and pathfinding accepts it as
                                // valid.
                                if (aggroArea.Contains(new Vector2(other.position.x, other.position.z), true) && unit.pathfinding.IsTargetValid(other)) {
                                    otherFound = true;
                                }
                            }
                        }
                    }
                }
            }

            unit.target.potentialTarget = otherFound;

            if (preferedTarget == null) {

                // With no pick, the fallback scan runs when no enemy was seen at all or when the
                // boss condition holds. If it does not run, null is returned.
                if (SingletonMonoBehaviour<BattleField>.Instance.isScrollingBattle) {
                    if (!otherFound || IsBossOrHeroOnBattleField(unit)) {
                        preferedTarget = GetFallBackAttackTargetFor (unit);
                    }
                    return preferedTarget;
                }
            }

            if (preferedTarget != null && unit.HasOtherUnitInAttackRange (preferedTarget))
            {
                return preferedTarget;
            }

            return preferedTarget;
        }

        /// <summary>
        /// Tests which side the unit lies on of a vertical line at other.x + t by using the sign of
        /// a 2D cross product. Example: for a right-facing unit with threshold 3, Mathf.Sign(0) is
        /// 1, so d = -5 + 10 × (unit.x - other.x + 3), and the test passes when the target is at
        /// most 2.5 ahead in x.
        /// </summary>
        private bool IsHeroOrBossPossibleTarget (Unit unit, Unit other, float agroHeroThreshold) {
            Direction direction = unit.GetDefaultDirection ();

            float t = direction != Direction.Right ? agroHeroThreshold : -agroHeroThreshold;

            Vector2 left = new Vector2(other.position.x + t, unit.position.z + 5);
            Vector2 right = new Vector2(other.position.x + t, unit.position.z - 5);

            float d = Mathf.Sign(right.x - left.x) * (unit.position.z - left.y) - (right.y - left.y) * (unit.position.x - left.x);

            return (direction == Direction.Left && d <= 0) || (direction == Direction.Right && d >= 0);
        }
    }
}
