/*
 * DiscardPile is a CardList for one player and adds no behaviour.
 */
namespace PrivoTro.DragonFire
{
    public class DiscardPile : CardList
    {

        public DiscardPile(Player player) : base(player)
        {
        }
    }
}
