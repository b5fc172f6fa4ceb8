using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public partial class TutorialCardGesturesDef
	{
		/// <summary>
		/// Puts the saved hold handlers back. A hold begun before holding was switched off never saw
		/// its end, so the card popup it opened is closed now.
		/// </summary>
		private void EnableHold()
		{
			WarnIfHandlersAdded(Gestures<IngameCardDrag>.LongPressStartCallbacks, Gestures<IngameCardDrag>.LongPressEndCallbacks);

			Gestures<IngameCardDrag>.LongPressStartCallbacks = storedHoldDelegates[holdGestures.longPressStart];
			Gestures<IngameCardDrag>.LongPressEndCallbacks = storedHoldDelegates[holdGestures.longPressEnd];
			storedHoldDelegates.Clear();
			holdCurrentlyEnabled = true;

			if (TutorialReferenceStorage.storage.ContainsKey("CardPopup"))
			{
				CancelOngoingHold();
			}
		}

		/// <summary>
		/// Puts the five saved drag handlers back together.
		/// </summary>
		private void EnableDrag()
		{
			WarnIfHandlersAdded(Gestures<IngameCardDrag>.DragStartCallbacks, Gestures<IngameCardDrag>.DragEndCallbacks,
				Gestures<IngameCardDrag>.LeaveHandCallbacks, Gestures<IngameCardDrag>.ReEnterHandCallbacks,
				Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks);

			Gestures<IngameCardDrag>.DragStartCallbacks = storedDragDelegates[dragGestures.dragStart];
			Gestures<IngameCardDrag>.DragEndCallbacks = storedDragDelegates[dragGestures.dragEnd];
			Gestures<IngameCardDrag>.LeaveHandCallbacks = storedDragDelegates[dragGestures.leaveHand];
			Gestures<IngameCardDrag>.ReEnterHandCallbacks = storedDragDelegates[dragGestures.reEnterHand];
			Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks = storedDragDelegates[dragGestures.releaseOnField];
			storedDragDelegates.Clear();
			dragCurrentlyEnabled = true;
		}

		/// <summary>
		/// While switched off each callback holds only the empty delegate; anything added to it
		/// since is dropped by the restore.
		/// </summary>
		private static void WarnIfHandlersAdded(params Gestures<IngameCardDrag>.GestureDelegate[] callbacks)
		{
			foreach (Delegate callback in callbacks)
			{
				if (callback.GetInvocationList().Length > 1)
				{
					Debug.LogError(errorMessage);
					return;
				}
			}
		}
	}
}
