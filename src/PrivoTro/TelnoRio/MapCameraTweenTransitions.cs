/*
 * Flies the map camera along a DOTween path through a list of waypoint transforms, ending at the
 * last one, the target. TweenTransition stops any running tween, builds the path with SetPath,
 * sets the far clip plane for the flight and starts DOPath. OnTweenUpdate can steer rotation
 * toward a point ahead of the target, and OnTweenTranisitonEnd clears currentTween and fires the
 * stored callback once. currentlyRunning is true exactly while a tween handle is held.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;

namespace PrivoTro.TelnoRio
{
	public class MapCameraTweenTransitions : MonoBehaviour
	{
		[Serializable]
		public class CameraTweenSettings
		{
			[Header("Main settings")]
			public float duration = 2;
			public bool lerpRotation;
			public AnimationCurve lerpRotationCurve;
			[Header("Path parameters")]
			[TooltipAttribute("ZoomOut will be applied by this point in the path, and zoomIn will be applied after that.")]
			[Range(0, 1)]
			public float zoomOutWaypointNormalizedDist = 0.25f;
			public PathType pathType = PathType.CatmullRom;
			public Ease pathEase = Ease.InOutCubic;
			public bool useWaypoints = true;
			/// <summary>
			/// How far path points are pulled back against the target's forward direction; the pull
			/// ramps from zero at the start to full at the zoom-out waypoint and tapers again near
			/// the end.
			/// </summary>
			public float autoZoomOutMagnitude = 40;
			[Header("Additional settings")]
			public float targetDistanceCalibration = 250;
			public float farClipLaneDistDuringTransition = 500;
		}

		public CameraTweenSettings defaultSettings;
		private CameraTweenSettings currentSettings;
		Tween currentTween;
		private Transform[] pathNodes;
		/// <summary>
		/// Final path node, or null when the list is empty.
		/// </summary>
		Transform target{
			get{
				return pathNodes.Length != 0 ? pathNodes [pathNodes.Length - 1] : null;
			}
		}
		Vector3[] path;
		Vector3[] rotations;
		int indexOfZoomWP;
		HashSet<int> usedWaypoints = new HashSet<int> ();

		public bool currentlyRunning{
			get {
				return currentTween != null;
			}
		}

		float tweenStartTime;

		private Action onTweenEndCallback;

		public void StopTransition()
		{
			if (currentTween != null) {
				currentTween.Kill (false);
				OnTweenTranisitonEnd ();
			}
		}
		/// <summary>
		/// Stopping the previous tween runs its callback before the new one is stored. With
		/// useWaypoints off only the last node is kept, so the flight goes start, zoom-out
		/// waypoint, target.
		/// </summary>
		public void TweenTransition(Transform[] pathNodes, Action onTweenEndCallback = null, CameraTweenSettings settings = null)
		{
			currentSettings = settings == null ? defaultSettings : settings;
			if (currentTween != null)
				StopTransition ();
			this.pathNodes = currentSettings.useWaypoints ? pathNodes :
				new Transform[]{ pathNodes [pathNodes.Length - 1] };
			this.onTweenEndCallback = onTweenEndCallback;
			var camera = MapCameraController.Instance.cam;
			SetPath (camera, currentSettings);
			usedWaypoints.Clear ();
			camera.farClipPlane = currentSettings.farClipLaneDistDuringTransition;
			tweenStartTime = Time.realtimeSinceStartup;
			// The tween moves position only; rotation changes only in OnTweenUpdate when
			// lerpRotation is set.
			currentTween = camera.transform.DOPath (path, currentSettings.duration, currentSettings.pathType, PathMode.Full3D, 10, Color.red)
				.SetEase (currentSettings.pathEase)
				.OnComplete (OnTweenTranisitonEnd)
				.OnUpdate (this.OnTweenUpdate);
		}
		/// <summary>
		/// Each update turns the camera part of the way from its current facing toward a point
		/// targetDistanceCalibration units ahead of the target. The fraction is real elapsed time
		/// over duration, for example 0.5 at 1 s of a 2 s tween, and it compounds frame to frame.
		/// </summary>
		void OnTweenUpdate()
		{
			if (!currentSettings.lerpRotation)
				return;
			float currentTweenTime = Time.realtimeSinceStartup - tweenStartTime;
			float value = currentTweenTime / currentSettings.duration;
			value = Mathf.Clamp01 (value);
			Transform camera = MapCameraController.Instance.cam.transform;
			Vector3 forward = target.position + target.forward * currentSettings.targetDistanceCalibration - camera.position;
			Quaternion rot = Quaternion.Lerp (
				Quaternion.LookRotation (camera.forward),
				Quaternion.LookRotation (forward),
				value
			);
			camera.rotation = rot;
		}

		void OnTweenTranisitonEnd()
		{
			currentTween = null;
			// The callback is cleared before invoking, so a nested TweenTransition from inside it
			// keeps its own callback.
			if (onTweenEndCallback != null) {
				var callback = onTweenEndCallback;
				onTweenEndCallback = null;
				callback.Invoke ();
			}
		}
		/// <summary>
		/// Builds path as the camera start, the nodes, and one extra zoom-out waypoint where the
		/// cumulative route distance reaches zoomOutWaypointNormalizedDist of the total. Example: a
		/// 100-unit route with 0.25 places it 25 units along, on the segment it falls in. Every
		/// point except the last is then pulled back by the weighted zoom-out vector, ramping up to
		/// the waypoint and down over the final 25 units.
		/// </summary>
		void SetPath(Camera camera, CameraTweenSettings settings)
		{
			rotations = new Vector3[3];
			rotations [0] = camera.transform.rotation.eulerAngles;
			rotations [2] = target.rotation.eulerAngles;
			path = new Vector3[2 + pathNodes.Length];
			Vector3 startPoint = camera.transform.position;
			float totalDist = 0;
			Vector3 lastPos = startPoint;
			for (int i = 0; i < this.pathNodes.Length; i++)
			{
				totalDist += (pathNodes [i].position - lastPos).magnitude;
				lastPos = pathNodes [i].position;
			}

			lastPos = startPoint;
			List<Pair<float, Vector3>> points = new List<Pair<float, Vector3>> ();
			points.Add (new Pair<float, Vector3>(0, lastPos));
			Vector3 zoomOutVector = settings.autoZoomOutMagnitude * Vector3.Normalize(target.forward);

			int posIndex = 0;
			indexOfZoomWP = 0;
			float currentDist = 0;
			float zoomOutWPdistance = currentSettings.zoomOutWaypointNormalizedDist * totalDist;
			for (int i = 1; i < path.Length; i++)
			{
				var lastWaypoint = pathNodes [posIndex].position;
				var newPoint = float.MaxValue;
				if (pathNodes.Length > posIndex)
				{
					newPoint = currentDist + (pathNodes [posIndex].position - lastPos).magnitude;
				}

				// Once the zoom waypoint exists (indexOfZoomWP nonzero) every remaining node is
				// added in order; before that, a node is added only if it lies short of the zoom
				// distance.
				if (indexOfZoomWP != 0 || newPoint < zoomOutWPdistance)
				{
					
					var point = pathNodes [posIndex].position;
					lastPos = point;
					points.Add (new Pair<float, Vector3> (newPoint, point));
					posIndex++;
					currentDist = newPoint;
				} else
				{
					// Interpolates on the segment toward the next node: a 40-unit segment starting
					// at distance 10 with zoom distance 25 puts the point 15/40 of the way along.
					var waypoint = lastPos + (zoomOutWPdistance - currentDist) / (lastWaypoint - lastPos).magnitude * (lastWaypoint - lastPos);
					points.Add (new Pair<float, Vector3> (zoomOutWPdistance, waypoint));
					indexOfZoomWP = points.Count - 1;
				}
			}

			int index = 0;
			foreach (var item in points)
			{
				float zoomOutWPdist = currentSettings.zoomOutWaypointNormalizedDist * totalDist;
				Vector3 zoomOutV = index >= indexOfZoomWP ? Mathf.Clamp01 ((totalDist - item.first) / zoomOutWPdist) * zoomOutVector :
					(item.first > 0 ? Mathf.Clamp01 (item.first / zoomOutWPdist) : 0f) * zoomOutVector;
				Vector3 wayP = item.second;
				if (item != points[points.Count-1])
					wayP -= zoomOutV;
				
				path[index] = wayP;
				index++;
			}

			// rotations[1] faces, from the second path point, the point targetDistanceCalibration
			// units ahead of the target.
			Vector3 lookAt = target.position + settings.targetDistanceCalibration * target.forward;
			var rot = Quaternion.LookRotation (lookAt - path [1], Vector3.up);
			this.rotations [1] = rot.eulerAngles;
		}
	}
}
