namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Nothing runs while paused: neither players, powers nor the game clock.
    /// </summary>
    public class GameStatePaused : GameState
    {
        public GameStatePaused(BattleLogic logic) : base(logic)
        {
        }

        public override State CurrentState
        {
            get { return State.Paused; }
        }

        public override void StateStart()
        {
        }

        public override void StateEnd()
        {
        }

        public override void Tick(float delta)
        {
        }

        public override bool UnitsWaiting()
        {
            return false;
        }
    }
}
