/*
 * Fires when a hero unit of the configured team reaches the unit event chosen by condition,
 * ignoring units tagged "EnemyEmptyBoss". Each callback checks its own condition, so only one of
 * the three ever calls HandleTrigger.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/HeroKilledTrigger")]
	public class HeroKilledTrigger : UnitTriggerBase {

		protected override void OnUnitCreation(Unit unit) {
			if (condition == Condition.Creation) {
				HandleTrigger(unit);
			}
		}

		protected override void OnUnitDestruction(Unit unit) {
			if (condition == Condition.Destruction) {
				HandleTrigger(unit);
			}
		}

		protected override void OnUnitKilled(Unit unit) {
			if (condition == Condition.Killed) {
				HandleTrigger(unit);
			}
		}

		private void HandleTrigger(Unit unit) {

			if (unit.team == team && unit.isHero && !unit.HasTag ("EnemyEmptyBoss")) {
				Trigger();
			}

		}

	}

}
