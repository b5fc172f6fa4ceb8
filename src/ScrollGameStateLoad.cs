/*
 * Loading state for a scroll level that creates no player B hero. When it ends, it records a level
 * start, disables the AI and removes every player B unit with the empty-boss tag. It then sets the
 * camera from the hero's position and hands over to the moving battle.
 */
using System.Linq;

namespace PrivoTro.DragonFire
{	
	public class ScrollGameStateLoad: GameStateStarting
	{		
		public const string EnemyEmptyBossTag = "EnemyEmptyBoss";

		public ScrollGameStateLoad(ScrollBattleLogic logic) : base(logic)
		{
		}

		protected override bool CreateHeroForPlayerB
		{
			get
			{
				return false;
			}
		}

		public override void StateEnd()
		{
			base.StateEnd();
			if (ScrollGameState.IncrementLevelStartedCount())
			{
				OnDemandSingletonMonoBehaviour<Online>.Instance.progressManager.SetSyncEpisode();
			}

			{
				var player = Logic.GetPlayerForTeam (Team.PlayerB);
				if (player as AIPlayer != null) {
					(player as AIPlayer).enabled = false;
				}
				
				// The loop runs over a ToList copy, so it is unaffected if DestroyUnit changes the
				// team's collection.
				foreach (var unit in Logic.GetCharactersForTeam(Team.PlayerB).ToList())
				{					
					unit.AddTag(EnemyEmptyBossTag);
					Logic.DestroyUnit(unit);
				}
			}

			var hero = Logic.GetPlayerForTeam (Team.PlayerA).Hero;
			// The scroll offset sits playerACameraOffset below the hero's x and is applied to both
			// the level and the area bounds.
			float offset = hero.transform.position.x - SingletonMonoBehaviour<ScrollBattleConfig>.Instance.playerACameraOffset;
			
			Logic.Level.ScrollOffset = offset;			
			SingletonMonoBehaviour<BattleAreaBounds>.Instance.SetCameraPosition (offset);
		}
		
		protected override State NextState ()
		{
			return State.MovingBattle;
		}
	}
}
