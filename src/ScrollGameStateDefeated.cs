
/*
 * Plays the defeat sequence, then shows the result popup and sends the player to the map or a
 * retry. StateStart finds the hero and boss, keeps the boss corpse, and listens for the retry
 * choice and the end of the sequence. Tick opens the popup once the sequence is over and the
 * camera has stopped focusing. ReadyToProceed waits for the result state to close and a choice to
 * arrive.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ScrollGameStateDefeated : GameStateFinished
	{
		Unit hero;
		Unit boss;

		bool battleResultsShown = false;
		bool? retry;
		bool defeatSequenceFinished = false;

		public ScrollGameStateDefeated(ScrollBattleLogic logic) : base(logic)
		{

		}

		public override State CurrentState
		{
			get { return State.Defeated; }
		}

		public override void StateStart()
		{
			base.StateStart();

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
						boss.keepCorpse = true;
					}
				}
			}

			Messenger<bool>.AddListener("BattleResultPopupRetry", OnBattleResultClosed);
			Messenger<Unit, Unit>.Broadcast("PlayerDefeatStarted", hero, boss);
			Messenger.AddListener("PlayerDefeatCompleted", OnDefeatSequenceCompleted);
		}

		void OnDefeatSequenceCompleted()
		{
			Messenger.RemoveListener("PlayerDefeatCompleted", OnDefeatSequenceCompleted);

			defeatSequenceFinished = true;
		}

		public override void Tick(float delta)
		{
			base.Tick(delta);

			// battleResultsShown ensures the popup is opened only once.
			if (!battleResultsShown && !RunningSlowdown() && defeatSequenceFinished)
			{
				battleResultsShown = true;
				var battleMenuState = MenuManager.instance.GetLoadedMenuState<BattleMenuState>();
				battleMenuState.PushChild("BattleResultPopup");
			}
		}

		bool RunningSlowdown()
		{
			return CameraFocus.currentlyFocusing;
		}

		protected override bool ReadyToProceed()
		{
			return base.ReadyToProceed() && battleResultsShown && MenuManager.instance.GetMenuStateBySceneName("BattleResultState") == null && retry != null;
		}

		protected override void NextUI()
		{
			base.NextUI();

			var battleResultState = MenuManager.instance.GetMenuStateBySceneName("BattleResultState");
			if (battleResultState != null)
			{
				battleResultState.Pop();
			}

			// The defeat count is raised on every defeat; a true return asks for the episode to be
			// synced.
			if (ScrollGameState.IncrementLevelDefeatedCount(battleData))
			{
				OnDemandSingletonMonoBehaviour<Online>.Instance.progressManager.SetSyncEpisode();
			}

			// Only an explicit false goes to the map; true or no answer retries the same level
			// after the session's retry step.
			if ((retry ?? true) == false)
			{
				LevelLoader.LoadScene("MapScene");
			}
			else
			{
				OnDemandSingletonMonoBehaviour<GameManagers>.Instance.sessionData.RetrySingleLevel();
				LevelLoader.LoadBattleLevel(ClientMetaGame.MetaPlayer.activeBattleData.levelId);
			}
	
			Messenger<bool>.RemoveListener("BattleResultPopupRetry", OnBattleResultClosed);
		}

		void OnBattleResultClosed(bool retry)
		{
			this.retry = retry;
		}
	}
}
