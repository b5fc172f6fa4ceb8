/*
 * Pairs a regular and an italic font asset for one weight, serializable so Unity can store it.
 */
using System;

namespace TMPro
{
	[Serializable]
	public struct TMP_FontWeights
	{
		public TMP_FontAsset regularTypeface;

		public TMP_FontAsset italicTypeface;
	}
}
