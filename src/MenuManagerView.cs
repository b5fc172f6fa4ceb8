/*
 * Lists every menu on the menu manager's stack with its name, scene name and owning scene, then
 * shows whether the background blur is enabled and the start-up manager's current state.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class MenuManagerView : DebugView
	{
		public override string ViewName { get { return "MenuManager"; } }

		public override void OnScrollViewGUI()
		{
			GUILayout.BeginVertical();
			foreach (var next in MenuManager.instance.menuStack)
			{
				GUILayout.Label("Name: " + next.name + " sceneName: " + next.sceneName + " scene: " + next.gameObject.scene.name);
			}
			GUILayout.Label("MenuState blur: " + MenuManager.instance.bluredBackgroundController.blurEnabled);
			GUILayout.Label("Start up manager state: " + StartUpManager.Instance.currentStateStr);
			GUILayout.EndVertical();
		}
	}
}
