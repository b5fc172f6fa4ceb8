/*
 * Tutorial action that tweens the battle camera along its forward axis by zoomAmount world units
 * over duration seconds, with an OutBack ease that overshoots before settling.
 */
using System;
using UnityEngine;
using DG;
using DG.Tweening;

namespace PrivoTro.DragonFire
{
	public class TABattleZoom : TABehaviour<TutorialBattleZoomDef>
	{
	}

	[Serializable]
	public class TutorialBattleZoomDef : TutorialDef
	{
		public float zoomAmount = -3f;
		public float duration = 1f;

		protected override void ActivateInstantly()
		{
			Camera cam = SingletonMonoBehaviour<BattleField>.Instance.battleCamera;
			Vector3 dir = cam.transform.forward;

			// The target is fixed at activation, so with the default of -3 the camera ends three
			// units behind its start. UpdateBounds runs on every tween update and on completion,
			// keeping the battle area bounds in step with the camera.
			cam.transform.DOMove(cam.transform.position + zoomAmount * dir, this.duration).SetEase(Ease.OutBack).OnComplete(UpdateBounds).OnUpdate(UpdateBounds);
		}

		private void UpdateBounds()
		{
			SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.UpdateStaticBounds();
		}
	}
}
