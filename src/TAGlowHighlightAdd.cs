/*
 * Inspector component that holds a glow highlight add or remove def.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAGlowHighlightAdd : TABehaviour<TutorialGlowHighlightAddDef> {
	}
}
