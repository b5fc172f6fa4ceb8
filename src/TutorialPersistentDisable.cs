using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Keeps its object switched off: a later attempt to enable it turns it off again.
	/// </summary>
	public class TutorialPersistentDisable : MonoBehaviour
	{
		private void OnEnable()
		{
			gameObject.SetActive(false);
		}
	}
}
