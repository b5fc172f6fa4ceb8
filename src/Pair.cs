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
	}
}
