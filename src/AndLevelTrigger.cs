/*
 * Fires this composite trigger when, on a sub-trigger update, every listed sub-trigger has
 * Triggered set; null entries and entries without a trigger count as satisfied.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/AndLevelTrigger")]
	public class AndLevelTrigger : CompositeLevelTrigger {

		protected override void Updated() {

			for (int i = 0; i < subTriggers.Count; i++) {

				var sub = subTriggers[i];

				if (sub != null) {

					ILevelTrigger subTrigger = sub.trigger;

					if (subTrigger != null && !subTrigger.Triggered) {
						return;
					}

				}

			}

			Trigger();

		}

	}

}
