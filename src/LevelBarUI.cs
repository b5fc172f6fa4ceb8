/*
 * Drives a card's evolve bar. It shows owned duplicates against the copies needed to evolve,
 * animates newly added copies with a pulsing counter and a particle burst, and slides the bar in
 * and out of view. Init must first receive the owning CardUI, because the card and its loading
 * state are read through it. The private UpdateLevelBar is the one place that writes the fills,
 * the text and which bar graphic is active. AddCardCopies calls it every frame, and the Visible
 * setter calls it through the public overload.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
	public class LevelBarUI : MonoBehaviour {
		public string particlesPrefabGeneric = "NewKidLevelUp_SmallFlashFXUI";
		public string particlesPrefabInCardPack;

		/// <summary>
		/// Rest y position of the bar, captured on the first slide; zero means not captured yet.
		/// </summary>
		private float levelBarPosition;
		private Coroutine levelBarAnimation;

		// animation for LevelBar

		[Header("LevelBar")]
		public RectTransform levelBarProgress;
		public RectTransform levelBarFull;
		public Image levelBarProgressFiller;
		public Image levelBarFullFiller;
		public DragonFireText levelBarText;

		public NumericTextAnimator levelBarTextAnimator;

		[Header("Animation parameters")]
		public float duration;

		public float maxSubIntervalDuration;

		[Tooltip("Curve of the animation of the level bar flying close to the card")]
		public AnimationCurve animateToCurve;

		[Tooltip("Curve of the filling of the levelbar. Normalized curve")]
		public AnimationCurve fillCurve;

		[Tooltip("Curve of a pulse. Normalized curve")]
		public AnimationCurve pulseCurve;

		[Tooltip("Curve of the first pulse. Normalized curve")]
		public AnimationCurve firstPulseCurve;

		[Tooltip("Curve of the last pulse. Normalized curve")]
		public AnimationCurve lastPulseCurve;

		[Tooltip("Pulse scale size")]
		public float pulseScaleSize;

		[Tooltip("Time offset when particles are spawn from the last pulse")]
		public float pulseEffectTimeOffset;

		public enum ParticleOrigin {
			ParticlesFromNumber,
			ParticlesFromLevelBarMax
		}

		private CardUI cardUI;

		/// <summary>
		/// Unlike card, this reads cardUI without a null check, so it needs Init to have run.
		/// </summary>
		private bool loading {
			get {
				return cardUI.loading;
			}
		}

		private Card card {
			get {
				return cardUI == null ? null : cardUI.Card;
			}
		}

		private bool _LevelBar;

		public bool Visible {
			get {
				return this._LevelBar;
			}
			set {
				// Showing only takes effect when there is a card, and the object stays inactive
				// while the card UI is loading. UpdateLevelBar then sets both bar graphics again
				// from the evolve progress.
				if (value && card != null) {
					gameObject.SetActive(!loading);
					levelBarFull.gameObject.SetActive(card != null && card.upgradeable);
					levelBarProgress.gameObject.SetActive(card != null && !card.upgradeable);
					UpdateLevelBar();
				} else {
					gameObject.SetActive(false);
				}

				_LevelBar = value;
			}
		}

		public void Init(CardUI cardUI) {
			this.cardUI = cardUI;
		}

		public void UpdateLevelBar() {
			UpdateLevelBar(card.evolveProgress, card.duplicateCount);
		}

		/// <summary>
		/// Clamps progress to 0..1 and the count through the card, then writes both fillers. The
		/// full bar shows only when progress is exactly 1 and the card is below max star level.
		/// Returns the text it wrote: the localized max-level label, or count/needed such as 4/10.
		/// </summary>
		private string UpdateLevelBar(float progress, int duplicateCount) {
			progress = Mathf.Clamp01(progress);
			duplicateCount = card.ClampDuplicates(duplicateCount);

			var max = card.hasMaxStarLevel();

			int amount = card.duplicatesForEvolving;
			bool nextToEvolve = progress == 1.0f && !max;

			levelBarProgressFiller.fillAmount = Mathf.Clamp01(progress);
			levelBarFullFiller.fillAmount = Mathf.Clamp01(progress);
			levelBarFull.gameObject.SetActive(nextToEvolve);
			levelBarProgress.gameObject.SetActive(!nextToEvolve);

			var text = max ? LocalizationManager.Instance.GetText("DF_CARD_MAX_LEVEL", false) : duplicateCount + "/" + amount;
			levelBarText.Text = text;

			return text;
		}

		/// <summary>
		/// Expects card.duplicateCount to already include the new copies: with 7 owned and 3 added,
		/// the animation starts from 4.
		/// </summary>
		public IEnumerator AddCardCopies(int copies) {
			int initialDuplicateCount = card.duplicateCount - copies;
			return AddCardCopies(initialDuplicateCount, copies);
		}


		[ContextMenu("Test animation")]
		void TestAddingCard() {

			StartCoroutine(AddCardCopies(3, 5));
		}

		public IEnumerator AddCardCopies(int initialDuplicateCount, int copies) {
			// Nothing is animated at max level; the check also avoids dividing by a zero
			// requirement below.
			if (card.hasMaxStarLevel() || card.duplicatesForEvolving == 0)
				yield break;

			int amountForEvolving = card.duplicatesForEvolving;

			UpdateLevelBar((float)initialDuplicateCount / (float)amountForEvolving, initialDuplicateCount);

			yield return new WaitForSeconds(1f);

			// copies!
			float max = (float)(Mathf.Min(initialDuplicateCount + copies, amountForEvolving)) / (float)amountForEvolving;
			var maxInt = Mathf.Min(initialDuplicateCount + copies, amountForEvolving);

			float t = 0f;
			var punchActivated = false;

			int subintervals = copies + 1; // always add one extra interval of animation at the end

			// Max of subIntervalduration
			var animationDuration = duration;
			// Each copy gets one subinterval, plus one extra: a duration of 2 with 3 copies gives
			// 4 subintervals of 0.5. With maxSubIntervalDuration 0.3, each becomes 0.3 and the
			// total becomes 1.2.
			var subintervalDuration = animationDuration / subintervals;
			if (subintervalDuration > maxSubIntervalDuration) {
				subintervalDuration = maxSubIntervalDuration;
				animationDuration = subintervalDuration * subintervals;
			}

			float punchTime = subintervalDuration * copies; //last time interval


			do {
				yield return null;
				t += Time.deltaTime;

				// Counting finishes one subinterval before the end, leaving the last subinterval
				// for the final pulse.
				var prog = Mathf.Clamp01(t / (animationDuration - subintervalDuration));
				float cardCountProg = Mathf.Lerp((float)initialDuplicateCount, (float)(initialDuplicateCount + copies), prog);
				int cardCountProgInt = Mathf.RoundToInt(cardCountProg);

				float levelBarProg = fillCurve.Evaluate(Mathf.Clamp01(cardCountProg / maxInt)) * max;
				levelBarTextAnimator.text.Text = UpdateLevelBar(levelBarProg, cardCountProgInt);

				float progressInInterval = (t - (subintervalDuration * (cardCountProgInt - initialDuplicateCount))) / (subintervalDuration);

				var scale = 1f;

				// The first copy uses firstPulseCurve, the middle copies use pulseCurve, and the
				// count at its final value uses lastPulseCurve.
				if (cardCountProg < initialDuplicateCount + 1) {
					scale = firstPulseCurve.Evaluate(progressInInterval);
				} else if (cardCountProg < initialDuplicateCount + copies) {
					scale = pulseCurve.Evaluate(progressInInterval);
				} else {
					scale = lastPulseCurve.Evaluate(progressInInterval);
				}

				int minPulse = 1;
				float maxPulse = pulseScaleSize;

				// Maps the curve value onto 1..pulseScaleSize: a curve value of 0.5 with a size of
				// 1.4 gives a scale of 1.2.
				scale = scale * (maxPulse - minPulse) + minPulse;
				levelBarTextAnimator.text.transform.localScale = new Vector3(scale, scale, 1);

				// Activate punching when the last pulse is ended
				if (t > punchTime + pulseEffectTimeOffset && !punchActivated) {
					punchActivated = true;
					// The particle prefab depends on the scene: CardPackPopupScene uses
					// particlesPrefabInCardPack, and any other scene uses the generic one. An
					// empty name skips both the particles and the sound.
					if (this.gameObject.scene.name == "CardPackPopupScene") {
						if (!string.IsNullOrEmpty(particlesPrefabInCardPack)) {
							MenuManager.instance.ShowParticleEffect(particlesPrefabInCardPack, transform);
							DragonFireSound.PlaySoundEvent(this, "Play_CPO_CARDS_DUPLICATE_FX");
						}
					} else {
						if (!string.IsNullOrEmpty(particlesPrefabGeneric)) {
							MenuManager.instance.ShowParticleEffect(particlesPrefabGeneric, transform);
							DragonFireSound.PlaySoundEvent(this, "Play_CPO_CARDS_DUPLICATE_FX");
						}
					}
				}
			}
			while (t <= animationDuration);

			yield return null;

			levelBarTextAnimator.text.transform.localScale = Vector3.one; // restore the original size

			// Sets the fill to max directly rather than through fillCurve, and the count to the
			// uncapped total, which UpdateLevelBar clamps through the card.
			UpdateLevelBar(max, (initialDuplicateCount + copies));

			yield return new WaitForSeconds(0.2f);
		}

		/// <summary>
		/// Stops any slide still running, then activates the object so Unity can start the
		/// coroutine on it.
		/// </summary>
		public Coroutine AnimateLevelBar(bool @in, float delay = 0f, float duration = 0.5f) {
			if (levelBarAnimation != null) {
				StopCoroutine(levelBarAnimation);
			}

			gameObject.SetActive(true);
			return levelBarAnimation = StartCoroutine(AnimateLevelBarCoroutine(@in, delay, duration));
		}

		private IEnumerator AnimateLevelBarCoroutine(bool @in, float delay, float duration) {
			// Captures the rest position only once; a rest y of exactly 0 looks the same as not
			// captured and is read again.
			if (levelBarPosition == 0) {
				levelBarPosition = transform.localPosition.y;
			}

			if (delay != 0) {
				yield return new WaitForSeconds(delay);
			}

			float time = 0F;

			Vector3 initialPos;
			Vector3 finalPos;
			if (@in) {
				// A hidden bar is shown and dropped 400 units below the rest position, then slides
				// up to it; sliding out targets 400 units below the rest position.
				if (!Visible) {
					Visible = true;
					var pos = transform.localPosition;
					pos.y -= 400;
					transform.localPosition = pos;
				}

				initialPos = transform.localPosition;
				finalPos = new Vector3(transform.localPosition.x, levelBarPosition, transform.localPosition.z);
			} else {
				initialPos = transform.localPosition;
				finalPos = new Vector3(transform.localPosition.x, levelBarPosition - 400, transform.localPosition.z);
			}

			while (time < duration) {

				var prog = animateToCurve.Evaluate(Mathf.Clamp01(time / duration));
				transform.localPosition = Vector3.Lerp(initialPos, finalPos, prog);

				yield return null; // needed to update transform position

				time += Time.deltaTime;
			}

			transform.localPosition = finalPos;

			// Visible is set only after the slide finishes, so sliding out hides the object at the
			// end.
			Visible = @in;
		}

	}
}
