namespace PrivoTro
{
	/// <summary>
	/// Two values kept together. A value type, so default(Pair) is usable and copies are
	/// independent.
	/// </summary>
	public struct Pair<A, B>
	{
		public A first;
		public B second;

		public Pair(A first, B second)
		{
			this.first = first;
			this.second = second;
		}

		public static bool operator ==(Pair<A, B> a, Pair<A, B> b)
		{
			return System.Collections.Generic.EqualityComparer<A>.Default.Equals(a.first, b.first)
				&& System.Collections.Generic.EqualityComparer<B>.Default.Equals(a.second, b.second);
		}

		public static bool operator !=(Pair<A, B> a, Pair<A, B> b)
		{
			return !(a == b);
		}
	}
}
