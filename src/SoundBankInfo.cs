/*
 * Holds one sound bank's name, id, size, in-memory pointer, missing flag and unload timestamp as a
 * plain mutable struct.
 */
using System;

namespace PrivoTro.DragonFire
{
	public struct SoundBankInfo
	{
		public string name;

		public bool missing;

		public IntPtr inMemoryBankPtr;

		public uint id;

		public uint bankSize;

		public float unloadingTimeStamp;
	}
}
