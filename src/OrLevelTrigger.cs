/*
 * Fires this composite trigger as soon as any listed sub-trigger reports Triggered when a
 * sub-trigger update arrives; null entries are skipped.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {

	[AddComponentMenu("Levels/Triggers/OrLevelTrigger")]
	public class OrLevelTrigger : CompositeLevelTrigger {

		protected override void Updated() {

			for (int i = 0; i < subTriggers.Count; i++) {

				var sub = subTriggers[i];

				if (sub != null) {

					ILevelTrigger subTrigger = sub.trigger;

					if (subTrigger != null && subTrigger.Triggered) {
						Trigger();
						break;
					}

				}

			}


		}

	}

}
