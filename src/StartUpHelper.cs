/*
 * Base class for one start-up step, holding a state that StartUpManager reads to run the steps in
 * order. Subclasses move the state through OnContinue, OnCompleted and OnError, and CheckState
 * turns an Error into that step's popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public abstract class StartUpHelper : MonoBehaviour 
	{
		public enum State
		{
			Waiting,
			Running,
			Completed,
			Error
		}

		public State state;

		/// <summary>
		/// Makes CheckState show the popup once per error; only OnContinue clears it, so a retry
		/// that fails again shows the popup again.
		/// </summary>
		bool errorPopupShown;

		public abstract string GetStepName();

		protected abstract void ShowErrorPopup();

		protected void OnError()
		{
			state = State.Error;
		}

		protected void OnCompleted()
		{
			state = State.Completed;
			// The broadcast makes StartUpManager start the next waiting step.
			Messenger.Broadcast("StartUpStateCompleted");
		}

		protected void OnContinue()
		{
			state = State.Running;
			errorPopupShown = false;
		}

		/// <summary>
		/// Called by StartUpManager.AllStatesCompleted on the first step that has not completed.
		/// </summary>
		public void CheckState()
		{
			if(!errorPopupShown)
			{
				if(state == State.Error)
				{
					errorPopupShown = true;
					ShowErrorPopup();
				}
			}
		}

		public virtual void StartState()
		{
			state = State.Running;
		}

		public virtual void UpdateStatus(DragonFireText progressIndicatorText,DragonFireText loadingIndicatorText,Slider progressSlider)
		{
		}
	}
}
