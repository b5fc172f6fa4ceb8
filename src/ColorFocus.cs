/*
 * Darkens the screen with a translucent overlay while units are focused, and cuts up to two halo
 * windows into the overlay's shader around highlighted units, with a matching spotlight image for
 * each. OnEnable reads the overlay's sorting layer and order, assigns the highlight material and
 * subscribes to the overlay-only focus events; OnDisable unsubscribes them. DoFocus fades the
 * overlay alpha up to focusAmount, and UndoFocus fades it to zero, then disables the overlay and
 * clears the halo slots. OnUnitFocus lifts a unit's SkeletonAnimation renderer above the overlay
 * and saves its old sorting in originalSortingData, which RemoveFocusOnAllUnits uses to restore
 * it. UpdateOverlay runs every frame and pushes per-slot viewport rectangles and the overlay
 * colour to the material.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace PrivoTro.DragonFire{

    public class ColorFocus : BaseFocusBehaviour {

        /// <summary>
        /// Sizes both highlight slot arrays and sets how many numbered _Tex and _ViewportPositions
        /// shader properties get written, so the slots are 0 and 1.
        /// </summary>
        private const int MaxShaderTextures = 2;

        /// <summary>
        /// Halo width as a fraction of viewport width at the distance the unit had when
        /// highlighted; 0.1 gives a rectangle one tenth of the screen wide.
        /// </summary>
        [RangeAttribute(0f,0.2f)]public float haloIntencity;
        [RangeAttribute(0f,1f)]public float focusAmount; //how much translucent overlay covers the screen
        public float focusTime;
        
        //overlay that takes focus effect
        public Image focusOverlayImage;
        //halo image, seperate from focus image.
        public Texture2D highlighTexture;
        //material for setting focus effect
        public Material highlighMaterial;
        
        /// <summary>
        /// Stays null if the overlay has no OverrideCanvasSortingLayer; focusOrder stays 0 if it
        /// has no Canvas.
        /// </summary>
        string focusLayer = null;
        int focusOrder = 0;
        /// <summary>
        /// Set by DoFocus and cleared by UndoFocus, so a repeated call of either only broadcasts
        /// completion and does nothing else.
        /// </summary>
        bool focusActive = false;
        /// <summary>
        /// Kept so a DoFocus arriving mid-fade can kill it before its OnComplete disables the
        /// overlay and strips sorting from units just focused.
        /// </summary>
        Tween fadeOutTween;

        RectTransform canvasRect;
        
        public RectTransform[] spotlights;
        public Vector2 spotlightDefaultScale;
        /// <summary>
        /// World-space height added above the unit's position to centre the halo.
        /// </summary>
        private float lightOffsetY = 0.4f;

        //unit's original sorting information
        Dictionary<Unit, Pair<string, int>> originalSortingData = new Dictionary<Unit, Pair<string, int>>();
        /// <summary>
        /// A null entry is a free slot; the matching startZdistanceToUnits entry holds the squared
        /// camera distance at highlight time, or -1 once cleared.
        /// </summary>
        Unit[] highlightUnits = new Unit[MaxShaderTextures]; //Max number of units that can be focused 
        float[] startZdistanceToUnits = new float[MaxShaderTextures];

        protected override void OnEnable(){
            base.OnEnable();

            // Runs before SetMaterialImage, so this first push goes to whatever material the
            // overlay already has.
            UpdateOverlay();
            OverrideCanvasSortingLayer layer = focusOverlayImage.gameObject.GetComponent<OverrideCanvasSortingLayer>();
            if(layer != null) {
                focusLayer = layer.sortingLayerName;
            }
            Canvas canvas = focusOverlayImage.gameObject.GetComponent<Canvas>();
            if(canvas != null) {
                // One above the overlay canvas order, so focused units draw in front of the
                // darkening.
                focusOrder = canvas.sortingOrder + 1;
            }
            
            // Replaces the overlay material only when highlighTexture is not null.
            SetMaterialImage(highlighTexture);
            FocusEvents.OnFocusOverlayOnly += DoFocus;
            FocusEvents.OnUndoFocusOverlayOnly += UndoFocus;
            FocusEvents.OnUnitAddHighlight += AddUnitHighlight;
            FocusEvents.OnAddToOngoingFocusCallbacksOverlayOnly += AddToCurrentFocus;
            if( focusOverlayImage!= null)
            {
                // canvasRect is what UpdateOverlay uses to turn viewport positions into anchored
                // spotlight positions.
                var canvasx = focusOverlayImage.GetComponent<Canvas>();
                canvasRect = canvasx.GetComponent<RectTransform>();
            }
        }

        protected override void OnDisable(){
            base.OnDisable();
            FocusEvents.OnFocusOverlayOnly -= DoFocus;
            FocusEvents.OnUndoFocusOverlayOnly -= UndoFocus;
            FocusEvents.OnUnitAddHighlight -= AddUnitHighlight;
            FocusEvents.OnAddToOngoingFocusCallbacksOverlayOnly -= AddToCurrentFocus;
        }

        /// <summary>
        /// Takes the first free slot; with both slots full the unit is ignored. There is no
        /// duplicate check, so one unit can fill both slots.
        /// </summary>
        void AddUnitHighlight(Unit unit){
            for (int i = 0; i < MaxShaderTextures; i++){
                if (highlightUnits[i] == null){
                    highlightUnits[i] = unit;
                    startZdistanceToUnits[i] = GetCamDistance(unit);
                    if(spotlights.Length > i)
                    {
                        spotlights[i].gameObject.SetActive(true);
                    }
                    UpdateOverlay();
                    break;
                }
            }
        }

        /// <summary>
        /// Squared distance in the Y-Z plane: camera (5,2,-10) and unit (0,0,0) give 0+4+100 = 104.
        /// Being squared, doubling the distance makes the ratio in UpdateOverlay 4, not 2.
        /// </summary>
        float GetCamDistance(Unit unit)
        {
            var camPos = Camera.main.transform.position;
            var unitPos = unit.transform.position;
            //ignore world's X when measuring distance.

            unitPos.x = 0; 
            camPos.x = 0; 
            return (unitPos - camPos).sqrMagnitude;
        }


        protected override void OnUnitFocus(Unit unit){
            base.OnUnitFocus(unit);
            
            // Return early so a second focus cannot overwrite the saved values with the focus
            // layer.
            if (originalSortingData.ContainsKey(unit))
                return;
            
            // The true argument also searches inactive children.
            var skeletonAnimations = unit.gameObject.GetComponentInChildren<SkeletonAnimation>(true);
         
            if (skeletonAnimations != null){
                var skelAnim = skeletonAnimations.GetComponent<Renderer>();
                // first holds the sorting layer name, second the sorting order.
                originalSortingData.Add(unit, new Pair<string, int>(skelAnim.sortingLayerName, skelAnim.sortingOrder));

                skelAnim.sortingLayerName = focusLayer;
                skelAnim.sortingOrder = focusOrder;
            }
        }

        void RemoveFocusOnAllUnits(){
            for (int i = 0; i < MaxShaderTextures; i++) {
                if (highlightUnits[i] != null) {
                    highlightUnits[i] = null;
                    startZdistanceToUnits[i] = -1;
                    if(spotlights.Length > i)
                    {
                        spotlights[i].gameObject.SetActive(false);
                    }
                }
            }
            
            // allUnits comes from the base class; a saved entry is restored and removed only for
            // units listed there.
            foreach (var unit in allUnits) {
                if (originalSortingData.ContainsKey(unit)) {
                    var skeletonAnimations = unit.gameObject.GetComponentInChildren<SkeletonAnimation>(); 
                    if (skeletonAnimations != null){
                        var skelAnim = skeletonAnimations.GetComponent<Renderer>();

                        var original = originalSortingData[unit];
                        skelAnim.sortingLayerName = original.first;
                        skelAnim.sortingOrder = original.second;
                        originalSortingData.Remove(unit);
                    }
                }
            }

            UpdateOverlay();
        }

        /// <summary>
        /// When no focus is active, completion is broadcast at once so a listener waiting on it is
        /// not left hanging.
        /// </summary>
        protected override void UndoFocus(){
            base.UndoFocus();

            if (!focusActive){
                OnColorFocusComplete();
                return;
            }
            
            focusActive = false;

            //disable focus overlay when fadeout complete
            fadeOutTween = DOTween.ToAlpha(() => focusOverlayImage.color, x => focusOverlayImage.color = x, 0f, focusTime)
                .SetUpdate(true)
                .OnComplete(() => {
                    // Sorting is restored only after the fade ends, so units stay above the
                    // overlay until it is fully clear.
                    DisableFocusOverlay();
                    OnColorFocusComplete();
                });
        }

        protected override void DoFocus(IEnumerable<Unit> focusedUnits) {
            base.DoFocus(focusedUnits);

            if (focusActive){
                OnColorFocusComplete();
                return;
            }
            focusActive = true;
            // Stops a pending fade-out so its OnComplete cannot disable the overlay that is being
            // faded back in.
            if (fadeOutTween != null && fadeOutTween.IsActive()) fadeOutTween.Kill();
            focusOverlayImage.enabled = true;
            
            // Fades from the current alpha, so an interrupted fade-out resumes from where it
            // stopped.
            DOTween.ToAlpha(() => focusOverlayImage.color, x => focusOverlayImage.color = x, focusAmount, focusTime)
                .SetUpdate(true)
                .OnComplete(OnColorFocusComplete);
        }

        void DisableFocusOverlay(){
            focusOverlayImage.enabled = false;
            
            RemoveFocusOnAllUnits();
        }
        
        /// <summary>
        /// Per-frame refresh so halos and spotlights follow moving units and camera.
        /// </summary>
        void Update(){
            UpdateOverlay();
        }

        //Overlay and shader uses normalized viewportPositions
        void UpdateOverlay() {
            var material = focusOverlayImage.material;
            
            for (int i = 0; i < MaxShaderTextures; i++) {
                // An empty slot pushes a zero rectangle to the shader.
                Vector4 viewportPositions = Vector4.zero;
                if (highlightUnits[i] != null) {
                    Unit u = highlightUnits[i];
                    
                    // Start distance 100 and current 400 give a multiplier of 4, so haloIntencity
                    // 0.1 becomes size 0.025.
                    var distanceMultiplier = GetCamDistance(u) / startZdistanceToUnits[i];
                    float size = haloIntencity / distanceMultiplier;
                    
                    Vector3 viewportPos = u.transform.position + new Vector3(0, lightOffsetY);
                    Vector3 normalizedViewPort = Camera.main != null
                        ? Camera.main.WorldToViewportPoint(viewportPos)
                        : Vector3.zero;
                    //use halo size to set left and right edges
                    viewportPositions.x = normalizedViewPort.x - 0.5f * size;
                    // With viewport x 0.5 and size 0.1, left edge x is 0.45 and right edge z is
                    // 0.55.
                    viewportPositions.z = normalizedViewPort.x + 0.5f * size;
                    //use halo heigth to set bottom and top edges
                    float heightToWidthRatio = (float) highlighTexture.height / highlighTexture.width;
                    float screenScaling = (float) Screen.width / Screen.height;
                    // Keeps the texture's aspect on screen: a square texture on 1920x1080 gives 1
                    // × 1.778, so size 0.1 spans 0.178 of viewport height.
                    float haloHeigthInViewport = heightToWidthRatio * screenScaling;
                    float yValue = haloHeigthInViewport * size;
                    viewportPositions.y = normalizedViewPort.y - 0.5f * yValue;
                    viewportPositions.w = normalizedViewPort.y + 0.5f * yValue;

                    if (spotlights.Length > i) {
                        var light = spotlights[i];    
                        if(light != null) {
                            // The spotlight is placed at the unit's own position, without
                            // lightOffsetY.
                            var pos = Camera.main.WorldToViewportPoint(u.transform.position);

                            // Maps viewport 0..1 to canvas coordinates centred on zero: pos.x 0.75
                            // on a canvas 800 wide gives 600 − 400 = 200.
                            var cameraPos = new Vector3(pos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x*0.5f, pos.y*canvasRect.sizeDelta.y-canvasRect.sizeDelta.y*0.5f, 0);

                            // Halo width in pixels times spotlightDefaultScale.x; size already
                            // carries one division by distanceMultiplier, so width falls with its
                            // square while height falls linearly.
                            var width = Mathf.Abs(viewportPositions.x - viewportPositions.z) * Screen.width * spotlightDefaultScale.x / distanceMultiplier;
                            var height = Screen.height/ distanceMultiplier;
                            light.sizeDelta = new Vector2(width, height);
                            light.anchoredPosition = new Vector2(cameraPos.x, cameraPos.y + 0.5f * light.rect.size.y);
                            // match overlay fade
                            Image lightImg = light.GetComponent<Image>();
                            // Spotlight alpha follows the overlay so both fade together.
                            lightImg.color = new Color(1, 1, 1, focusOverlayImage.color.a);
                        }
                    }
                }

                // Per slot: x left, y bottom, z right, w top, all in viewport units.
                material.SetVector("_ViewportPositions" + i, viewportPositions);
            }
            
            //set overlay color (fade amount)
            material.SetColor("_Color", focusOverlayImage.color);
            
            // Marks the UI graphic for rebuild so the new material values are used.
            focusOverlayImage.SetMaterialDirty();
        }
        
        /// <summary>
        /// Puts highlighMaterial on the overlay and gives the same halo texture to every slot.
        /// </summary>
        void SetMaterialImage(Texture2D texture){
            if (texture != null){
                var mat = focusOverlayImage.material = highlighMaterial;

                for (int i = 0; i < MaxShaderTextures; i++) {
                    mat.SetTexture("_Tex" + i, texture);   
                }
                
                focusOverlayImage.SetMaterialDirty();
            }
        }

        /// <summary>
        /// Sent when a fade completes, or at once when DoFocus or UndoFocus finds the state already
        /// set.
        /// </summary>
        void OnColorFocusComplete() {
            Messenger.Broadcast("ColorFocusComplete");
        }
    }
}
