/*
 * Inspector component that holds the def forcing cards into the hand.
 */
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	public class TAForceCardIntoHand : TABehaviour<TutorialForceCardIntoHandDef> {
	}
}
