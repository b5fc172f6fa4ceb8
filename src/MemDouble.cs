/*
 * Holds a double inside a MemType64 field keyed by MemKeyULONG1, and every read and write converts
 * through that field.
 */
namespace PrivoTro.DragonFire
{
	using PrivoTro.DragonFire.Mem;
	using System;

	public struct MemDouble : MemType<double>, MemType
	{
		private MemType64<double, MemKeyULONG1> value;

		public MemDouble(double value) { this.value = value; }

		/// <summary>
		/// Converting first formats the number, not the field.
		/// </summary>
		string MemType.ValueToString() { return ((double)value).ToString(); }
		Type MemType.GetValueType() { return typeof(double); }

		public double Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public static implicit operator double(MemDouble a) { return a.value; }
		public static implicit operator MemDouble(double value) { return new MemDouble(value); }
	}
}
