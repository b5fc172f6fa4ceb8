/*
 * Per-card state shared by every sticker grid cell: the card, the slots currently available, and
 * the owning list view.
 */
using System.Collections.Generic;
using PrivoTro.DragonFire.TechTreeSystem;
namespace PrivoTro.DragonFire.Simulation
{
    public class CardStickerModel : Model<CardStickerModel>
    {
	    public Card card;
	    public HashSet<TechSlotConfig> stickerAvailableList;
	    public TechTreeStickerListView stickerListView;
    }
}
