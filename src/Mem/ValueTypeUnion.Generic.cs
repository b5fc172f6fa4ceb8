/*
 * Overlays two struct types at offset zero, so writing one field makes the same bytes readable as
 * the other type.
 */
using System.Runtime.InteropServices;

namespace PrivoTro.DragonFire.Mem
{
	[StructLayout(LayoutKind.Explicit)]
	public struct ValueTypeUnion<U, T> where U : struct where T : struct
	{
		[FieldOffset(0)]
		public U bits;

		[FieldOffset(0)]
		public T value;
	}
}
