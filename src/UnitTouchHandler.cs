/*
 * Forwards Unity pointer down and up events on one unit to the battlefield's shared UnitGestures,
 * and cancels the running gesture when a tutorial cutscene message arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
	public class UnitTouchHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{

		UnitGestures gestures;

		[SerializeField]
		private Unit _unit;

		public Unit unit {
			get {
				return _unit;
			}
		}

		public void Init(Unit unit)
		{
			_unit = unit;
		}

		void Start () 
		{
			gestures = SingletonMonoBehaviour<BattleField>.Instance.unitGestures;
			Messenger.AddListener("TutorialCutSceneDisplayed", OnTutorialCutSceneDisplayed);
		}

        private void OnDestroy () 
		{
			Messenger.RemoveListener("TutorialCutSceneDisplayed", OnTutorialCutSceneDisplayed);	
		}

		public void OnPointerDown(PointerEventData eventData)
		{ 
			// Presses start a gesture only outside the boss entrance, finished and defeated
			// states; in those states any running gesture is cancelled.
			GameState.State state = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.CurrentState;

			if ( state != GameState.State.BossEntrance &&
				state != GameState.State.Finished &&
				state != GameState.State.Defeated )
			{
				gestures.PointerDown(unit);
			}
			else if ( gestures != null )
			{
				// абортить input если мы не можем ставить формацию
				gestures.CancelInput();
			}

		}

		/// <summary>
		/// Releases are always forwarded, since PointerUp does nothing when no gesture is active.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			gestures.PointerUp(unit);
		}

		private void OnTutorialCutSceneDisplayed()
		{
			if( gestures != null )
			{
				// абортить input если мы не можем ставить формацию
				gestures.CancelInput();
			}
		}
	}
}
