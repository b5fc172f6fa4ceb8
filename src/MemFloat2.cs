/*
 * Holds a float inside a MemType32 field keyed by MemKeyUINT2, so its storage differs from
 * MemFloat only in that key type.
 */
namespace PrivoTro.DragonFire
{
	using PrivoTro.DragonFire.Mem;
	using System;
	
	public struct MemFloat2 : MemType<float>, MemType
	{
		private MemType32<float, MemKeyUINT2> value;

		public MemFloat2(float value) { this.value = value; }

		/// <summary>
		/// The cast yields the float before formatting it.
		/// </summary>
		string MemType.ValueToString() { return ((float)value).ToString(); }
		Type MemType.GetValueType() { return typeof(float); }

		public float Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public static implicit operator float(MemFloat2 a) { return a.value; }
		public static implicit operator MemFloat2(float value) { return new MemFloat2(value); }
	}
}
