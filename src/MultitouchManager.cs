/*
 * Turns multitouch input on only while the topmost menu state is a MapState, and off for any other
 * state. It re-checks whenever an "EnteredMenuState" message arrives, listening only while the
 * component is enabled.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class MultitouchManager : SingletonMonoBehaviour<MultitouchManager> 
	{
		#region implemented abstract members of SingletonMonoBehaviour
		
		protected override bool DestroyOnLoad {
			get {
				return false;
			}
		}
		#endregion
		
		void OnEnable()
		{
			Messenger<string>.AddListener("EnteredMenuState", menuStateUpdateHandler);
		}
		
		void OnDisable()
		{
			Messenger<string>.RemoveListener("EnteredMenuState", menuStateUpdateHandler);
		}
		
		void menuStateUpdateHandler(string id)
		{
			// The message id is ignored; the decision depends only on whichever state is topmost
			// when the message arrives.
			MenuState state = MenuManager.instance.GetTopmostState();
			
			if (state is MapState)
			{
				Input.multiTouchEnabled = true;
			}
			else
			{
				Input.multiTouchEnabled = false;
			}
		}
	}
}
