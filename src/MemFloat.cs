/*
 * Holds a float inside a MemType32 field keyed by MemKeyUINT1, and the property and both implicit
 * operators convert through that field.
 */
namespace PrivoTro.DragonFire
{
	using PrivoTro.DragonFire.Mem;
	using System;
	
	public struct MemFloat : MemType<float>, MemType
	{
		private MemType32<float, MemKeyUINT1> value;

		public MemFloat(float value) { this.value = value; }

		/// <summary>
		/// The cast yields the float before it is formatted.
		/// </summary>
		string MemType.ValueToString() { return ((float)value).ToString(); }
		Type MemType.GetValueType() { return typeof(float); }

		public float Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public static implicit operator float(MemFloat a) { return a.value; }
		public static implicit operator MemFloat(float value) { return new MemFloat(value); }
	}
}
