/*
 * Base for triggers driven by unit events from the battle logic. StartGame subscribes the three
 * abstract handlers to the logic's creation, destruction and kill events, and EndBattle
 * unsubscribes them, so subclasses only see events between those two messages. The condition field
 * tells a subclass which event counts, and team defaults to PlayerB.
 */
namespace PrivoTro.DragonFire {

	public abstract class UnitTriggerBase : LevelTrigger {

		public enum Condition {
			Creation,
			Destruction,
			Killed,
		}

		public Condition condition;
		public Team team = Team.PlayerB;

		protected override void Awake() {
			
			base.Awake();

			Messenger<int>.AddListener("StartGame", OnStart);
			Messenger.AddListener("EndBattle", OnEnd);

		}

		protected override void OnDestroy() {

			base.OnDestroy();

			Messenger<int>.RemoveListener("StartGame", OnStart);
			Messenger.RemoveListener("EndBattle", OnEnd);

		}

		private void OnStart(int id) {

			logic.OnUnitCreation += OnUnitCreation;
			logic.OnUnitDestruction += OnUnitDestruction;
			logic.OnUnitKilled += OnUnitKilled;

		}

		private void OnEnd() {

			logic.OnUnitCreation -= OnUnitCreation;
			logic.OnUnitDestruction -= OnUnitDestruction;
			logic.OnUnitKilled -= OnUnitKilled;

		}


		protected abstract void OnUnitCreation(Unit unit);
		protected abstract void OnUnitDestruction(Unit unit);
		protected abstract void OnUnitKilled(Unit unit);

	}

}
