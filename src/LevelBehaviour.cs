/*
 * Base MonoBehaviour that gives level components access to the battle singletons and a helper for
 * stopping coroutines.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire {

	public class LevelBehaviour : MonoBehaviour {

		protected bool gameStarted {
			get {
				// Gives false instead of throwing when no ScrollBattleConfig instance exists.
				return SingletonMonoBehaviour<ScrollBattleConfig>.Instance != null
				       && SingletonMonoBehaviour<ScrollBattleConfig>.Instance.gameStarted;
			}
		}

		protected ScrollBattleLogic logic {
			get {
                // Null when the battle logic is not a ScrollBattleLogic, because of the as cast.
                return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic as ScrollBattleLogic;
			}
		}

		protected void DisposeCoroutine(IEnumerator ienumerator) {

			if (ienumerator != null) {

				StopCoroutine(ienumerator);

				// Disposing the iterator runs any pending finally blocks of the stopped coroutine.
				IDisposable dispose = ienumerator as IDisposable;

				if (dispose != null) {
					dispose.Dispose();
				}

			}

		}

	}

}
