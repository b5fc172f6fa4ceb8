/*
 * Moves the map camera through a list of target points and holds the step open until the exit
 * requirement sees the ended flag. With tweening on, position, rotation and field-of-view arrays
 * are built with the camera's current state first. Position is then tweened along a Catmull-Rom
 * path, and each waypoint change starts rotation and FOV tweens toward the next entry. On
 * completion all tweens are killed, the map switches to episode view without transitions, and
 * ended is set.
 */
using System;
using DG.Tweening;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Moves the map camera along a path of target points
	/// </summary>
	public class TAMapCameraTransition : TABehaviour<TutorialMapCameraTransitionDef>
	{

	}

	[System.Serializable]
	public class TutorialMapCameraTransitionDef : TutorialDef
	{
		[System.Serializable]
		public class PathNode
		{
			public OverlayElement target;
			public float fov = 10f;
		}

		public float duration = 0.5f;
		[UnityEngine.Range(0f, 1f)]
		public float zoomLevel;
		public UnityEngine.Vector3 worldspaceOffset = UnityEngine.Vector3.zero;
		public bool useTweening;

		public  PathNode[] target; 
		private UnityEngine.Vector3[] path;
		private UnityEngine.Vector3[] rotations;
		private float[] fovs;

		bool ended;

		override protected void ActivateInstantly()
		{
			if (useTweening) {
				TweenTransition ();
			} else {
				MapCameraTransition ();
			} 
			var tweenFinishedRequirement = new DelegateRequirement(HasEnded);
			exitRequirements.Add(tweenFinishedRequirement);
			// Cleared on each activation so a reused definition waits for its new transition
			// rather than a previous one.
			ended = false;
		}

		private void TweenTransition()
		{
			UnityEngine.Camera startingCamera = SingletonMonoBehaviour<MapCameraController>.Instance.cam;
			// Arrays are one longer than target because index 0 holds the starting camera state;
			// for example 3 targets give 4 entries, with target i stored at i + 1.
			path = new UnityEngine.Vector3[target.Length + 1];
			rotations = new UnityEngine.Vector3[target.Length + 1];
			fovs = new float[target.Length + 1];

			path[0] = startingCamera.transform.position;
			rotations[0] = startingCamera.transform.rotation.eulerAngles;
			fovs[0] = startingCamera.fieldOfView;

			for (int i = 0; i < target.Length; ++i) {
				UnityEngine.Transform tr = target[i].target.GetObject().transform;
				path [i + 1] = tr.position;
				rotations[i + 1] = tr.rotation.eulerAngles;
				fovs[i+1] = target [i].fov;
			}
			startingCamera.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Full3D, 10, UnityEngine.Color.red).SetEase(Ease.InOutCubic).OnComplete(OnTweenTranisitonEnd).OnWaypointChange(OnWaypointChange);
		}

		void OnWaypointChange(int value) {
			UnityEngine.Camera currentCamera = SingletonMonoBehaviour<MapCameraController>.Instance.cam;
			// Stops the previous waypoint's rotation and FOV tweens, all tagged "wp", so two sets
			// never drive the camera at once.
			DOTween.Kill("wp", false);
			float rotDuration = 2;
			// Waypoint value leads to entry value + 1; on the last waypoint that index equals
			// path.Length, so no new tween starts.
			if (value+1 < path.Length)
			{ 
				currentCamera.transform.DORotate(rotations[value + 1], rotDuration).SetEase(Ease.InOutCubic).SetId("wp");
				currentCamera.DOFieldOfView(fovs[value + 1], rotDuration).SetId("wp");
			}
		}

		void MapCameraTransition()
		{
		}

		bool HasEnded()
		{
			return ended;
		}

		void OnTweenTranisitonEnd() {
			DOTween.KillAll(false);
			OnTransitionEnd();
		}

		void OnTransitionEnd() {
			SingletonMonoBehaviour<MapManager>.Instance.SetModeWithoutTransitions(MapMode.EpisodeView);
			ended = true;
		}
	}
}
