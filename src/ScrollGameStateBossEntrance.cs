/*
 * Pauses play for the boss entrance. StateStart takes the local boss-or-hero unit as the hero and
 * any other as the boss, broadcasts both, and waits for the completion message, which pops this
 * state. StateEnd removes the listener and sets the time scale back to 1.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ScrollGameStateBossEntrance : GameState
	{
		private Unit hero;
		private Unit boss;

		public ScrollGameStateBossEntrance(BattleLogic logic) : base(logic)
		{
		}

		public override State CurrentState
		{
			get
			{
				return State.BossEntrance;
			}
		}

		public override void StateStart()
		{
			foreach (var unit in Logic.units.Values)
			{
				if (unit.isBossOrHero)
				{
					if (unit.IsLocal)
					{
						hero = unit;
					}
					else
					{
						boss = unit;
					}
				}
			}

			Messenger<Unit, Unit>.Broadcast("BossEntranceStarted", hero, boss);
			Messenger.AddListener("BossEntranceComplete", EntranceCompleted);
        }

		void EntranceCompleted()
		{
			Logic.PopState();
		}

		public override void StateEnd()
		{
			Messenger.RemoveListener("BossEntranceComplete", EntranceCompleted);
			Time.timeScale = 1f;
		}

		public override void Tick(float delta)
		{
		}
			
		public override bool UnitsWaiting()
		{
			return true;
		}
	}
}
