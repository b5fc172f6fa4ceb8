/*
 * Fires on units of one team, optionally filtered by card id and tag and always excluding
 * "EnemyEmptyBoss" units, that meet the chosen condition. In Amount mode it counts matching events
 * and fires when the count reaches amount. In AllSpawned mode with a kill or destruction
 * condition, it fires when the affected unit is the last matching unit in the battle logic.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/UnitTrigger")]
	public class UnitTrigger : UnitTriggerBase {

		public enum AmountType {
			Amount,
			AllSpawned,
		}

		public int id;

		public string unitTag;

		public AmountType amountType;

		public int amount = 1;

		private int mAmount;

		protected override void OnUnitCreation(Unit unit) {
			
			if (unit.team != team) {
				return;
			}

			// An id of 0 or less turns off the card-id filter.
			if (id > 0 && unit.card.config.Id != id) {
				return;
			}

			if (!string.IsNullOrEmpty(unitTag) && !unit.HasTag(unitTag)) {
				return;
			}
			if (unit.HasTag("EnemyEmptyBoss"))
			{
				return;
			}

			if (condition != Condition.Creation) {

				if (amountType == AmountType.AllSpawned) {
					// A newly created matching unit clears Triggered, so an AllSpawned trigger can
					// fire again once the new units are gone.
					Triggered = false;
				}

				return;
			}

			mAmount++;
			if (mAmount >= amount) {
				Trigger();
			}
			
		}

		protected override void OnUnitDestruction(Unit unit) {
			if (condition == Condition.Destruction) {
				HandleKillDestruction(unit);
			}
		}

		protected override void OnUnitKilled(Unit unit) {
			if (condition == Condition.Killed) {
				HandleKillDestruction(unit);
			}
		}

		private void HandleKillDestruction(Unit unit) {

			if (unit.team != team) {
				return;
			}

			if (id > 0 && unit.card.config.Id != id) {
				return;
			}

			if (!string.IsNullOrEmpty(unitTag) && !unit.HasTag(unitTag)) {
				return;
			}
			if (unit.HasTag("EnemyEmptyBoss"))
			{
				return;
			}

			if (amountType == AmountType.Amount) {
				mAmount++;
				if (mAmount >= amount) {
					Trigger();
				}
			} else {

				foreach(var u in logic.units.Values) {

					if (u.team != team) {
						continue;
					}

					if (id > 0 && u.card.config.Id != id) {
						continue;
					}

					if (!string.IsNullOrEmpty(unitTag) && !u.HasTag(unitTag)) {
						continue;
					}

					if (u.HasTag("EnemyEmptyBoss")) {
						continue;
					}

					// Any other matching unit still present means not all matching units are gone
					// yet.
					if (u != unit) {
						return;
					}

				}

				Trigger();

			}
		}

	}

}
