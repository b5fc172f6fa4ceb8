namespace TMPro
{
	/// <summary>
	/// The indices share the character list's numbering, and the three floats give the page's
	/// vertical metrics.
	/// </summary>
	public struct TMP_PageInfo
	{
		/// <summary>
		/// First character index of the given page (includes hidden & non-rendered characters).
		/// </summary>
		public int firstCharacterIndex;

		/// <summary>
		/// Last character index of the given page (includes hidden & non-rendered characters).
		/// </summary>
		public int lastCharacterIndex;

		/// <summary>
		/// Ascender line of the given page
		/// </summary>
		public float ascender;

		/// <summary>
		/// Base line of the given page 
		/// </summary>
		public float baseLine;

		/// <summary>
		/// Descender line of the given page
		/// </summary>
		public float descender;
	}
}
