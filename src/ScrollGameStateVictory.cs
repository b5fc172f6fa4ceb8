/*
 * Runs the end of a scrolling battle. On start it takes the local boss-or-hero unit as hero and a
 * non-local one as boss, and if both exist it announces the boss death and waits for the
 * completion message. After that message, Tick pushes the battle result popup once. The state then
 * waits until the result menu state is gone and a retry answer has arrived, unless the config has
 * a win override, which lets it proceed at once. NextUI then loads the main menu, the loot scene
 * or a retry of the same level.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ScrollGameStateVictory : GameStateFinished
	{
		private Unit hero;
		private Unit boss;

		private bool deathSequenceFinished;
		private bool battleResultsShown;
		private bool? canContinue;

		public ScrollGameStateVictory(ScrollBattleLogic logic) : base(logic) {}
		public override GameState.State CurrentState { get { return State.Finished; } }

		public override void StateStart()
		{
			base.StateStart();

			foreach (Unit u in Logic.units.Values) {
				if(u.isBossOrHero) {
					// Each non-local boss-or-hero unit keeps its corpse; with several, the last
					// one seen becomes the boss.
					if(u.IsLocal)
						hero = u;
					else
					{
						boss = u;
						boss.keepCorpse = true;
					}
				}
			}

			// Without both units no death sequence starts, so deathSequenceFinished stays false
			// and only a win override lets ReadyToProceed pass.
			if(hero != null && boss != null) {
				Messenger.AddListener("BossDeathCompleted", OnDeathSequenceCompleted);
				Messenger<Unit, Unit>.Broadcast("BossDeathStarted", hero, boss);
			}

			Messenger<bool>.AddListener("BattleResultPopupRetry", OnBattleResultClosed);
		}

		public void OnDeathSequenceCompleted()
		{
			// The listener removes itself, so later completion messages no longer reach this
			// state.
			Messenger.RemoveListener("BossDeathCompleted", OnDeathSequenceCompleted);
			deathSequenceFinished = true;
		}

		public override void Tick(float delta)
		{
			base.Tick(delta);

			// battleResultsShown makes the popup push happen only on the first tick after the
			// death sequence ends.
			if (!battleResultsShown && deathSequenceFinished)
			{
				battleResultsShown = true;

				var battleMenu = MenuManager.instance.GetLoadedMenuState<BattleMenuState>();
				battleMenu.PushChild("BattleResultPopup");
			}
		}

		protected override bool ReadyToProceed()
		{
			return SingletonMonoBehaviour<ScrollBattleConfig>.Instance.winOverride != null ||
				(deathSequenceFinished && battleResultsShown && MenuManager.instance.GetMenuStateBySceneName("BattleResultState") == null && canContinue != null);
		}

		protected override void NextUI()
		{
			base.NextUI();

			var resultState = MenuManager.instance.GetMenuStateBySceneName("BattleResultState");
			if (resultState != null)
				resultState.Pop();

			if (battleData.results.victory)
			{
				var levelConfig = LevelConfigs.GetLevel(ClientMetaGame.MetaPlayer.activeBattleData.levelId);
				var metalevel = ClientMetaGame.MetaPlayer.GetLevelData(levelConfig.IntId);

				// A level with zero loot rewards goes straight to the main menu and skips the loot
				// scene.
				if (metalevel.lootRewardCount == 0)
				{
					LevelLoader.LoadMainMenu();
				}
				else
				{
					OnDemandSingletonMonoBehaviour<LootManager>.Instance.SetLevelFromActiveBattleData();
					LevelLoader.LoadScene("LootScene");
				}

				// In episode map, mark the node as completed
				if(MapManager.lastPlayedLevelNode.episodeIndex != -1)
				{
					var id = MapManager.lastPlayedLevelNode.episodeIndex;
					var epId = MapManager.lastPlayedLevelNode.nodeIndex;
					var epData = ClientMetaGame.MetaPlayer.EpisodeNodeMetaData[id];
					epData.nodeData[epId].completed = true;
					
					ScrollGameState.IncrementWinCount(battleData);
					
					OnDemandSingletonMonoBehaviour<Online>.Instance.progressManager.SetSyncEpisode();
				}
			}
			else
			{
				// A loss always reloads the same battle level; the popup's retry answer is not
				// consulted on this path.
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.RetrySingleLevel(0);
				LevelLoader.LoadBattleLevel(ClientMetaGame.MetaPlayer.activeBattleData.levelId, null);
			}

			Messenger<bool>.RemoveListener("BattleResultPopupRetry", OnBattleResultClosed);
		}

		public override bool UnitsWaiting()
		{
			return true;
		}

		private void OnBattleResultClosed(bool canContinue)
		{
			this.canContinue = canContinue;
		}
	}
}
