/*
 * Holds one unit's current attack target plus a single overriding target tagged with an owner id.
 * AcquireTarget returns the override when one is set. Otherwise it keeps a locked target while
 * that target stays in range and on another team, or asks the TargetAcquirer for a new one, and it
 * reports the squared ground-plane distance to the result.
 */
namespace PrivoTro.DragonFire {
    public class Target {
        public bool targetLocked = false;

        public Unit unit { get; private set; }

        public Target() {
            unit = null;
        }

        private Pair<int, Unit> overriddenTarget = new Pair<int, Unit> ();
        

        public bool potentialTarget = true;

        public int GetTargetId() {
            if (unit != null) {
                return unit.id;
            }

            return -1;
        }

        public void SetTargetById(int id) {
            if (unit != null && unit.id == id) {
                return;
            }

            unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetAnyCharacter(id);
        }

        /// <summary>
        /// With lockedToBossOnly true, a lock on a unit that is neither boss nor hero is kept; in
        /// every other case both the lock and the unit are cleared.
        /// </summary>
        public void ReleaseTargetLock(bool lockedToBossOnly) {
            if (unit != null && targetLocked) {
                if (lockedToBossOnly == true && unit.isBossOrHero == false) {
                    return;
                }

                targetLocked = false;
                unit = null;
            }
        }

        public Unit AcquireTarget(out float sqrDistance, Unit source) {

            if (GetOverridenTarget () == null) {
                if (targetLocked) {
                    // A null locked unit makes IsLockedUnitInRange return false, so the ||
                    // short-circuits before unit.team is read.
                    if (!source.logic.targetAcquirer.IsLockedUnitInRange (source, unit) || unit.team == source.team) {
                        targetLocked = false;
                    }
                }
                if (!targetLocked) {
                    unit = source.logic.targetAcquirer.GetAttackTargetFor (source);
                }
            } else {
                unit = GetOverridenTarget ();
            }

			if (unit == null) {
				sqrDistance = float.MaxValue;
            } else {
                float dx = unit.transform.position.x - source.transform.position.x;
                float dz = unit.transform.position.z - source.transform.position.z;
                sqrDistance = dx * dx + dz * dz;
                // && binds tighter than ||, so this reads as (not running away and AdvanceLevel)
                // or Finished. In the Finished state the target is always dropped; in AdvanceLevel
                // it is dropped only when it is not running away.
                if (unit.wantsToRunAway == false && source.logic.ActiveState.CurrentState == GameState.State.AdvanceLevel || source.logic.ActiveState.CurrentState == GameState.State.Finished) {
                    sqrDistance = float.MaxValue;
                    unit = null;
                }
            }
             
            return unit;
        }

        public void CheckIfTargetReached(Unit source) {
            Unit target = GetTargetReachOverridenTarget (source);

            if (target != null && source.HasOtherUnitInAttackRange (target)) {
                Unit.OnUnitTargetReachedCallbacks (source, target);
            }
        }

        public void AddOverriddenTarget (int owner, Unit target, Unit source) {
            Unit t = GetOverridenTarget ();
            if (t != target) {
                Unit.OnUnitTargetOverriddenCallbacks (source, target);
            }
            // The override is replaced whatever its current owner, and the callback fires only
            // when the target unit actually changes.
            overriddenTarget = new Pair<int, Unit> (owner, target);
        }

        /// <summary>
        /// Only the owner that set the override can clear it, and the owner id stays stored after
        /// clearing.
        /// </summary>
        public void RemoveOverriddenTarget(int owner) {
            if (overriddenTarget.first == owner) {
                overriddenTarget.second = null;
            }
        }

        public Unit GetOverridenTarget () {
            return overriddenTarget.second;
        }

        public Unit GetTargetReachOverridenTarget (Unit source) {
            Unit ret = null;

            if (overriddenTarget.first == source.id) {
                ret = overriddenTarget.second;
            }

            return ret;
        }
    }
}
