/*
 * Inspector component that holds an overlay highlight add or remove def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAHighlightAdd : TABehaviour<TutorialHighlightAddDef> {
	}
}
