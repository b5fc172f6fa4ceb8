/*
 * Pairs a card with one of its stats for a single stat row.
 */
namespace PrivoTro.DragonFire.Simulation
{
	public class CardStatModel : Model<CardStatModel>
	{
		public Card card;
		public CardStat stat;
	}
}
