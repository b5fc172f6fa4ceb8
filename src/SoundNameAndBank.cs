/*
 * Pairs a sound name with its bank name; [Serializable] lets Unity store it in serialized fields.
 */
using System;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public struct SoundNameAndBank
	{
		public string soundName;

		public string soundBankName;
	}
}
