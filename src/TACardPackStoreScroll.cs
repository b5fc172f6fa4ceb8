/*
 * Inspector component that holds a card pack store scroll def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TACardPackStoreScroll : TABehaviour<TutorialCardPackStoreScrollDef> {

	}
}
