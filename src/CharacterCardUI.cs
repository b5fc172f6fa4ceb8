/*
 * Shows a character card's power and health numbers and, on level-up, animates changes to level,
 * health and power before running the base card's level-up sequence. SetCardData extends the base
 * setup with the two stat texts. LevelUp reads three named entries from the CardStats it is given.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CharacterCardUI : CardUI {
		public DragonFireText power;
		public DragonFireText health;

		public NumericTextAnimator powerAnimator;
		public NumericTextAnimator healthAnimator;
		public NumericTextAnimator levelAnimator;

		/// <summary>
		/// Runs the base setup first. With a non-null card, the power and health texts are hidden
		/// in simplified mode; otherwise they are filled from the card's character config, with "?"
		/// for a stat marked random.
		/// </summary>
		public override void SetCardData(Card card, CardConfig config, bool loadLowResolution = false, bool simplified = false) {
			base.SetCardData(card, config, loadLowResolution, simplified);

			var simpleText = simplified;
			if (card != null) {
				power.gameObject.SetActive(!simpleText);
				health.gameObject.SetActive(!simpleText);
				if (!simpleText) {
					power.Text = card.characterConfig.damage.isRandom ? "?" : card.characterConfig.damage.value.ToString();
					health.Text = card.characterConfig.health.isRandom ? "?" : card.characterConfig.health.value.ToString();
				}
			}
		}

		/// <summary>
		/// The three stat animations start without waiting on each other, so they play together.
		/// The coroutine then waits one second and steps through the base LevelUp, yielding each of
		/// its values so the caller sees one sequence.
		/// </summary>
		public override System.Collections.IEnumerator LevelUp(CardStats cardStats) {
			// level
			{
				CardStat stat;
				if (cardStats.TryGetValue("StarLevel", out stat) && stat.HasChanged) {
					// StarLevel is shown one higher than its stored value: a previousMin of 1.6
					// rounds to 2 and is shown as LVL 3.
					int previous = (int)Math.Round(stat.previousMin) + 1;
					int current = (int)Math.Round(stat.currentMin) + 1;
					DragonFireSound.PostEvent("Play_DB_CARD_GAIN_ATTACK", gameObject);
					// The label switches from the old level to the new one once progress passes
					// 0.5.
					Func<float, string> format = prog => prog > 0.5F ? "LVL " + current : "LVL " + previous;
					levelAnimator.Animate(1, 0, null, format, () => {
						AnimationUtility.ShakePosition(transform, 0.3F, 10, 10);
					}, null);
				}
			}

			// health
			{
				CardStat stat;
				if (cardStats.TryGetValue("Health", out stat) && stat.HasChanged) {
					int previous = (int)Math.Round(stat.previousMin);
					int current = (int)Math.Round(stat.currentMin);
					DragonFireSound.PostEvent("Play_DB_CARD_GAIN_HEALTH", gameObject);
					healthAnimator.Animate(previous, current, 1, 0, null, () => {
						AnimationUtility.ShakePosition(transform, 0.3F, 10, 10);
					});
				}
			}

			// power
			{
				CardStat stat;
				if (cardStats.TryGetValue("Damage", out stat) && stat.HasChanged) {
					int previous = (int)Math.Round(stat.previousMin);
					int current = (int)Math.Round(stat.currentMin);
					DragonFireSound.PostEvent("Play_DB_CARD_GAIN_ATTACK", gameObject);
					powerAnimator.Animate(previous, current, 1, 0, null, () => {
						AnimationUtility.ShakePosition(transform, 0.3F, 10, 10);
					});
				}
			}

			yield return new WaitForSeconds(1F);

			var baseCoroutine = base.LevelUp(cardStats);
			while (baseCoroutine.MoveNext()) {
				yield return baseCoroutine.Current;
			}
		}
	}
}
