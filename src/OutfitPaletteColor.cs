/*
 * One swatch in the outfit color palette. Setup binds a ColorConfig and the listener that handles
 * presses. SetSelected shows or hides the selection frame and glow, either instantly or with
 * tweens, and OnPress forwards presses of unlocked colors to the listener.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
	public class OutfitPaletteColor : MonoBehaviour {
		public Image glowImage;
		public Image colorImage;
		public GameObject lockIcon;
		public Image frame;

		private IPaletteListener palette;
		private List<Tween> runningTweens = new List<Tween>();

		public ColorConfig color { get; private set; }
		
		public void Setup(IPaletteListener handler, ColorConfig config, bool selected) {
			palette = handler;
			color = config;

			glowImage.color = Color.clear;
			colorImage.color = color.color;
			lockIcon.SetActive(color.locked);
			frame.gameObject.SetActive(selected);
			frame.color = Color.white;
		}

		public void SetSelected(bool select, bool animate = true) {
			// Tweens from an earlier call are killed first, so a new state never competes with an
			// animation that is still running.
			runningTweens.ForEach(t => t.Kill());
			runningTweens.Clear();
			
			if (!animate) {
				transform.localScale = palette.GetDefaultColorScale();
				frame.gameObject.SetActive(select);
				frame.color = Color.white;
				glowImage.color = Color.clear;
				return;
			}

			if (select) {
				// Selecting fades the glow in and then out, 0.5 s each, resets the scale before
				// punching it, and fades the frame to white.
				var s = DOTween.Sequence()
					.Append(glowImage.DOColor(Color.white, 0.5f))
					.Append(glowImage.DOColor(Color.clear, 0.5f));
				runningTweens.Add(s);
				
				transform.localScale = palette.GetDefaultColorScale();
				frame.gameObject.SetActive(true);

				runningTweens.Add(transform.PunchScale());
				runningTweens.Add(DOTween.Sequence().Append(frame.DOColor(Color.white, 0.5f)));
			}
			else {
				glowImage.color = Color.clear;
				transform.localScale = palette.GetDefaultColorScale();
				
				// Deselecting leaves the frame active and only fades it to clear.
				runningTweens.Add(DOTween.Sequence().Append(frame.DOColor(Color.clear, 0.5f)));
			}
		}
		
		public void UpdateColor(ColorConfig newColor) {
			color = newColor;
			colorImage.color = color.color;
		}

		public void OnPress() {
			if (color.locked == false) {
				palette.OnPressColor(this);
			}
		}
	}
}
