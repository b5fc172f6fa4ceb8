/*
 * Handles the advance after an enemy wave: surviving enemies get high hit points and flee while
 * the scroll offset follows the hero. Each tick it first checks for defeat or level end. It then
 * removes fleeing units once they pass the right bound, and switches to the moving battle when
 * none remain inside.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ScrollGameStateAdvance : ScrollGameState
	{
		Unit _hero = null;

		public float runAwaySpeed = 3f;

		List<Unit> runAwayUnits = new List<Unit> ();

		public ScrollGameStateAdvance(ScrollBattleLogic logic) : base(logic)
		{

		}

		public override bool TickGame
		{
			get {
				return true;
			}
		}

		public override bool TickGameTime
		{
			get {
				return false;
			}
		}

		public override GameState.State CurrentState
		{
			get {
				return GameState.State.AdvanceLevel;
			}
		}

		private Unit hero
		{
			get
			{
				if (_hero == null)
				{
					_hero = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Hero;
				}
				return _hero;
			}
		}

		public override void StateStart()
		{			
			// Each living enemy gets 10000 hit points, runs away with plane collisions off and is
			// tracked in runAwayUnits; the hero may walk again, and the battle area boundaries are
			// opened.
			runAwayUnits.Clear ();

			foreach (var unit in SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units.Values) 
			{
				if (unit.team == SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.OpponentPlayer.Team && unit.alive) 
				{		
					unit.SetPropertyValue(Unit.Property.HitPoints, 10000);

					unit.RunAway();
					unit.unitBody.kinematic = false;
					unit.unitBody.totem = false;
					unit.ScrollLevelMaxSpeed (runAwaySpeed);
					unit.unitBody.enablePlaneCollisions = false;

					unit.SetState (Unit.State.RunAway, false);

					runAwayUnits.Add (unit);				
				}
				if (unit.isHero)
				{	
					unit.unlockHeroWalk = true;
				}
			}

			SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.closedBoundaries = false;
		}

		public override void StateEnd()
		{

		}

		public override void Tick (float delta)
		{		
			if (hero == null || !hero.alive)
			{
				this.Logic.SetResults(new BattleResults(Team.PlayerB, this.Logic.LocalTeam, this.Logic.Level, this.Logic.GetPlayerForTeam(Team.PlayerB).Name, false));
				this.Logic.SwitchState(GameState.State.Defeated);
				return;
			}
			else if(!Logic.Level.Finished)
			{
				// The scroll offset trails the hero's x by playerACameraOffset.
				Logic.Level.ScrollOffset = hero.transform.position.x - SingletonMonoBehaviour<ScrollBattleConfig>.Instance.playerACameraOffset;                
			}
			else
			{
				this.Logic.SetResults(new BattleResults(Team.PlayerA, this.Logic.LocalTeam, this.Logic.Level, this.Logic.GetPlayerForTeam(Team.PlayerA).Name, false));
				this.Logic.SwitchState(GameState.State.Finished);
				return;
			}

			// This stays false only when no fleeing unit is still inside the right bound plus a
			// margin of 2. The state switches above return, so this loop does not run on the
			// same tick.
			bool destroy = false;
			for (int i = 0; i < runAwayUnits.Count; i++)
			{				
				var unit = runAwayUnits[i];
				if (unit != null)
				{
					// A living unit still short of the right bound plus 2 keeps running. Past that
					// point, a living unit is killed, hidden and destroyed, and a dead one is
					// placed exactly at bound plus 2.
					if (unit.position.x - 2 < SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.GetDynamicBattleAreaBounds(unit.position.z).y && unit.alive)
					{
						destroy = true;
						unit.RunAway ();
					} else
					{		
						if (unit.alive)
						{
							var mgo = unit.GetOrAddComponent<MuteGameObject>();
							unit.InstantKill();
							unit.HideBody(true);
							unit.handler.HandleDestroy();
						} else
						{
							Vector3 position = unit.transform.position;
							position.x = SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.GetDynamicBattleAreaBounds(unit.position.z).y + 2f;
							unit.transform.position = position;
						}
					}
				}
			}

			if (!destroy)
			{
				// Kills any tracked unit still alive, then clears the list so the next advance
				// starts empty.
				for (int i = 0; i < runAwayUnits.Count; i++)
				{
					var unit = runAwayUnits[i];
					if (unit != null && unit.alive)
					{
						var mgo = unit.GetOrAddComponent<MuteGameObject>();
						unit.InstantKill();
						unit.HideBody(true);
						unit.handler.HandleDestroy();
					}
				}

				runAwayUnits.Clear ();

				Logic.SwitchState (GameState.State.MovingBattle);
			} 
		}
	}
}
