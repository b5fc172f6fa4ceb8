/*
 * Runs a battle stage in two phases. While fromScrollingToBattle is true, the hero scrolls toward
 * the fight, and ScrollBattleLogic.formation reads this flag to keep units in formation. Once
 * canMoveToBattle passes, setup fixes the camera, closes the bounds and prepares the enemy. After
 * that, onBattle checks each tick for a win, a defeat or a missing enemy hero.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{	
	public class ScrollGameStateBattle: ScrollGameState
	{	
		Unit hero = null;
		Player playerA = null;
		Player playerB = null;

		Vector3 playerPositionInBattleField;
		float playerTargetPosX;

		public bool fromScrollingToBattle = false;

		public ScrollGameStateBattle(ScrollBattleLogic logic) : base(logic)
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
				return true;
			}
		}

		public override GameState.State CurrentState
		{
			get {
				return GameState.State.Battle;
			}
		}

		/// <summary>
		/// Takes the last player A hero found and turns on plane collisions for every player A
		/// unit; a hero must exist, since its x is read right after.
		/// </summary>
		public override void StateStart()
		{
			playerA = Logic.GetPlayerForTeam(Team.PlayerA);
			playerB = Logic.GetPlayerForTeam(Team.PlayerB);

			var playerAUnits = Logic.GetCharactersForTeam(Team.PlayerA);

			foreach(Unit unit in playerAUnits){
				if(unit.isHero){
					hero = unit;	
				}
					
				unit.unitBody.enablePlaneCollisions = true;
			}

			playerPositionInBattleField = Logic.Level.GetInitialHeroPosition(Team.PlayerA);
			playerTargetPosX = hero.transform.position.x;

			fromScrollingToBattle = true;
		}

		public override void StateEnd()
		{

		}

		public override void Tick (float delta)
		{
			if (fromScrollingToBattle)
			{
				onScroll();
			}
			else
			{				
				onBattle();
			}
		}

		private void setup()
		{
			Logic.Level.ScrollOffset = SingletonMonoBehaviour<ScrollBattleConfig>.Instance.battleScreenOffset;							

			SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.closedBoundaries = true;

			// For a commander boss, the AI player gets its boss meta player and level preparation
			// only if it has no hero yet, and is then enabled. Otherwise the first player B
			// boss-or-hero unit becomes its hero.
			if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance.bossIsPhoneCommander)
			{
				var aiPlayer = Logic.GetPlayerForTeam(Team.PlayerB) as AIPlayer;
				if (aiPlayer.Hero == null)
				{
					aiPlayer.SetMetaPlayer(Logic.Level.BossMetaPlayer, true);
					aiPlayer.PrepareForLevel();
				}

				aiPlayer.enabled = true;
			}
			else
			{
				var playerBUnits = Logic.GetCharactersForTeam(Team.PlayerB);

				foreach(Unit unit in playerBUnits)
				{
					if (unit.isBossOrHero)
					{
						playerB.Hero = unit;
						break;
					}
				}
			}

			Messenger.Broadcast("StartBattle");
		}

		private void onScroll()
		{
			if (Logic.Level.Finished || hero == null)
			{
				fromScrollingToBattle = false;
				return;
			}

			// The scroll offset tracks how far the hero has moved from its initial battle
			// position.
			Logic.Level.ScrollOffset = hero.transform.position.x - playerPositionInBattleField.x;			

			if (hero != null){
				hero.RunToTarget(GetHeroDestination(), true);
			}


			if (canMoveToBattle()) {
				fromScrollingToBattle = false;

				setup();
			}
		}
		
		Vector3 GetHeroDestination()
		{
			// Commander levels send the hero battleScreenOffset further along x from its initial
			// position. Other levels pin the scroll offset and keep the hero at the x it had when
			// the state started.
			if(SingletonMonoBehaviour<ScrollBattleConfig>.Instance.bossIsPhoneCommander)
			{				
				var destination = playerPositionInBattleField;
				destination.x += SingletonMonoBehaviour<ScrollBattleConfig>.Instance.battleScreenOffset;
				return destination;
			}
			else {	
				Logic.Level.ScrollOffset = SingletonMonoBehaviour<ScrollBattleConfig>.Instance.battleScreenOffset;
				return new Vector3(playerTargetPosX, playerPositionInBattleField.y, playerPositionInBattleField.z);
			}
		}

		bool canMoveToBattle()
		{
			// Commander levels wait until the scroll offset reaches battleScreenOffset; otherwise
			// the battle starts as soon as any player B boss or hero unit exists.
			if(SingletonMonoBehaviour<ScrollBattleConfig>.Instance.bossIsPhoneCommander)
			{				
				return Logic.Level.ScrollOffset >= SingletonMonoBehaviour<ScrollBattleConfig>.Instance.battleScreenOffset;
			}
			else 
			{
				foreach(var unit in Logic.units) 
				{					
					if(unit.Value.team == Team.PlayerB && unit.Value.isBossOrHero) {
						return true;
					}
				}
				return false;
			}
		}

		private void onBattle()
		{
			if (this.hero != null && hero.unlockHeroWalk)
			{
				hero.RunToTarget(GetHeroDestination(), true);
				if (this.hero.HasReachedNextStagePosition())
				{
					this.hero.unlockHeroWalk = false;
				}
			}

			// Level end is checked first, so it takes priority over a dead hero in the same tick;
			// winOverride, when set, chooses between a win and a loss.
			if (Logic.Level.Finished)
			{
				if (SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride.HasValue)
				{
					var result = SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride.Value ? winResult : loseResult;
					Logic.SetResults(result);
				}
				else
				{
					Logic.SetResults(winResult);
				}
				Logic.SwitchState (GameState.State.Finished);
			}
			else if (playerA.Hero == null || !this.hero.alive) {
				this.Logic.SetResults(new BattleResults(Team.PlayerB, this.Logic.LocalTeam, this.Logic.Level, this.Logic.GetPlayerForTeam(Team.PlayerB).Name, false));
				this.Logic.SwitchState(GameState.State.Defeated);
			} 
			else if(playerB.Hero == null) {
				Logic.SwitchState(GameState.State.MovingBattle);
			}
		}

		/// <summary>
		/// Each access builds a new result naming player A as the winner; loseResult does the same
		/// for player B.
		/// </summary>
		public BattleResults winResult
		{
			get
			{
				return new BattleResults(Team.PlayerA, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Team.PlayerA).Name, false);
			}
		}
		public BattleResults loseResult
		{
			get
			{
				return new BattleResults(Team.PlayerB, Logic.LocalTeam, Logic.Level, Logic.GetPlayerForTeam(Team.PlayerB).Name, false);
			}
		}

        BattleAreaBounds bounds
        {
            get
            {
                return SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds; 
            }
        }
	}
}
