/*
 * Inspector component that holds an episode and level progress def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TADebugSetProgress : TABehaviour<TutorialDebugSetProgressDef> {
	}
}
