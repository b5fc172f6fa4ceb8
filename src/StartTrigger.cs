/*
 * Fires as soon as the StartGame message arrives; it subscribes in Awake and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
	[AddComponentMenu("Levels/Triggers/StartTrigger")]
	public class StartTrigger : LevelTrigger {

		protected override void Awake() {

			base.Awake();
			
			Messenger<int>.AddListener("StartGame", onStart);

		}

		protected override void OnDestroy() {

			base.OnDestroy();

			Messenger<int>.RemoveListener("StartGame", onStart);

		}

		private void onStart(int id) {
			Trigger();
		}

	}

}
