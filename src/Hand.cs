namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The cards a player can play now. Dealing adds cards only while the hand is below HandSize.
	/// </summary>
	public class Hand : CardList
	{
		public Hand(Player player) : base(player)
		{
		}

		public virtual int HandSize
		{
			get { return PlayerConfig.HandSize; }
		}

		public override void Add(int cardId)
		{
			Add(cardId, true);
		}

		/// <summary>
		/// With limitToHandSize false the card goes in even when the hand is full, as when a card
		/// is forced into it.
		/// </summary>
		public void Add(int cardId, bool limitToHandSize)
		{
			if (limitToHandSize && cards.Count >= HandSize)
			{
				return;
			}
			base.Add(cardId);
		}
	}
}
