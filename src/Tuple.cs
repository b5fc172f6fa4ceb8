/*
 * Provides mutable two- and three-element tuples with value equality, plus a static Create helper
 * that lets the compiler infer their type arguments. Equality compares each field in turn through
 * EqualityComparer<T>.Default. Equals and != both go through the == operator, so all comparisons
 * share one rule. Hash codes XOR the field hashes, so equal tuples hash alike.
 */
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public static class Tuple
	{
		public static Tuple<FirstType, SecondType> Create<FirstType, SecondType>(FirstType first, SecondType second)
		{
			return new Tuple<FirstType, SecondType>(first, second);
		}
	
		public static Tuple<FirstType, SecondType, ThirdType> Create<FirstType, SecondType, ThirdType>(FirstType first, SecondType second, ThirdType third)
		{
			return new Tuple<FirstType, SecondType, ThirdType>(first, second, third);
		}
	}

	public class Tuple<FirstType, SecondType>
	{
		/// <summary>
		/// Fields are public and writable; changing one while the tuple is a dictionary or set key
		/// changes its hash and equality.
		/// </summary>
		public FirstType first;
		public SecondType second;

		public Tuple(FirstType first, SecondType second)
		{
			this.first = first;
			this.second = second;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			// The runtime types must match exactly, so an instance of a derived type never equals
			// a base instance here.
			if (obj.GetType() != GetType())
				return false;

			var other = (Tuple<FirstType, SecondType>)obj;
			return other == this;
		}

		public override int GetHashCode()
		{
			int hash0 = first.GetHashCode();
			int hash1 = second.GetHashCode();

			// XOR of the field hashes: fields hashing to 3 and 5 give 6. When both field types are
			// the same, swapped values give the same hash, and equal fields always give 0.
			int hash = hash0 ^ hash1;
			return hash;
		}

		/// <summary>
		/// The default comparer handles null fields without throwing and uses IEquatable&lt;T&gt;
		/// when the type provides it.
		/// </summary>
		static bool Compare<T>(T x, T y)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			var result = comparer.Equals(x, y);
			return result;
		}

		public static bool operator == (Tuple<FirstType, SecondType> a, Tuple<FirstType, SecondType> b)
		{
			// Catches both the same-instance case and the case where both sides are null.
			if (ReferenceEquals(a, b))
				return true;
			// Casting to object makes these null tests use reference comparison rather than
			// calling this operator again.
			if ((object)a == null || (object)b == null)
				return false;

			return Compare(a.first, b.first) && Compare(a.second, b.second);
		}

		public static bool operator != (Tuple<FirstType, SecondType> a, Tuple<FirstType, SecondType> b)
		{
			return !(a == b);
		}
	}

	public class Tuple<FirstType, SecondType, ThirdType>
	{
		public FirstType first;
		public SecondType second;
		public ThirdType third;

		public Tuple(FirstType first, SecondType second, ThirdType third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			// Unlike the two-element Equals, "as" also accepts instances of derived types.
			var other = obj as Tuple<FirstType, SecondType, ThirdType>;
			if ((object)other == null)
				return false;

			return other == this;
		}

		public override int GetHashCode()
		{
			int hash0 = first.GetHashCode();
			int hash1 = second.GetHashCode();
			int hash2 = third.GetHashCode();

			int hash = hash0 ^ hash1 ^ hash2;
			return hash;
		}

		static bool Compare<T>(T x, T y)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			var result = comparer.Equals(x, y);
			return result;
		}

		public static bool operator == (Tuple<FirstType, SecondType, ThirdType> a, Tuple<FirstType, SecondType, ThirdType> b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if ((object)a == null || (object)b == null)
				return false;

			return Compare(a.first, b.first) && Compare(a.second, b.second) && Compare(a.third, b.third);
		}

		public static bool operator != (Tuple<FirstType, SecondType, ThirdType> a, Tuple<FirstType, SecondType, ThirdType> b)
		{
			return !(a == b);
		}
	}
}
