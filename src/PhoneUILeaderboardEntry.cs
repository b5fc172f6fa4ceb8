namespace PrivoTro.DragonFire
{
    /// <summary>
    /// A place of the phone's friends ranking: the rank, the player's name and experience.
    /// </summary>
    public class PhoneUILeaderboardEntry : ScrollListEntry
    {
        public DragonFireText rankText;
        public DragonFireText nameText;
        public DragonFireText experienceText;

        public override void Init(object data = null)
        {
            OnlineLeaderBoardEntry entry = data as OnlineLeaderBoardEntry;
            if (entry != null)
            {
                rankText.Text = entry.rank.ToString();
                nameText.Text = entry.player.name;
                experienceText.Text = entry.playerXP.ToString();
            }
        }
    }
}
