/*
 * On Awake, loads the HockeyApp reporter prefab named for AutoBuilderVersion.BuildStream from
 * Resources and instantiates it, logging an error instead when no prefab exists for that stream.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire { // DragonFire

	public class HockeyAppLoader : MonoBehaviour {

		private void Awake() {
			GameObject hockey = Resources.Load("HockeyApp/HockeyAppUnityIOS_" + AutoBuilderVersion.BuildStream, typeof(GameObject)) as GameObject;
			if (hockey == null) {
				Debug.LogError("Cannot instantiate HockeyApp reporter for " + AutoBuilderVersion.BuildStream + " stream");
				return;
			}
			GameObject.Instantiate(hockey);
		}
	}

} // DragonFire
