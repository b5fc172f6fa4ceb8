/*
 * Holds a float inside a MemType32 field keyed by MemKeyUINT2, the same field type MemFloat2 uses;
 * reads and writes convert through it.
 */
namespace PrivoTro.DragonFire
{
	using PrivoTro.DragonFire.Mem;
	using System;
	
	public struct MemFloat3 : MemType<float>, MemType
	{
		private MemType32<float, MemKeyUINT2> value;

		public MemFloat3(float value) { this.value = value; }

		string MemType.ValueToString() { return ((float)value).ToString(); }
		Type MemType.GetValueType() { return typeof(float); }

		public float Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public static implicit operator float(MemFloat3 a) { return a.value; }
		/// <summary>
		/// Builds through the constructor, so the field conversion runs.
		/// </summary>
		public static implicit operator MemFloat3(float value) { return new MemFloat3(value); }
	}
}
