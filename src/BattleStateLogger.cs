/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrivoTro.DragonFire { // DragonFire

   public class BattleStateLogger : MonoBehaviour {
	
	}

} // DragonFire
