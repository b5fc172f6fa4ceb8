/*
 * Inspector component that holds a board game store control def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TABoardGameStoreControl : TABehaviour<TutorialBoardGameStoreControlDef> {

	}
}
