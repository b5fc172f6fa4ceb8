/*
 * Tracks a speed factor as the product of registered multipliers, plus a freeze count. Each
 * SpeedMultiplier gets a unique id from a static counter, and add, modify and remove find entries
 * by that id and then recompute the product starting from 1. While any freeze is held the
 * multiplier reads 0, but the product is kept, so removing the last freeze restores it.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire {

    public struct SpeedMultiplier {

        public float value;
        public int id;

        private static int idCounter;

        public SpeedMultiplier (float value) {
            this.value = value;
            // Copies of this struct keep the same id, so the value returned by AddMultiplier can
            // later be passed to ModifyMultiplier or RemoveMultiplier.
            this.id = idCounter++;
        }
    }

    public class Speed {

        private const float BASE = 1f;
        private float _multiplier = BASE;
        private List<SpeedMultiplier> multipliers = new List<SpeedMultiplier> ();
        private int freezeCounter = 0;

        public float multiplier {
            get { return freezeCounter <= 0 ? _multiplier : 0f; }
            private set { _multiplier = value; }
        }

        public bool frozen {
            get { return freezeCounter > 0; }
        }

        /// <summary>
        /// The override lasts only until the next add, modify, remove or Reset, since each of these
        /// recomputes the product and overwrites it.
        /// </summary>
        public void OverrideMultiplier (float overrideMultiplier) {
            _multiplier = overrideMultiplier;
        }

        public bool HasMultipliers () {
            return multipliers.Count > 0 || freezeCounter > 0;
        }
      
        public void AddFreeze () {
            freezeCounter++;
        }

        /// <summary>
        /// Clamped at 0 so that an extra remove cannot leave a negative count that would cancel a
        /// later AddFreeze.
        /// </summary>
        public void RemoveFreeze () {
            freezeCounter--;
            if (freezeCounter < 0) {
                freezeCounter = 0;
            }
        }

        public SpeedMultiplier AddMultiplier (float value) {
            return AddMultiplier (new SpeedMultiplier (value));
        }

        public SpeedMultiplier AddMultiplier (SpeedMultiplier multiplier) {
            multipliers.Add (multiplier);
            UpdateMultiplier ();
            return multiplier;
        }

        public void ModifyMultiplier (SpeedMultiplier multiplier, float newValue)
		{
			for (int i = 0; i < multipliers.Count; i++) 
			{
				if (multipliers[i].id == multiplier.id) 
				{
					SpeedMultiplier m = multipliers [i];
					m.value = newValue;
					multipliers [i] = m;
					
					break;
				}
			}
			UpdateMultiplier ();
		}

        public void Reset () {
            freezeCounter = 0;
            multipliers.Clear ();
            UpdateMultiplier ();
        }

        public void RemoveMultiplier (SpeedMultiplier multiplier) {
            int index = multipliers.FindIndex (m => m.id == multiplier.id);
            if (index >= 0) {
                multipliers.RemoveAt (index);
            }
            UpdateMultiplier ();
        }

        private void UpdateMultiplier () {
            // For example, multipliers 0.5 and 1.2 give 1 × 0.5 × 1.2 = 0.6, and an empty list
            // gives 1.
            multiplier = multipliers.Aggregate (BASE, (total, next) => total * next.value);
        }
    }
}
