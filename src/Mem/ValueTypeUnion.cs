using System;
using System.Runtime.CompilerServices;

namespace PrivoTro.DragonFire.Mem
{
	public static class ValueTypeUnion
	{
		/// <summary>
		/// This writes the value field of the union and reads the bits field back.
		/// </summary>
		public static U GetBits<U, T>(T value)
			where U : struct
			where T : struct
		{
			return Overlap<T, U>(value);
		}

		/// <summary>
		/// This is the reverse of GetBits: it writes the bits and reads them back as T.
		/// </summary>
		public static T GetValue<U, T>(U bits)
			where U : struct
			where T : struct
		{
			return Overlap<U, T>(bits);
		}

		/// <summary>
		/// The union's overlapping bytes, copied: this runtime loads no generic type with explicit layout.
		/// </summary>
		private static R Overlap<S, R>(S source)
		{
			R result = default(R);
			Unsafe.CopyBlockUnaligned(ref Unsafe.As<R, byte>(ref result), ref Unsafe.As<S, byte>(ref source), (uint)Math.Min(Unsafe.SizeOf<S>(), Unsafe.SizeOf<R>()));
			return result;
		}
	}
}
