// Stand-in for TextMeshPro's project settings: the default font asset, a blank placeholder made on first use.
using UnityEngine;

namespace TMPro
{
	public class TMP_Settings : ScriptableObject
	{
		private static TMP_FontAsset s_defaultFontAsset;

		public static TMP_FontAsset defaultFontAsset
		{
			get
			{
				if (s_defaultFontAsset == null)
				{
					s_defaultFontAsset = CreateInstance<TMP_FontAsset>();
					s_defaultFontAsset.name = "LiberationSans SDF";
				}
				return s_defaultFontAsset;
			}
		}
	}
}
