namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The battle phase of a PvP match against a local opponent: the PvP rules decided on this
    /// device alone, with no network messages.
    /// </summary>
    public class LocalPvpGameStateBattle : PVPGameStateBattle
    {
        public LocalPvpGameStateBattle(BattleLogic logic) : base(logic)
        {
        }
    }
}
