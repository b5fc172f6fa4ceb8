/*
 * Holds an int inside a MemType32 field keyed by MemKeyUINT2; the property and both implicit
 * operators pass the number through that field.
 */
namespace PrivoTro.DragonFire
{
	using PrivoTro.DragonFire.Mem;
	using System;
	
	public struct MemInt2 : MemType<int>, MemType
	{
		private MemType32<int, MemKeyUINT2> value;
		
		public MemInt2(int value) { this.value = value; }

		/// <summary>
		/// Casting first formats the int, not the field.
		/// </summary>
		string MemType.ValueToString() { return ((int)value).ToString(); }
		Type MemType.GetValueType() { return typeof(int); }

		public int Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public static implicit operator int(MemInt2 a) { return a.value; }
		public static implicit operator MemInt2(int value) { return new MemInt2(value); }
	}
}
