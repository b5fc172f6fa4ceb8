/*
 * Holds an int inside a MemType32 field keyed by MemKeyUINT1, the field type MemFloat uses with
 * float; the property converts through it.
 */
namespace PrivoTro.DragonFire
{
	using PrivoTro.DragonFire.Mem;
	using System;
	
	public struct MemInt : MemType<int>, MemType
	{
		private MemType32<int, MemKeyUINT1> value;

		public MemInt(int value) { this.value = value; }

		/// <summary>
		/// Formats the converted int.
		/// </summary>
		string MemType.ValueToString() { return ((int)value).ToString(); }
		Type MemType.GetValueType() { return typeof(int); }

		public int Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public static implicit operator int(MemInt a) { return a.value; }
		public static implicit operator MemInt(int value) { return new MemInt(value); }
	}
}
