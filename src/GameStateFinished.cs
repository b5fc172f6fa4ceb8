namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The battle is over. On entry the result is announced and sent to the backend; once
    /// ReadyToProceed holds, NextUI runs once to show what follows.
    /// </summary>
    public class GameStateFinished : GameState
    {
        private bool nextUIShown;

        public GameStateFinished(BattleLogic logic) : base(logic)
        {
        }

        public override State CurrentState
        {
            get { return State.Finished; }
        }

        public override void StateStart()
        {
            nextUIShown = false;

            BattleResults results = battleData.results;
            BattleField.Instance.handler.OnGameEnd(results);
            Messenger.Broadcast("EndBattle");
            if (results != null)
            {
                Messenger<bool>.Broadcast("OnBattleResult", results.victory);
            }

            OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.FinishBattle();
        }

        public override void StateEnd()
        {
        }

        public override void Tick(float delta)
        {
            if (!nextUIShown && ReadyToProceed())
            {
                nextUIShown = true;
                NextUI();
            }
        }

        public override bool UnitsWaiting()
        {
            return false;
        }

        /// <summary>
        /// Waits until the backend has answered the finish request; without a session that is at
        /// once.
        /// </summary>
        protected virtual bool ReadyToProceed()
        {
            return OnDemandSingletonMonoBehaviour<Online>.Instance.battleManager.GetState() != OnlineBattleManager.BattleState.None;
        }

        protected virtual void NextUI()
        {
        }
    }
}
