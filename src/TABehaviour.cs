/*
 * Base for scene components that each produce one TutorialDef through GetAction; TAActionGroup
 * collects these to build its tracks.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public abstract class TABehaviour : MonoBehaviour
	{
		public abstract TutorialDef GetAction();
	}
}
