/*
 * Inspector component that holds a card gesture toggle def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TACardGestures : TABehaviour<TutorialCardGesturesDef>
	{
	}
}
