/*
 * Holds the list of tabs that register themselves in Awake; the tabs property returns that same
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
public class TabSelectionHandlerGroup : MonoBehaviour {

	public List<TabSelectionHandler> handlers;

	public void RegisterTabSelectionHandler(TabSelectionHandler handler) {
		// Appends without checking, so a tab already listed in the inspector ends up in the list
		// twice.
		handlers.Add(handler);
	}
	
	public List<TabSelectionHandler> tabs {
		get { return handlers; }
	}

}
}
