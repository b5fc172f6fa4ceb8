/*
 * Marks a deck slot as selectable exactly when the active deck contains its card.
 */
namespace PrivoTro.DragonFire
{
    public class DeckCardSlot : CardSlot
    {
        public override void SetCardUI(Card card, CardConfig config)
        {
            base.SetCardUI(card, config);
            SetSelectable(DeckBuilder.ActiveDeckContains(this.card));
        }
    }
}
