/*
 * Starts camera focus for killshots and for powers. FocusOnKillshotEvents, on a qualifying kill,
 * averages the target and attacker positions, works out a hold time from their animations, raises
 * FocusEvents.OnFocusCallbacks before or after the zoom-in, and after the hold raises undo and
 * zooms out. FocusOnPowerEvents does the same for powers holding a FocusEffect, focusing either
 * when the power starts or when its effect fires later. Both are ICameraFocusClients of the
 * CameraFocus on the same object and skip new focus while CameraFocus.currentlyFocusing is set.
 * FocusInOptions bundles the parameters of a single focus request.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire {

    [RequireComponent(typeof(CameraFocus))]
	public class FocusOnKillshotEvents : MonoBehaviour, ICameraFocusClient {
	    [Header("Focus events")]
        public bool onKill;
        public bool onHeroKill = true;
        public bool onTaggedUnitKill = true;

        [Header("Killshot specific")]
        [Tooltip("Focus effects will wait for camera zoom to finish")] 
        public bool zoomBeforeFocusKillshot;
        [Tooltip("Focus effects will stop before camera zooms out")]
        public bool zoomAfterFocusKillshot = true;

        [Header("Timing")]
        [RangeAttribute(0f, 1f)]
        [Tooltip("Will not into account timescaling")]
        public float durationTimesDeathAnimation = 1;
        [Tooltip("Will not into account timescaling")]
        public float durationPlus = 0.5f;

	    CameraFocus cameraFocus;
        /// <summary>
        /// Written by KillshotFocus and read by OnCameraZoomInComplete when it starts the hold.
        /// </summary>
        private float duration = 0;
        
        List<Unit> focusedUnits = new List<Unit>();

        void OnEnable() {
            // Subscribes only when at least one trigger flag is set.
            if (onKill || onHeroKill || onTaggedUnitKill) {
                Unit.OnUnitKillshotCallbacks += KillshotFocus;
            }

            cameraFocus = GetComponent<CameraFocus>();
        }        
                    
        void OnDisable() {
            if (onKill || onHeroKill || onTaggedUnitKill) {
                Unit.OnUnitKillshotCallbacks -= KillshotFocus;
            }
        }
		
        public void KillshotFocus(IEnumerable<Unit> attackers, Unit target) {
            // Only acts while CameraFocus is not currentlyFocusing.
            if (CameraFocus.currentlyFocusing) 
                return;

            // Returns unless at least one enabled trigger matches the target.
            if (!onKill && !(onHeroKill && (target.isHero || target.HasTag("Boss"))) &&
                 !(onTaggedUnitKill && target.HasTag(StringHash.FocusOnDeath))) {
                return;
            }

            Vector3 focusCenter = target.position;
            // Starts at 1 to count the target; target at (0,0,0) and one attacker at (4,0,2) sum
            // to (4,0,2) and divide by 2 to (2,0,1). Null attackers are skipped.
            int divider = 1;
            foreach (var attacker in attackers) {
                if (attacker != null) {
                    focusCenter += attacker.transform.position;
                    divider += 1;
                }
            }
            var position = focusCenter / divider;

            // Longest remaining attack time up to the "Attack" trigger, plus durationPlus and the
            // scaled death animation: 0.3 + 0.5 + 1 × 1.2 gives 2.0 seconds.
            duration = 0;
            foreach (var attacker in attackers){
                if (attacker != null) {
                    duration = Mathf.Max(duration, attacker.animationHandler.GetRemainingDurationForAnimationUntilTrigger(Unit.State.Attacking, "Attack"));
                }
            }
            duration += (durationPlus + durationTimesDeathAnimation * target.animationHandler.GetDurationForAnimation(Unit.State.Dying));

            // One reused list, cleared per kill; listeners receive this same instance.
            focusedUnits.Clear();
            foreach (var attacker in attackers) {
                if (attacker != null) {
                    focusedUnits.Add(attacker);
                }
            }
            focusedUnits.Add(target);

            // When zooming first, OnCameraZoomInComplete raises the focus instead.
            if (!zoomBeforeFocusKillshot) {
                FocusEvents.OnFocusCallbacks(focusedUnits);             
            }
            // Passing this makes CameraFocus call the completion methods below.
            cameraFocus.DoZoomIn(position, this);
        }

        IEnumerator TimedUndoFocus(float unscaledDuration) {
            // Real time is used so the hold does not stretch while time is slowed.
            float timer = Time.realtimeSinceStartup;
            
            while (Time.realtimeSinceStartup - timer < unscaledDuration) {
                yield return null;
            }

            // Undo is raised here before zooming out, or after zoom-out in
            // OnCameraZoomOutComplete.
            if (zoomAfterFocusKillshot) {
                FocusEvents.OnUndoFocusCallbacks();
            }
            cameraFocus.DoZoomOut(this);
        }
        
        /// <summary>
        /// Called when camera zoom in has finished panning.
        /// </summary>
        public void OnCameraZoomInComplete() {
            // The hold is timed from the camera's arrival, not from the kill.
            StartCoroutine(TimedUndoFocus(duration));
            if (zoomBeforeFocusKillshot) {
                FocusEvents.OnFocusCallbacks(focusedUnits);             
            }
        }

        /// <summary>
        /// Called when camera zoom out has finished panning.
        /// </summary>
        public void OnCameraZoomOutComplete() {
            if (!zoomAfterFocusKillshot) {
                FocusEvents.OnUndoFocusCallbacks();
            }
        }
	}

    [RequireComponent(typeof(CameraFocus))]
    public class FocusOnPowerEvents : MonoBehaviour, ICameraFocusClient {
        /// <summary>
        /// Seconds TimedUndoFocus waits at most for a power's focus effect to fire.
        /// </summary>
        const float focusFallbackTimeLimit = 3;
        [Header("Focus events")]
        public bool onTaggedSuperPower;

        [Header("Power specific")]
        [Tooltip("Focus effects will wait for camera zoom to finish")]
        public bool zoomBeforeFocusPower;

	    [Tooltip("Focus effects will stop before camera zooms out")]
        public bool zoomAfterFocusPower = true;
        
        [Tooltip("Focus only happens when used first time in the battle")]
        public bool onlyFocusOnce = true;

        List<Unit> focusedUnits = new List<Unit>();
        
        ///Don't think this should be static although it might be a usefull information
        public bool currentlyFocusing
        {
            get { return CameraFocus.currentlyFocusing; }
        }

	    CameraFocus cameraFocus;

	    void OnEnable() {
            cameraFocus = GetComponent<CameraFocus>();
            if(onTaggedSuperPower){
                Unit.OnUnitPowerCallbacks += SuperPowerFocus;
                PrivoTro.DragonFire.PowerSystem.FocusEffect.OnTriggerFocusEffectCallbacks += PowerEffectFocus;
            }
	    }

	    void OnDisable() {
            if (onTaggedSuperPower) {
                Unit.OnUnitPowerCallbacks -= SuperPowerFocus;
                PrivoTro.DragonFire.PowerSystem.FocusEffect.OnTriggerFocusEffectCallbacks -= PowerEffectFocus;
            }
	    }

        /// <summary>
        /// True once OnFocusCallbacks has been raised for the current focus; cleared when zoom-out
        /// completes.
        /// </summary>
        bool onFocusSent = false;
        /// <summary>
        /// Set when a power's FocusEffect does not activate on start, so PowerEffectFocus starts
        /// the zoom instead.
        /// </summary>
        bool startPowerFocusAtSecondaryTrigger = false;
        /// <summary>
        /// Keeps TimedUndoFocus from starting its hold until PowerEffectFocus clears it.
        /// </summary>
        bool waitForPowerTrigger = false;
        Unit currentPowerFocusUnit;
        float currentFocusDuration;

        HashSet<string> focusAlreadyHappenedPowers = new HashSet<string>();
        
        void DoZoomIn(Vector3 position) {
            cameraFocus.DoZoomIn(position, this);
        }

        void DoZoomOut() {
            
        }
        
        /// <summary>
        /// Ignores remote proxies, disabled or null powers, and any call while a focus is running.
        /// </summary>
        void SuperPowerFocus(Unit unit, Power power) {
            if (unit.isRemoteProxy) {
                return;
            }
            if (power!=null && !power.enabled){
                Debug.LogError("SuperPowerFocus Called for disabled power!!");
                return;
            }
            if (!currentlyFocusing) {
                if(power == null) {
                    Debug.LogError("A non-existing power triggered a callback.");
                    return;
                }

                var focusEffect = FindFocusEffectFromPower(power);

                // The once-only rule applies only to powers that contain a FocusEffect.
                if (focusEffect != null && onlyFocusOnce) {
                    if (focusAlreadyHappenedPowers.Contains(power.uniqueId)) {
                        return;
                    }
                    focusAlreadyHappenedPowers.Add(power.uniqueId);
                }

                // Zooms to the power's user at once and holds 0.5 seconds after the effect fires.
                if(focusEffect!= null && focusEffect.activateOnStart) {
                    waitForPowerTrigger = true;
                    currentPowerFocusUnit = unit;

                    currentFocusDuration = 0.5f;
                    DoZoomIn(unit.transform.position);

                    focusedUnits.Clear();
                    focusedUnits.Add(unit);

                    if (!zoomBeforeFocusPower) {
                        FocusEvents.OnFocusCallbacks(focusedUnits);
                        onFocusSent = true;
                    }
                }
                else if(focusEffect!=null && focusEffect.activateOnStart == false){
                    startPowerFocusAtSecondaryTrigger = true;
                }
                
            } 
        }


        /// <summary>
        /// Builds an instance of each EffectNode to read its effect; the last FocusEffect found
        /// wins, and null comes back when the power is null or has none.
        /// </summary>
        private FocusEffect FindFocusEffectFromPower(Power power)
        {
            FocusEffect focusEffect = null;
            if (power!=null)
            {
                foreach (var node in power.nodes) {
                    if (node is EffectNode) {
                        var activeEffect = (node as EffectNode).CreateInstance();
                        var effect = activeEffect.effect;

                        if (effect is FocusEffect) {
                            focusEffect = effect as FocusEffect;
                        }
                    }

                }
            }
            return focusEffect;
        }

        /// <summary>
        /// Clearing waitForPowerTrigger releases TimedUndoFocus into its hold phase.
        /// </summary>
        private void PowerEffectFocus(IEnumerable<Unit> units) {
            waitForPowerTrigger = false;
            if(startPowerFocusAtSecondaryTrigger)
            {
                Vector3 focusCenter = Vector3.zero;
                // Centroid of the effect's units: (0,0,0) and (2,0,4) give (1,0,2). An empty set
                // leaves divider at 0 and skips the zoom.
                var divider = 0;
                foreach (var unit in units)
                {
                    focusCenter += unit.transform.position;
                    divider += 1;
                }
                if(divider > 0)
                {
                    currentFocusDuration = 0.5f;
                    DoZoomIn(focusCenter / divider);

                    focusedUnits.Clear();
                    focusedUnits.AddRange(units);

                    if (!zoomBeforeFocusPower)
                    {
                        FocusEvents.OnFocusCallbacks(focusedUnits);
                        onFocusSent = true;
                    }
                }
            }

            // After focus is raised, new units join it through OnAddToOngoingFocusCallbacks;
            // before that, while zooming in, they go into focusedUnits and are raised with it in
            // OnCameraZoomInComplete.
            if (onFocusSent) {
                FocusEvents.OnAddToOngoingFocusCallbacks(units);
            }
            else if (currentlyFocusing && !onFocusSent) {
                focusedUnits.AddRange(units);
            }
        }

        /// <summary>
        /// First waits for the power trigger for at most focusFallbackTimeLimit, then holds
        /// unscaledDuration real seconds. A trigger at 1.2 s gives undo at about 1.7 s after
        /// zoom-in; no trigger gives 3 + 0.5 s.
        /// </summary>
        IEnumerator TimedUndoFocus(float unscaledDuration){
            float fallbackTimer = Time.realtimeSinceStartup;
            while(waitForPowerTrigger && (Time.realtimeSinceStartup - fallbackTimer) < focusFallbackTimeLimit){
                // If the user is gone or dying, waiting stops and the hold is skipped.
                if (currentPowerFocusUnit == null || currentPowerFocusUnit.CurrentState == Unit.State.Dying){
                    waitForPowerTrigger = false;
                    unscaledDuration = 0;
                }
                yield return null;
            }

            float timer = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - timer < unscaledDuration) {
                yield return null;
            }
            // Undo is raised before the zoom-out step here, or in OnCameraZoomOutComplete
            // otherwise.
            if (zoomAfterFocusPower) {
                FocusEvents.OnUndoFocusCallbacks();
            }
            DoZoomOut();
        }

        /// <summary>
        /// Called when camera zoom in has finished panning.
        /// </summary>
        public void OnCameraZoomInComplete() {
            StartCoroutine(TimedUndoFocus(currentFocusDuration));
            if (zoomBeforeFocusPower) {
                FocusEvents.OnFocusCallbacks(focusedUnits);
            }
        }

        /// <summary>
        /// Called when camera zoom out has finished panning.
        /// </summary>
        public void OnCameraZoomOutComplete() {
            // Reset so the next power focus raises OnFocusCallbacks afresh.
            onFocusSent = false;
            if (!zoomAfterFocusPower) {
                FocusEvents.OnUndoFocusCallbacks();
            }

            currentPowerFocusUnit = null;
        }
    }

    /// <summary>
    /// Bundles the parameters of one camera focus request on a unit.
    /// </summary>
    public struct FocusInOptions {

        public enum FocusType { Color, Slowdown, Both, None };
        public Unit unit;
        public AnimationCurve zoomCurve;
        public AnimationCurve translationCurve;
        public float minimumDuration;
        [RangeAttribute(-5.0f, 5.0f)]
        public float heighOffSet;
        /// <summary>
        /// Limits centering to the range 0 to 1.
        /// </summary>
        [RangeAttribute(0f, 1f)]
        public float centering;
        public bool callbacks;
        public FocusType focusType;
        public bool dontUpdateCameraOrigin;    // this will keep the camera in place when focusing, instead of moving it towards the focal point.

        /// <summary>
        /// Unit position raised by heighOffSet: a unit at (3,1,0) with offset 2 gives (3,3,0).
        /// </summary>
        public Vector3 GetFocusPos() {
            return unit.position + new Vector3(0, heighOffSet, 0);
        }
    }
}
