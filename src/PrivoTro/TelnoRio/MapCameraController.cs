/*
 * Drives a singleton map camera between stored viewpoints: episode views and level-node views held
 * in two inspector arrays that callers address with one-based numbers. Callers either snap the
 * camera with the Go methods or start a coroutine with the Animate methods. The Animate methods
 * stop the coroutine held in updater first, so only one transition moves the camera at a time.
 * Most transitions interpolate position, rotation and lens values over a duration using
 * per-parameter curves, with optional per-viewpoint overrides and reversal; moves between two
 * episode views can hand off to the tween component instead. Message listeners added in Start and
 * removed in OnDestroy hide and show the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CameraAnimationCurve = PrivoTro.TelnoRio.CameraViewPoint.CameraAnimationCurve;
using PrivoTro.TelnoRio;
using System;
using PrivoTro;
using PrivoTro.DragonFire;

namespace PrivoTro.TelnoRio
{
	public class MapCameraController : SingletonMonoBehaviour<MapCameraController>
	{
		public TouchEventsRegister cameraEvents;
		public Camera cam;
		public CameraViewPoint[] episodeViews;
		public CameraViewPoint[] levelNodeViewPoints;
		public AnimationCurve defaultPositionSmoothCurve;
		public AnimationCurve defaultRotationSmoothCurve;
		public AnimationCurve defaultCameraPropertiesSmoothCurve;

		private CameraViewPoint.ModificableParameters startCameraValues;
		private CameraViewPoint.ModificableParameters endCameraValues;
		/// <summary>
		/// Camera transform captured in OnAwake; GetCurrentCameraModificableParameters and Animate
		/// read and write it, so both need OnAwake to have run.
		/// </summary>
		private Transform cachedTransform;

		/// <summary>
		/// Handle of the coroutine currently moving the camera; the Animate entry points stop it
		/// before starting another, and the interpolation sets it back to null when it finishes.
		/// </summary>
		protected Coroutine updater = null;
		private MapCameraTweenTransitions _tweenTransitions;
		/// <summary>
		/// Fetched or added on first access on this GameObject, so the tween component needs no
		/// inspector wiring.
		/// </summary>
		private MapCameraTweenTransitions tweenTransitions
		{
			get {
				if(_tweenTransitions == null)
					_tweenTransitions = this.GetOrAddComponent<MapCameraTweenTransitions>();
				return _tweenTransitions;
			}
		}
		/// <summary>
		/// Receives the output of TestReverseAnimationCurve so the reversed curve can be inspected
		/// in the editor.
		/// </summary>
		public AnimationCurve test;

		public float defaultTransitiontime = 1.5f;
		public List<CameraAnimationCurve> mainHubAnimationCurves = new List<CameraAnimationCurve> ();
		public float mainHubTransitionTime = 1.5f;
		/// <summary>
		/// When false, Animate ignores its reverse flag and plays every curve forward.
		/// </summary>
		public bool reversingEnabled = true;
		/// <summary>
		/// When true, a move from one episode view to a different episode runs the path tween
		/// instead of curve interpolation.
		/// </summary>
		public bool useTweenTransitionsBetweenEpisodes = true;

		/// <summary>
		/// Slot 0 keeps the camera pose at awake, which AnimateToMainMenuView later animates back
		/// to.
		/// </summary>
		protected override void OnAwake (){
			cachedTransform = cam.transform;
			restoreCameraValues[0] = GetCurrentCameraModificableParameters ();
		}
		private void HideCamera(){
			DisableCamera (true);
		}
		/// <summary>
		/// Only the state named MapState turns the camera back on; any other state leaves it as it
		/// is.
		/// </summary>
		private void EnableCamera(string state){
			if(state.Equals("MapState")){
				DisableCamera (false);
			}
		}

		void Start()
		{
			// HideCamera disables the camera once the render-to-texture message arrives;
			// EnableCamera reenables it on entering the map menu state.
			Messenger.AddListener ("DoneRenderingToTexture", HideCamera);
			Messenger<string>.AddListener ("EnteredMenuState", EnableCamera);
		}

		public void DisableCamera(bool disable)
		{
			cam.enabled = !disable;
		}

		/// <summary>
		/// Snaps instantly with no animation; episode 1 uses episodeViews[0], and a number past the
		/// array end logs an error and leaves the camera in place.
		/// </summary>
		public void GoToEpisodeView(int episode)
		{
			int index = episode-1;
			if (index < this.episodeViews.Length) {
				CameraViewPoint nodePosition = this.episodeViews [index];
				SetCameraModificableParameters (nodePosition.GetModificableParameters ());
			} else {
				Debug.LogError (string.Format ("Trying to go to episode number {0} that doesn't exist ", episode));
			}
		}

		/// <summary>
		/// Saved camera poses; in this class only slot 0 is written (in OnAwake) and read (by
		/// AnimateToMainMenuView).
		/// </summary>
		CameraViewPoint.ModificableParameters[] restoreCameraValues = new CameraViewPoint.ModificableParameters[3];

		/// <summary>
		/// Coming from one episode view to a different one with tweening enabled runs the path
		/// tween. Any other source uses curve interpolation: hub time and curves from the main
		/// menu, otherwise the level node's time and, where it applies to episode-level moves, its
		/// curves played reversed. Returns the new coroutine; an out-of-range toEpisode logs an
		/// error and returns the unchanged updater.
		/// </summary>
		public Coroutine AnimateToEpisodeView(MapMode fromView, int fromEpisode, int toEpisode, System.Action onAnimationEnd, int levelIndex = 0)
		{
			int indexFrom = fromEpisode-1;
			int indexTo = toEpisode - 1;

			if (indexTo < this.episodeViews.Length) {
				
				bool reverseCurves = fromView == MapMode.LevelNodeView;

				EpisodeViewPoint nodePosition = this.episodeViews [indexTo] as EpisodeViewPoint;
				if (this.updater != null)
					StopCoroutine (updater);
				if (useTweenTransitionsBetweenEpisodes && (fromView == MapMode.EpisodeView) && fromEpisode != toEpisode) {
					Transform[] path = new Transform[]{ nodePosition.transform };
					// A tween still running leaves the path as just the destination, so the camera
					// heads straight there. Otherwise a target index no higher than the current
					// one follows the current episode's reverse path, and a higher one follows the
					// target's own transition path.
					if(!tweenTransitions.currentlyRunning)
					{
						EpisodeViewPoint currentViewPoint = this.episodeViews [indexFrom] as EpisodeViewPoint;
						path = (indexTo <= indexFrom) ? currentViewPoint.GetReversePathTo(nodePosition.transform) : nodePosition.GetTransitionPath();
					}
					updater = StartCoroutine (TweenBetweenEpisodes (path, onAnimationEnd));
						
				} else {
					float transitionDuration = fromView == MapMode.MainMenuView ? mainHubTransitionTime : this.CameraTransitionDuration (nodePosition);
					List<CameraAnimationCurve> curves = fromView == MapMode.MainMenuView ? mainHubAnimationCurves : nodePosition.overridenAnimationCurves;

					if (reverseCurves) {
						// levelIndex is one-based, so levelIndex 3 reads levelNodeViewPoints[2];
						// callers leaving a level node must pass that level, since the default of
						// 0 would index -1.
						var nextLevelViewPoint = levelNodeViewPoints [levelIndex - 1] as LevelNodeViewPoint;
						if (nextLevelViewPoint != null && nextLevelViewPoint.AppliesTo (LevelNodeViewPoint.TransitionType.EpisodeLevel)) {
							curves = levelNodeViewPoints [levelIndex - 1].overridenAnimationCurves;
						} else {
							// Null curves make Animate fall back to the default curves, which are
							// then reversed.
							curves = null;
						}
						transitionDuration = levelNodeViewPoints [levelIndex - 1].transitionTime;
					}
					updater = StartCoroutine (Animate (GetCurrentCameraModificableParameters (), nodePosition.GetModificableParameters (), onAnimationEnd, transitionDuration, reverseCurves, curves));
				}
			} else {
				Debug.LogError (string.Format ("Trying to go to episode number {0} that doesn't exist ", toEpisode));
			}
			return updater;
		}
		public bool useTweenTransitionsForReveal = false;

		/// <summary>
		/// Wraps the tween in a coroutine so it can be stored in updater and yielded on; it ends
		/// once the tween component reports nothing running, and that component invokes
		/// onAnimationEnd itself.
		/// </summary>
		public IEnumerator TweenBetweenEpisodes(Transform[] path, System.Action onAnimationEnd)
		{
			tweenTransitions.TweenTransition (path, onAnimationEnd);
			while (tweenTransitions.currentlyRunning)
				yield return null;
		}

		public Coroutine AnimateToLevelNodeView(MapMode fromView, int level, System.Action onAnimationEnd)
		{
			int index = level-1;

			// The node's override curves are used only when the node reports they apply to a move
			// from fromView to a level view; otherwise the default curves run forward.
			if (index < levelNodeViewPoints.Length) {
				CameraViewPoint node = this.levelNodeViewPoints [index];
				if (this.updater != null)
					StopCoroutine (updater);
				LevelNodeViewPoint levelNode = node as LevelNodeViewPoint;
				List<CameraAnimationCurve> curves = null;

				if (levelNode != null && levelNode.AppliesTo (fromView, MapMode.LevelNodeView))
					curves = levelNode.overridenAnimationCurves;
				updater = StartCoroutine (Animate(GetCurrentCameraModificableParameters(), node.GetModificableParameters(), onAnimationEnd, CameraTransitionDuration(node), false, curves));
			} else {
				Debug.LogError (string.Format ("Trying to go to level number {0} that doesn't exist ", level));
			}
			return updater;
		}

		/// <summary>
		/// The viewpoint argument is not read, so every viewpoint gets defaultTransitiontime.
		/// </summary>
		private float CameraTransitionDuration(CameraViewPoint viewPoint)
		{
			return defaultTransitiontime;
		}
		/// <summary>
		/// Returns to the pose stored at awake with the hub curves played reversed; the episode
		/// argument is not read.
		/// </summary>
		public void AnimateToMainMenuView(System.Action onAnimationEnd, int episode)
		{
			if (this.updater != null)
				StopCoroutine (updater);
			updater = StartCoroutine(Animate(GetCurrentCameraModificableParameters(), restoreCameraValues [0], onAnimationEnd, mainHubTransitionTime, true, mainHubAnimationCurves));
		}

		public void GoToLevelNodeView(MapMode fromView, int level)
		{
			int index = level-1;
			if (index < levelNodeViewPoints.Length) {
				CameraViewPoint node = this.levelNodeViewPoints [index];
				SetCameraModificableParameters (node.GetModificableParameters ());
			} else {
				Debug.LogError (string.Format ("Trying to go to level number {0} that doesn't exist ", level));
			}
		}

		/// <summary>
		/// After a one-second pause, pulls back from the current level to its own episode view
		/// (same episode, so no tween) and shows all level slots. After half a second it moves to
		/// the revealed episode, which tweens when enabled, and waits half a second before the
		/// callback. Yielding each returned Coroutine waits for that move to finish.
		/// </summary>
		public IEnumerator StartRevealNextEpisodeAnimation(int currentEpisodeIndex, int toRevealEpisode, int currentLevelIndex, int toRevealLevelIndex, System.Action OnAnimationEnded)
		{
			yield return new WaitForSeconds (1);
			yield return AnimateToEpisodeView (MapMode.LevelNodeView, currentEpisodeIndex, currentEpisodeIndex, null, currentLevelIndex);
			
			SingletonMonoBehaviour<MapManager>.Instance.ShowAllLevelSlots (true);
			yield return new WaitForSeconds (0.5f);
			// fromView is EpisodeView here, so the level index argument is not read.
			yield return AnimateToEpisodeView (MapMode.EpisodeView, currentEpisodeIndex, toRevealEpisode, null, toRevealLevelIndex);
			yield return new WaitForSeconds (0.5f);
			if(OnAnimationEnded != null)
				OnAnimationEnded ();
		}

		/// <summary>
		/// OnAnimationStarted, OnAnimationEnded and heroIsWalking are invoked without null checks,
		/// so all three must be set. After the camera reaches the level node, heroIsWalking is
		/// polled once per frame until it returns false.
		/// </summary>
		public IEnumerator StartRevealNextLevelAnimation(int currentLevelIndex, int toRevealLevel, Func<bool> heroIsWalking, System.Action OnAnimationEnded, System.Action OnAnimationStarted)
		{
			yield return new WaitForSeconds (1);
			OnAnimationStarted.Invoke ();
			yield return AnimateToLevelNodeView(MapMode.LevelNodeView, toRevealLevel, null);
			while (heroIsWalking.Invoke ())
			    yield return null;
			OnAnimationEnded ();
		}

		/// <summary>
		/// Applies a whole pose at once: transform plus field of view and both clip planes.
		/// </summary>
		void SetCameraModificableParameters(CameraViewPoint.ModificableParameters newParams)
		{
			cam.transform.position = newParams.position;
			cam.transform.rotation = newParams.rotation;
			cam.fieldOfView = newParams.fieldOfView;
			cam.farClipPlane = newParams.farClipPlane;
			cam.nearClipPlane = newParams.nearClipPlane;
		}

		/// <summary>
		/// Copies the present pose into a new object, so later camera movement does not alter the
		/// snapshot.
		/// </summary>
		CameraViewPoint.ModificableParameters GetCurrentCameraModificableParameters()
		{
			CameraViewPoint.ModificableParameters newParams = new CameraViewPoint.ModificableParameters ();
			newParams.position = cachedTransform.position;
			newParams.rotation = cachedTransform.rotation;
			newParams.fieldOfView = cam.fieldOfView;
			newParams.farClipPlane = cam.farClipPlane;
			newParams.nearClipPlane = cam.nearClipPlane;
			return newParams;
		}

		/// <summary>
		/// Delayed variant: waits delay seconds, then starts the interpolation with default curves
		/// played forward and stores that new coroutine in updater.
		/// </summary>
		IEnumerator Animate(float delay, CameraViewPoint.ModificableParameters start, CameraViewPoint.ModificableParameters end, System.Action onAnimationEnd, float transitionTime)
		{
			yield return new WaitForSeconds (delay);
			updater = StartCoroutine (Animate(start, end, onAnimationEnd, transitionTime, false, null));
		}

		/// <summary>
		/// For testing in editor.
		/// </summary>
		[ContextMenu("test")]
		public void TestReverseAnimationCurve()
		{
			test = ReverseAnimationCurve (defaultPositionSmoothCurve);
		}

		/// <summary>
		/// Mirrors the curve through the point (0.5, 0.5): a key at time 0.2 with value 0.1 becomes
		/// time 0.8 with value 0.9, so the result retraces the original from its end. Slopes keep
		/// their value under this flip, which is why only the in and out tangents swap, along with
		/// the wrap modes. A curve spanning 0..1 on both axes stays in that range.
		/// </summary>
		public AnimationCurve ReverseAnimationCurve(AnimationCurve curveToReverse)
		{
			AnimationCurve reversedCurve = new AnimationCurve ();
			Keyframe[] keyframes = curveToReverse.keys;
			int length = keyframes.Length;
			var postWrapMod = curveToReverse.postWrapMode;
			reversedCurve.postWrapMode = curveToReverse.preWrapMode;
			reversedCurve.preWrapMode = postWrapMod;
			for (int i = 0; i < length; i++) {
				var keyframe = keyframes [i];
				keyframe.time = 1 - keyframe.time;
				keyframe.value = 1 - keyframe.value;
				var tempVal = keyframe.inTangent;
				keyframe.inTangent = keyframe.outTangent;
				keyframe.outTangent = tempVal;
				keyframes [i] = keyframe;
			}
			reversedCurve.keys = keyframes;
			return reversedCurve;
		}
		/// <summary>
		/// Each frame lerps the lens values, position and rotation from start to end using the
		/// curve value at perc, the elapsed fraction of transitionTime. Example: transitionTime 1.5
		/// with 0.75 s elapsed gives perc 0.5, so position becomes Lerp(start, end,
		/// positionCurve.Evaluate(0.5)). These Lerp calls clamp their factor to 0..1, so curve
		/// overshoot never passes start or end.
		/// </summary>
		IEnumerator Animate(CameraViewPoint.ModificableParameters start, CameraViewPoint.ModificableParameters end, System.Action onAnimationEnd, float transitionTime, bool reverse = false, List<CameraAnimationCurve> overridenAnimationCurves = null)
		{
			float currentTime = 0;
			float perc = 0;
			var cameraAnimCurve = FindOverridenAnimationCurveIfExists (CameraAnimationCurve.CameraParams.CameraProperties, overridenAnimationCurves);
			var positionAnimCurve = FindOverridenAnimationCurveIfExists (CameraAnimationCurve.CameraParams.Position, overridenAnimationCurves);
			var rotationAnimCurve = FindOverridenAnimationCurveIfExists (CameraAnimationCurve.CameraParams.Rotation, overridenAnimationCurves);
			// Reversal happens only when the caller asks for it and reversingEnabled is set.
			if (reverse && reversingEnabled) {
				cameraAnimCurve = ReverseAnimationCurve (cameraAnimCurve);
				positionAnimCurve = ReverseAnimationCurve (positionAnimCurve);
				rotationAnimCurve = ReverseAnimationCurve (rotationAnimCurve);
			}

			// A transitionTime of 0 runs one frame at perc 0, then the next step makes perc 1 and
			// the loop exits.
			while (currentTime <= transitionTime) {
				cam.fieldOfView = Mathf.Lerp (start.fieldOfView, end.fieldOfView, cameraAnimCurve.Evaluate (perc));
				cam.nearClipPlane = Mathf.Lerp (start.nearClipPlane, end.nearClipPlane, cameraAnimCurve.Evaluate (perc));
				cam.farClipPlane = Mathf.Lerp (start.farClipPlane, end.farClipPlane, cameraAnimCurve.Evaluate (perc));
				cachedTransform.position = Vector3.Lerp (start.position, end.position, positionAnimCurve.Evaluate (perc));
				cachedTransform.rotation = Quaternion.Lerp (start.rotation, end.rotation, rotationAnimCurve.Evaluate (perc));

				currentTime += Time.deltaTime;
				perc = Mathf.Clamp01 (currentTime / transitionTime);
				yield return null;
			}

			// The perc computed on the step that crosses transitionTime is never applied inside
			// the loop, so the exact end pose is set here.
			cam.fieldOfView = end.fieldOfView;
			cam.nearClipPlane = end.nearClipPlane;
			cam.farClipPlane = end.farClipPlane;
			cachedTransform.position = end.position;
			cachedTransform.rotation = end.rotation;
			if(onAnimationEnd != null)
				onAnimationEnd ();
			updater = null;
		}

		/// <summary>
		/// Starts from the default curve for the parameter and takes the first override of the same
		/// type if one exists; a null or empty list keeps the default.
		/// </summary>
		AnimationCurve FindOverridenAnimationCurveIfExists(CameraViewPoint.CameraAnimationCurve.CameraParams type, List<CameraViewPoint.CameraAnimationCurve> overridenAnimationCurves)
		{
			AnimationCurve curve = GetDefaultAnimationCurve (type);
			if (overridenAnimationCurves != null && overridenAnimationCurves.Count > 0)
			{
				var overridingCurve = overridenAnimationCurves.Find (x => x.type == type);
				if (overridingCurve != null)
					curve = overridingCurve.curve;
			}
			return curve;
		}
		AnimationCurve GetDefaultAnimationCurve(CameraViewPoint.CameraAnimationCurve.CameraParams type)
		{
			switch (type) 
			{
			case CameraAnimationCurve.CameraParams.CameraProperties:
				return defaultCameraPropertiesSmoothCurve;
			case CameraAnimationCurve.CameraParams.Rotation:
				return defaultRotationSmoothCurve;
			case CameraAnimationCurve.CameraParams.Position:
				return defaultPositionSmoothCurve;
			// Any other parameter type has no default curve and yields null.
			default:
				return null;
			}
		}
		protected override void OnDestroy (){
			base.OnDestroy ();
			// Removes the same two listeners added in Start, so the messenger stops calling this
			// destroyed object.
			Messenger.RemoveListener ("DoneRenderingToTexture", this.HideCamera);
			Messenger<string>.RemoveListener ("EnteredMenuState", EnableCamera);
		}
		#region Editor
		/// <summary>
		/// Editor helper: gathers every CameraViewPoint in the scene, puts EpisodeViewPoint
		/// instances in one list and all others in the level list, and sorts each by the view
		/// points' own comparison. It then overwrites both arrays, and that sort order fixes the
		/// one-based numbering the Go and Animate methods use.
		/// </summary>
		[ContextMenu("Get Camera Views")]
		void SetupCameraViews()
		{
			CameraViewPoint[] points = GameObject.FindObjectsOfType<CameraViewPoint> ();
			List<CameraViewPoint> episodePoints = new List<CameraViewPoint> ();
			List<CameraViewPoint> levelPoints = new List<CameraViewPoint> ();
			for (int i = 0; i < points.Length; i++) {
				if (points [i] is EpisodeViewPoint)
					episodePoints.Add (points [i]);
				else
					levelPoints.Add (points [i]);
			}
			episodePoints.Sort();
			levelPoints.Sort ();
			episodeViews = episodePoints.ToArray();
			levelNodeViewPoints = levelPoints.ToArray();
		}
		#endregion
	}
}
