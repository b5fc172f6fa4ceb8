/*
 * Inspector component that holds the def showing an in-game message.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAIngameMessage : TABehaviour<TutorialIngameMessageDef> {
	}
}
