/*
 * Makes its button interactable only while the active deck is not full.
 */
namespace PrivoTro.DragonFire
{
  public class DeckBuilderAutoFillButtonState : DeckBuilderButtonState
  {
    protected override bool IsInteractable()
    {
      return !DeckBuilder.isDeckFull;
    }
  }
}
