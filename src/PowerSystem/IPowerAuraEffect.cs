/*
 * Lets an implementer report through IsAura whether it is an aura.
 */
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
	public interface IPowerAuraEffect
	{
		bool IsAura();
	}
}
