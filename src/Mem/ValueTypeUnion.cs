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
			return new ValueTypeUnion<U, T>() { value = value }.bits;
		}

		/// <summary>
		/// This is the reverse of GetBits: it writes the bits and reads them back as T.
		/// </summary>
		public static T GetValue<U, T>(U bits)
			where U : struct
			where T : struct
		{
			return new ValueTypeUnion<U, T>() { bits = bits }.value;
		}
	}
}
