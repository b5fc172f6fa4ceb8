/*
 * Inspector component that holds a card pack store control def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TACardPackStoreControl : TABehaviour<TutorialCardPackStoreControlDef> {

	}
}
