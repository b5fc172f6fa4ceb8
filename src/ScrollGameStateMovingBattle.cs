/*
 * Drives the scrolling phase of a battle. On start it finds the team A hero, lets it walk and
 * opens the battle area's boundaries. Each tick then either ends the battle or moves the scroll to
 * follow the hero. It is a defeat when the player has no hero or the hero is dead. Once the level
 * reports finished, results come from the config's win override if one is set, or else count as a
 * win, and the state switches to Finished. StateStart must run before Tick, since Tick reads the
 * player and hero it stores.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class ScrollGameStateMovingBattle : ScrollGameState 
	{
		Unit hero;
		Player playerA;

		public ScrollGameStateMovingBattle(ScrollBattleLogic logic) : base(logic) {}
		public override GameState.State CurrentState { get { return State.MovingBattle; } }

		public override bool TickGame { get { return true; } }
		public override bool TickGameTime { get { return true; } }

		public override void StateStart()
		{
			playerA = Logic.GetPlayerForTeam(Team.PlayerA);

			foreach (Unit u in Logic.GetCharactersForTeam(Team.PlayerA))
				if (u.isHero)
					hero = u;

			// This needs a team A unit with isHero set; if there are several, the last one found
			// is kept.
			hero.unlockHeroWalk = true;
			
			SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.closedBoundaries = false;
		}

		public override void StateEnd()
		{
		}

		public override void Tick(float delta)
		{
			if (playerA.Hero == null || !hero.alive)
			{
				Logic.SetResults(loseResult);
				Logic.SwitchState(State.Defeated);
			}
			else if (!Logic.Level.Finished)
			{
				// Example: with the hero at x = 20 and playerACameraOffset 5, ScrollOffset becomes
				// 15, so the view stays a fixed distance behind the hero.
				Logic.Level.ScrollOffset = hero.transform.position.x - SingletonMonoBehaviour<ScrollBattleConfig>.Instance.playerACameraOffset;

				KillIfOutsideBounds();
			}
			else
			{
				if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride != null)
				{
					// winOverride is a nullable bool: true forces a win result and false a loss,
					// whatever the level outcome.
					BattleResults results = (SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride.Value) ? winResult : loseResult;
					Logic.SetResults(results);
				}
				else
				{
					Logic.SetResults(winResult);
				}

				Logic.SwitchState(State.Finished);
			}
		}

		/// <summary>
		/// Both properties build a new BattleResults on each read, naming the winning team and that
		/// team's player name.
		/// </summary>
		public BattleResults winResult
		{
			get { return new BattleResults(Team.PlayerA, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Team.PlayerA).Name); }
		}
		public BattleResults loseResult
		{
			get { return new BattleResults(Team.PlayerB, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Team.PlayerB).Name); }
		}

		void KillIfOutsideBounds()
		{
			foreach (Unit u in Logic.GetCharactersForTeam(Team.PlayerA))
			{
				if (u == null) continue;

				// Only totems are removed, and only once they are ready to play, off screen and
				// grounded; other units outside the screen are left alone.
				if (u.isTotem)
				{
					if (u.isReadyToPlay && u.isOutOfScreen && u.grounded)
					{
						// Mute the totem death, we don't want it in victory sequence
						u.GetOrAddComponent<MuteGameObject>();
						u.InstantKill();
					}
				}
			}
		}

		BattleAreaBounds bounds { get { return SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds; } }
	}
}
