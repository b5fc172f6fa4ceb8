/*
 * Moves a singleton's camera toward a world point and back again, in two modes. The tween mode,
 * the first DoZoomIn and DoZoomOut pair, starts DOTween moves on unscaled time and reports
 * completion through tween callbacks. The curve mode, the FocusInOptions overloads, only stores a
 * start pose, a target and two curves, and Update then places the camera each frame. Both modes
 * build the target from a saved camera origin: they scale the sideways and vertical offsets by a
 * centering factor and back the camera off along the origin's forward axis. A zoom-in stores the
 * client and disables the battle area bounds, and a completed zoom-out re-enables them, broadcasts
 * a message and releases the client.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace PrivoTro.DragonFire {
    public class CameraFocus : SingletonMonoBehaviour<CameraFocus> {
        /// <summary>
        /// True from a zoom-in until a completed zoom-out clears the client; false when no instance
        /// exists.
        /// </summary>
        public static bool currentlyFocusing {
            get {
                if ( SingletonMonoBehaviour<CameraFocus>.Instance == null ) return false;
                return SingletonMonoBehaviour<CameraFocus>.Instance.currentCameraFocusClient != null;
            }
        }

        BattleAreaBounds battleAreaBounds {
            get {
                return SingletonMonoBehaviour<BattleAreaBounds>.Instance;
            }
        }

        public Camera focusCamera;

        [Header("Timing")]
        public float focusTransitionDuration = 1;
        /// <summary>
        /// Unscaled seconds elapsed in the current curve focus; each curve DoZoomIn or DoZoomOut
        /// resets it to 0.
        /// </summary>
        float timer;

        [Header("Camera aim")]
        [Range(0f, 1f)]
        public float centering = 1f;
        public float distanceFromTargetOnFocus = 20f;
        /// <summary>
        /// -1 means no override, so DollyFocus and Update use centering instead. Every DoZoomIn
        /// sets it, and the tween overload sets it back to -1 through its default argument. The
        /// curve DoZoomOut leaves it as it is.
        /// </summary>
        float centeringOverride = -1f;

        struct Orientation {
            public Vector3 position;
            public Vector3 forward;
            public Vector3 up;
            public Vector3 right;
        }

        /// <summary>
        /// Camera pose captured on awake; every zoom target is built from it, and zoom-outs return
        /// to its position.
        /// </summary>
        Orientation cameraOrigin;
        /// <summary>
        /// Parent position at the time cameraOrigin was last synced; it is the reference for moving
        /// cameraOrigin along with the parent.
        /// </summary>
        Vector3 cameraParentPositionOrigin;

        enum FocusType {
            ZoomIn,
            ZoomOut,
            ZoomInCurve,
            ZoomOutCurve,
            None
        };

        FocusType focusType = FocusType.None;

        Orientation focusStartPoint;
        Vector3 focusTargetPosition;
        float focusTargetZoom;
        AnimationCurve translationCurve;
        float focusMinDuration;
        AnimationCurve zoomCurve;
        /// <summary>
        /// Cleared after the curve completion fires once, so Update reports each curve focus at
        /// most once.
        /// </summary>
        bool callbacks = true;

        ICameraFocusClient currentCameraFocusClient;
        /// <summary>
        /// Non-null only while paused; it holds the focus type to resume.
        /// </summary>
        FocusType? restoreFocusType;

        protected override void OnAwake() {
            base.OnAwake();
            SetCameraOrigin();
        }

        /// <summary>
        /// Must run before any zoom, because every target is computed from cameraOrigin.
        /// </summary>
        void SetCameraOrigin() {
            cameraParentPositionOrigin = focusCamera.transform.parent.position;

            cameraOrigin.position = focusCamera.transform.position;
            cameraOrigin.forward = focusCamera.transform.forward;
            cameraOrigin.up = focusCamera.transform.up;
            cameraOrigin.right = focusCamera.transform.right;
        }

        /// <summary>
        /// Moves the saved origin by however far the parent has moved since the last sync. Example:
        /// if the parent moved from (0,0,0) to (5,0,0), origin.position gains (5,0,0). Passing
        /// dontUpdate keeps the old origin.
        /// </summary>
        void UpdateCameraOriginDuringEffect(bool dontUpdate = false) {
            if ( !dontUpdate && cameraParentPositionOrigin != focusCamera.transform.parent.position ) {
                cameraOrigin.position += ( focusCamera.transform.parent.position - cameraParentPositionOrigin );
                cameraParentPositionOrigin = focusCamera.transform.parent.position;
            }
        }

        #region Silver bullet method

        /// <summary>
        /// Setting focusType to None stops Update from moving the camera and makes both completion
        /// handlers ignore their calls. Running DOTween tweens are not paused. A second pause
        /// without an unpause stores None as the type to restore.
        /// </summary>
        public void PauseZoom( bool pause ) {
            if ( pause ) {
                restoreFocusType = focusType;
                focusType = FocusType.None;
            } else if ( restoreFocusType != null ) {
                focusType = restoreFocusType.Value;
                restoreFocusType = null;
            }
        }

        /// <summary>
        /// The default centering of -1 keeps the inspector centering value.
        /// </summary>
        public void DoZoomIn( Vector3 position, ICameraFocusClient cameraFocusClient, float centering = -1f ) {

            currentCameraFocusClient = cameraFocusClient;

            battleAreaBounds.enabled = false;

            centeringOverride = centering;

            UpdateCameraOriginDuringEffect();

            DollyFocus( position );
        }

        /// <summary>
        /// Splits the vector from the origin to the target along the origin's right, up and forward
        /// axes, pulls the forward part back by distanceFromTargetOnFocus and scales the side parts
        /// by centering. Example: with the origin at zero facing +z, a target at (10,4,50), a
        /// distance of 20 and centering 0.5, the camera moves to (5,2,30).
        /// </summary>
        void DollyFocus( Vector3 position ) {
            Vector3 diffVector = position - cameraOrigin.position;
            Vector3 right = Vector3.Project( diffVector, cameraOrigin.right );
            Vector3 up = Vector3.Project( diffVector, cameraOrigin.up );
            Vector3 forward = Vector3.Project( diffVector, cameraOrigin.forward );
            // Negative distances clamp to 0, and the clamped value is written back to the public
            // field.
            distanceFromTargetOnFocus = Mathf.Max( 0, distanceFromTargetOnFocus );
            forward -= cameraOrigin.forward * distanceFromTargetOnFocus;
            right *= ( centeringOverride == -1f ) ? centering : centeringOverride;
            up *= ( centeringOverride == -1f ) ? centering : centeringOverride;
            Vector3 toPosition = cameraOrigin.position + right + up + forward;

            focusType = FocusType.ZoomIn;

            // SetUpdate(true) makes the tween ignore Time.timeScale, so the move still runs while
            // the game is paused.
            focusCamera.transform.DOMove( toPosition, focusTransitionDuration ).SetUpdate( true ).SetEase( Ease.OutQuad ).OnComplete( OnCameraZoomInComplete );
        }

        /// <summary>
        /// Shared by the tween completion and Update. It notifies only while the current zoom is
        /// still a zoom-in, so a zoom that was paused or replaced by a zoom-out is not reported.
        /// </summary>
        void OnCameraZoomInComplete() {
            if ( focusType == FocusType.ZoomIn || focusType == FocusType.ZoomInCurve ) {
                if ( currentCameraFocusClient != null ) {
                    currentCameraFocusClient.OnCameraZoomInComplete();
                }
            }
        }

        /// <summary>
        /// The client argument is not used; OnUndoFocus notifies the client stored at zoom-in.
        /// Ease.OutBack overshoots the origin slightly before it settles.
        /// </summary>
        public void DoZoomOut( ICameraFocusClient cameraFocusClient ) {

            focusType = FocusType.ZoomOut;

            focusCamera.transform.DOMove( cameraOrigin.position, focusTransitionDuration ).SetUpdate( true ).SetEase( Ease.OutBack ).OnComplete( OnUndoFocus );
        }

        /*
             *  Simply initiate zoom out function. Not using callbacks.
    */
        public void DoZoomOutOnly() {

            // OnUndoFocus never runs after this, so the bounds stay disabled and the client stays
            // held, which keeps currentlyFocusing true.
            focusType = FocusType.ZoomOut;

            focusCamera.transform.DOMove( cameraOrigin.position, focusTransitionDuration ).SetUpdate( true ).SetEase( Ease.OutBack );
        }

        void OnUndoFocus() {
            // Acts only if the current zoom is a zoom-out, so a zoom-in started before this
            // callback runs is left alone.
            if ( focusType == FocusType.ZoomOut || focusType == FocusType.ZoomOutCurve ) {

                battleAreaBounds.enabled = true;
                Messenger.Broadcast( "OnCameraFocusComplete" );

                if ( currentCameraFocusClient != null ) {
                    currentCameraFocusClient.OnCameraZoomOutComplete();
                    currentCameraFocusClient = null;
                }
            }
        }

        #endregion


        #region Camera focus method w/ curve support


        /// <summary>
        /// Curve mode records the state here and Update moves the camera. The start is the camera's
        /// current pose, not the origin, and the backoff distance comes from
        /// distanceFromTargetOnFocus.
        /// </summary>
        public void DoZoomIn( FocusInOptions options, ICameraFocusClient cameraFocusClient ) {

            // Update reads both curves unconditionally, so both must be supplied.
            if ( options.translationCurve == null || options.zoomCurve == null ) return;

            currentCameraFocusClient = cameraFocusClient;

            battleAreaBounds.enabled = false;

            UpdateCameraOriginDuringEffect( options.dontUpdateCameraOrigin );

            focusType = FocusType.ZoomInCurve;

            //Set camera orientation as focus start
            focusStartPoint = GetCameraStartPosition();

            //Set target
            focusTargetPosition = options.GetFocusPos();

            //Set curves
            translationCurve = options.translationCurve;
            focusTargetZoom = distanceFromTargetOnFocus;
            focusMinDuration = options.minimumDuration;
            centeringOverride = options.centering;

            zoomCurve = options.zoomCurve;

            callbacks = options.callbacks;

            timer = 0f;
        }

        /// <summary>
        /// The target is the saved origin with no backoff. This neither sets the client nor resets
        /// centeringOverride, and Update moves the camera only while a client from an earlier
        /// zoom-in is still held.
        /// </summary>
        public void DoZoomOut( FocusInOptions options, ICameraFocusClient cameraFocusClient ) {

            if ( options.translationCurve == null || options.zoomCurve == null ) return;

            focusType = FocusType.ZoomOutCurve;
            focusStartPoint = GetCameraStartPosition();

            //Set curves
            translationCurve = options.translationCurve;
            focusTargetPosition = cameraOrigin.position;
            focusTargetZoom = 0;
            focusMinDuration = options.minimumDuration;

            zoomCurve = options.zoomCurve;

            callbacks = options.callbacks;

            timer = 0f;
        }

        Orientation GetCameraStartPosition() {
            return new Orientation {
                position = focusCamera.transform.position,
                forward = focusCamera.transform.forward,
                up = focusCamera.transform.up,
                right = focusCamera.transform.right
            };
        }


        #endregion

        void Update() {
            // Without a client, no curve focus advances and its timer does not run.
            if ( currentCameraFocusClient == null ) return;

            if ( focusType == FocusType.ZoomInCurve || focusType == FocusType.ZoomOutCurve ) {
                // The offsets are measured along the start pose's axes, but the backoff runs along
                // the origin's forward axis.
                Vector3 diffVector = focusTargetPosition - focusStartPoint.position;
                Vector3 right = Vector3.Project( diffVector, focusStartPoint.right );
                Vector3 up = Vector3.Project( diffVector, focusStartPoint.up );
                Vector3 forward = Vector3.Project( diffVector, focusStartPoint.forward );

                focusTargetZoom = Mathf.Max( 0, focusTargetZoom );

                forward -= cameraOrigin.forward * focusTargetZoom;
                right *= ( centeringOverride == -1f ) ? centering : centeringOverride;
                up *= ( centeringOverride == -1f ) ? centering : centeringOverride;


                // The last key time of each curve is taken as its length, and the longer one sets
                // focusTime. Each curve is then evaluated on time scaled to its own length, so
                // both end together. Example: with translation ending at 2 and zoom at 1, at timer
                // 1 the zoom curve is evaluated at 1/(2/1)=0.5 and the translation curve at 1.
                var translationTime = translationCurve.keys[translationCurve.length - 1].time;
                var zoomTime = zoomCurve.keys[zoomCurve.length - 1].time;

                var focusTime = Mathf.Max( translationTime, zoomTime );

                float time = Mathf.Clamp( timer, 0.0f, focusTime );

                // The zoom curve scales the whole forward part, backoff included, and the
                // translation curve scales the sideways and vertical parts.
                forward *= zoomCurve.Evaluate( time / ( focusTime / zoomTime ) );
                float evaluatedPos = translationCurve.Evaluate( time / ( focusTime / translationTime ) );

                right *= evaluatedPos;
                up *= evaluatedPos;

                focusCamera.transform.position = focusStartPoint.position + right + up + forward;

                timer += Time.unscaledDeltaTime;

                // Check callbacks and compare to FocusTime
                if ( timer >= Mathf.Max( focusTime, focusMinDuration ) && callbacks ) {
                    callbacks = false;
                    if ( focusType == FocusType.ZoomInCurve ) OnCameraZoomInComplete();
                    else OnUndoFocus();
                }
            }
        }
    }
}
