/*
 * Base for triggers fired by a unit touching this object's collider. Awake disables the collider
 * and makes it a trigger, and the StartGame message re-enables it, so no contact counts before the
 * game starts. Subclasses pass the touching object to CheckColliderAndTrigger, which fires once if
 * that object carries a Unit that matches unitType.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[RequireComponent(typeof(Collider))]
	public abstract class ColliderTrigger : LevelTrigger {

		public enum UnitType {
			OnlyHero,
			AllUnits,
			AllUnitsExceptHero
		}

		public Team team;

		public UnitType unitType = UnitType.AllUnits;

		private Collider mCollider;

		protected void CheckColliderAndTrigger (GameObject other) {

			if (!Triggered) {

				// An object without a Unit component never fires, whatever unitType is.
				var unit = other.GetComponent<Unit>();

				switch (unitType) {

				case UnitType.OnlyHero:
					if (unit != null && unit.isHero) {
						Trigger();
					}
					break;
				case UnitType.AllUnitsExceptHero:
					if (unit != null && !unit.isHero) {
						Trigger();
					}
					break;
				case UnitType.AllUnits:
					if (unit != null) {
						Trigger();
					}
					break;
				}

			}

		}

		protected override void Awake () {
			base.Awake();

			mCollider = GetComponent<Collider>();
			mCollider.enabled = false;
			mCollider.isTrigger = true;

			Messenger<int>.AddListener("StartGame", OnGameStart);

		}

		protected override void OnDestroy () {
			base.OnDestroy();
			Messenger<int>.RemoveListener("StartGame", OnGameStart);
		}

		private void OnGameStart(int arg1) {
			mCollider.enabled = true;
		}

	}

}
