/*
 * Tutorial action that focuses on a unit found by card id and team. It sends one Messenger
 * broadcast chosen by type: zoom with overlay, overlay only, zoom only, or slowdown only. Which
 * completion message it waits for also depends on type and pauseZoom.
 */
using PrivoTro.DragonFire;

using System;

using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialCharacterFocusInDef : TutorialDef
	{
		public enum Type
		{
			Zoom,
			Overlay,
			Slowdown,
			All
		}

		public AnimationCurve translationCurve;
		public Side playerSide;
		public int cardId;
		public Type type;
		public float centering;
		public bool pauseZoom;
		public bool dontUpdateCameraOrigin;
		public FocusInOptions.FocusType focusType = FocusInOptions.FocusType.Both;

		protected override void ActivateInstantly()
		{
			// Zoom or All without pauseZoom wait for FocusInCompleted. Overlay, or Zoom and All
			// with pauseZoom, wait for ColorFocusComplete. Slowdown adds no wait, so it finishes
			// at once.
			if (type != Type.Slowdown && pauseZoom == false && type != Type.Overlay)
			{
				TutorialMessageRequirement completeRequirement = new TutorialMessageRequirement("FocusInCompleted");
				exitRequirements.Add(completeRequirement);
			}
			else if (type != Type.Slowdown)
			{
				TutorialMessageRequirement requirement = new TutorialMessageRequirement("ColorFocusComplete");
				exitRequirements.Add(requirement);
			}

			FocusInOptions focusOptions = new FocusInOptions();

			focusOptions.unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(cardId, GetTeamForSide(playerSide));
			// The same curve drives both translation and zoom.
			focusOptions.translationCurve = focusOptions.zoomCurve = translationCurve;
			focusOptions.minimumDuration = 0f;
			focusOptions.heighOffSet = 0f;
			focusOptions.centering = centering;
			focusOptions.callbacks = true;
			focusOptions.dontUpdateCameraOrigin = dontUpdateCameraOrigin;

			switch (type)
			{
				case Type.All:
					focusOptions.focusType = FocusInOptions.FocusType.Both;
					Messenger<FocusInOptions>.Broadcast("FocusInUnitOptions", focusOptions);
					break;

				case Type.Overlay:
					// Overlay sends the unit, false and pauseZoom directly; none of the other
					// options built above are sent.
					Messenger<Unit, bool, bool>.Broadcast("FocusInOverlayOnly", focusOptions.unit, false, pauseZoom);
					break;

				case Type.Zoom:
					// Only Zoom uses the configured focusType; All always sends Both.
					focusOptions.focusType = focusType;
					Messenger<FocusInOptions>.Broadcast("FocusInUnitZoomOnly", focusOptions);
					break;

				case Type.Slowdown:
					Messenger<Unit>.Broadcast("FocusInSlowdownOnly", focusOptions.unit);
					break;
			}
		}

		private Team GetTeamForSide(Side side)
		{
			return (side == Side.Friendly) ? Team.PlayerA : Team.PlayerB;
		}
	}
}
