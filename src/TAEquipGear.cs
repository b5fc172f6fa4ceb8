/*
 * Inspector component that holds the def equipping one gear item.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAEquipGear : TABehaviour<TutorialEquipGearDef> {
		
	}
}
