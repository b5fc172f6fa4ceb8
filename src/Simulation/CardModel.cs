/*
 * Row model for a card. Setting card also builds the display name that the list views show and
 * that CardListView searches.
 */
namespace PrivoTro.DragonFire.Simulation
{
	public class CardModel : Model<CardModel>
	{
		public string cardName
		{
			get;
			protected set;
		}

		private Card _card;
		public Card card
		{
			get { return _card; }
			set
			{
				SetCard(value);
				_card = value;
			}
		}
		
		/// <summary>
		/// This reads card.config, so the card must be non-null. For example, Id 7 without a
		/// character config gives "7" followed by a space and the localized name.
		/// </summary>
		protected virtual void SetCard(Card card)
		{
			CardConfig config = card.config;
			var charName = LocalizationManager.Instance.GetCardNameText(config, false);
			if (config.CharacterConfig != null)
			{
				cardName = string.Format("{0} {1}: {2}", config.Id, config.CharacterConfig.soundBankName, charName);
			}
			else
			{
				cardName = string.Format("{0} {1}", config.Id, charName);
			}
		}
	}
}
