/*
 * Invokes OnTrue or OnFalse to match the bool, skipping a null event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PrivoTro.DragonFire.Simulation
{
public class BoolUnityEvent : MonoBehaviour {
	public UnityEvent OnTrue;
	public UnityEvent OnFalse;

	public void OnEvent(bool value) {
		if (value && OnTrue != null) {
			OnTrue.Invoke ();
		}
		if (!value && OnFalse != null) {
			OnFalse.Invoke ();
		}
	}
}

}
