/*
 * MonoBehaviour holding a scene name to forward to; Awake does nothing.
 */
using UnityEngine;




namespace PrivoTro.DragonFire
{
	public class ConfigChecker : MonoBehaviour
	{
	public string forwardToScene;
	 
		private void Awake ()
		{
			
		}
	}
}
