/*
 * Tints every Image, TextMeshPro and legacy Text on a GameObject and its active children, either
 * by multiplying each current color by the tint or by replacing it. The component applies its own
 * tint once, multiplied, in Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class Colorizer : MonoBehaviour
	{
		public Color tint;

		public void Apply()
		{
			ApplyTint(gameObject, tint, true);
		}

		public static void ApplyTint(GameObject uiComponent, Color tint, bool multiplyCurrent)
		{
			var images = uiComponent.transform.GetComponentsInChildren<Image>();
			foreach (var image in images)
			{
				if (multiplyCurrent)
				{
					// Multiplication is per channel and compounds: (0.5, 0.5, 0.5, 1) turns white
					// into 0.5 grey, and a second call turns it into 0.25.
					image.color *= tint;
				}
				else
				{
					image.color = tint;
				}
			}
			var textMeshPros = uiComponent.transform.GetComponentsInChildren<TextMeshPro>();
			foreach (var text in textMeshPros)
			{
				if (multiplyCurrent)
				{
					text.color *= tint;
				}
				else
				{
					text.color = tint;
				}
			}
			var texts = uiComponent.transform.GetComponentsInChildren<Text>();
			foreach (var text in texts)
			{
				if (multiplyCurrent)
				{
					text.color *= tint;
				}
				else
				{
					text.color = tint;
				}
			}
		}

		void Start()
		{
			Apply();
		}
	}
}
