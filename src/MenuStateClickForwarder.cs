/*
 * Lets UI events open a menu by name, either as a child of the topmost state or as a scene via
 * LevelLoader.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class MenuStateClickForwarder : MonoBehaviour
	{
		
		// Use this for initialization
		protected void Start()
		{
		}

		public void PushMenu(string menuName)
		{
			var state = MenuManager.instance.GetTopmostState();
			state.PushChild(menuName);
		}

		public void OpenMenu(string menuName)
		{
			LevelLoader.LoadScene(menuName);
		}
	}
}
