/*
 * Declares a non-generic interface for string and type reporting, and a generic one with a
 * read-write struct Value.
 */
using System;

namespace PrivoTro.DragonFire
{
	public interface MemType
	{
		string ValueToString();
		Type GetValueType();
	}

	public interface MemType<T> where T : struct
	{
		T Value
		{
			get;
			set;
		}
	}
}
