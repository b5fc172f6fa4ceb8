/*
 * Collects the MenuState components under this object, inactive ones included. When an
 * "InSceneMenuState" message names one of them, it is pushed as a child of the topmost menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire.Simulation 
{
	public class InSceneMenuStates : MonoBehaviour
	{
		public List<MenuState> menuStates;

		public void Awake()
		{
			// AddRange appends to whatever the list already holds.
			menuStates.AddRange(GetComponentsInChildren<MenuState>(true));
			Messenger<string, object>.AddListener("InSceneMenuState", OnSceneMenuState);
		}

		public void OnDestroy()
		{
			Messenger<string, object>.RemoveListener("InSceneMenuState", OnSceneMenuState);
		}

		void OnSceneMenuState(string name, object param)
		{
			foreach (var ms in menuStates)
			{
				// Matching is by substring, so the first state whose name contains the text wins;
				// with no match, the name is passed to PushChild as a string instead.
				if (ms.name.Contains(name))
				{
					MenuManager.instance.GetTopmostState().PushChild(ms, param);
					return;
				}
			}

			MenuManager.instance.GetTopmostState().PushChild(name, param);
		}
	}
}
