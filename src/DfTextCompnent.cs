namespace PrivoTro.DragonFire
{
    using UnityEngine;
    using TMPro;

    /// <summary>
    /// Representation of Dragonfire Text Component. DfTextCompnent serves as a manager for the underlying text components, that
    /// are swapped in and out of the available rendering text components Unity Text, TextMesh and all TMPro compenent.
    /// 
    /// </summary>
    public class DfTextCompnent
    {
        public bool IsUpdated = false;
        public GameObject UnityTextGo;
        public GameObject TmProTextGo;
        public GameObject NEWesternTextGo;

        // Text Components
        private TextMeshPro _tmProText;
        private TextMeshProUGUI _uguiText;
        private TextMeshPro _nEWesternTmProText;
        private TextMeshProUGUI _nEWesternUguiText;
        private TextMesh _unityTextMesh;
        private UnityEngine.UI.Text _unityText;
        public bool NeedCanvas; 

        public static readonly string UnityTextGoName = "UnityText";
        public static readonly string TmProTextGoName = "TmProText";
        public static readonly string NEWesternTextGoName = "Non-EnglishWestern";

        public virtual void AddComponent(GameObject go)
        {
            // IsUpdated is set at the end of InitializeComponent, so this method runs only once
            // per instance. Reset IsUpdated to rebuild the components.
            if (IsUpdated)
                return;
            // Must run first: it finds or creates the three child objects and picks up components
            // already on them. The null checks below rely on that, so they add components only
            // where none exist.
            InitializeComponent(go);
            // The canvas path uses UI components (Text, TextMeshProUGUI). The other path uses the
            // world-space TextMesh and TextMeshPro.
            if (NeedCanvas == true)
            {
                // Captured before the components are created, so this is true only when the TMPro
                // component is added now. A TMPro component that already exists keeps its font,
                // while the Unity font is reassigned on every call.
                bool tmProOn = (_uguiText == null);
                _unityText = ( _unityText != null ) ? _unityText : UnityTextGo.AddComponent<UnityEngine.UI.Text>();
                _uguiText = (_uguiText != null) ? _uguiText : TmProTextGo.AddComponent<TextMeshProUGUI>();
                _nEWesternUguiText = (_nEWesternUguiText != null) ? _nEWesternUguiText : NEWesternTextGo.AddComponent<TextMeshProUGUI>();
                if (tmProOn)
                {
                    _uguiText.font = LocalizationManager.Instance.TMProFont;
                }
                _unityText.font = LocalizationManager.Instance.UnityFont;
            }
            else
            {
                // Same rule as the canvas branch: only a newly created TextMeshPro gets the
                // localized TMPro font.
                bool tmProOn = (_tmProText == null) ;
                _unityTextMesh = (_unityTextMesh != null) ? _unityTextMesh : UnityTextGo.AddComponent<TextMesh>();
                _tmProText = (_tmProText != null) ? _tmProText : TmProTextGo.AddComponent<TextMeshPro>();
                _nEWesternTmProText = (_nEWesternTmProText != null) ? _nEWesternTmProText : NEWesternTextGo.AddComponent<TextMeshPro>();
                if (tmProOn)
                {
                    _tmProText.font = LocalizationManager.Instance.TMProFont;
                }
                _unityTextMesh.font = LocalizationManager.Instance.UnityFont;
                // TextMeshPro components centre their text on the child's container. Both TMPro
                // children get the same anchor so the renderers line up when one is swapped for
                // another.
                _tmProText.textContainer.anchorPosition = TextContainerAnchors.Middle;

                _nEWesternTmProText.textContainer.anchorPosition = TextContainerAnchors.Middle;
            }
        }

        /// <summary>
        /// Initializes Components for the game object. The reason we need to dothis is that the underlying static text 
        /// gameobjects needs to remain with in the progress of the prefab .
        /// </summary>
        /// <param name="go">DfText GameObject to use for initialization.</param>
        public virtual void InitializeComponent(GameObject go)
        {
            UnityTextGo = (UnityTextGo != null) ? UnityTextGo : ( go.transform.FindChild(UnityTextGoName) != null ) ? go.transform.FindChild(UnityTextGoName).gameObject : new GameObject(UnityTextGoName);
            TmProTextGo = (TmProTextGo != null) ? TmProTextGo : (go.transform.FindChild(TmProTextGoName) != null) ? go.transform.FindChild(TmProTextGoName).gameObject : new GameObject(TmProTextGoName);
            NEWesternTextGo = (NEWesternTextGo != null) ? NEWesternTextGo : (go.transform.FindChild(NEWesternTextGoName) != null) ? go.transform.FindChild(NEWesternTextGoName).gameObject : new GameObject(NEWesternTextGoName);
            if (NeedCanvas == true)
            {
                _unityText = (_unityText != null) ? _unityText : UnityTextGo.GetComponent<UnityEngine.UI.Text>();
                _uguiText = (_uguiText != null) ? _uguiText : TmProTextGo.GetComponent<TextMeshProUGUI>();
                _nEWesternUguiText = (_nEWesternUguiText != null) ? _nEWesternUguiText : NEWesternTextGo.GetComponent<TextMeshProUGUI>();
            }
            else
            {
                _tmProText = (_tmProText != null) ? _tmProText : TmProTextGo.GetComponent<TextMeshPro>();
                _nEWesternTmProText = (_nEWesternTmProText != null) ? _nEWesternTmProText : NEWesternTextGo.GetComponent<TextMeshPro>();
                _unityTextMesh = (_unityTextMesh != null) ? _unityTextMesh : UnityTextGo.GetComponent<TextMesh>();
            }
            UnityTextGo.transform.SetParent(go.transform, false);
            TmProTextGo.transform.SetParent(go.transform, false);
            NEWesternTextGo.transform.SetParent(go.transform, false);

            SetChildRectProperties(go, UnityTextGo);
            SetChildRectProperties(go, TmProTextGo);
            SetChildRectProperties(go, NEWesternTextGo);
            IsUpdated = true;
        }

        /// <summary>
        /// Copies a rect on two game objects from a given parent to a given child.
        /// </summary>
        /// <param name="parent">Parent which holds the rect transformation that will be copied to the child rect.</param>
        /// <param name="child">Child rect transformation that has to be updated.</param>
        public virtual void SetChildRectProperties(GameObject parent, GameObject child)
        {
        }

        /// <summary>
        /// Removes unused components for this DfText GameObject.
        /// </summary>
        /// <param name="go">DfText GameObject needed for finding the gameobjects.</param>
        public virtual void RemoveComponent(GameObject go)
        {
            // A null object is ignored, so this can be called on objects that are already gone.
            if (go == null)
            {
                return;
            }

            Transform tmGo = null;

            // Find looks only at direct children, by the fixed names. GetComponentInChildren(true)
            // also returns components on inactive objects, so children that were switched off
            // earlier are still found.
            tmGo = go.transform.Find(UnityTextGoName);
            if (tmGo != null)
            {
                _unityText = tmGo.GetComponentInChildren<UnityEngine.UI.Text>(true);
                _unityTextMesh = tmGo.GetComponentInChildren<TextMesh>(true);
            }

            tmGo = go.transform.Find(TmProTextGoName);
            if (tmGo != null)
            {
                _tmProText = tmGo.GetComponentInChildren<TextMeshPro>(true);
                _uguiText = tmGo.GetComponentInChildren<TextMeshProUGUI>(true);
            }

            tmGo = go.transform.Find(NEWesternTextGoName);
            if (tmGo != null)
            {
                _nEWesternTmProText = tmGo.GetComponentInChildren<TextMeshPro>(true);
                _nEWesternUguiText = tmGo.GetComponentInChildren<TextMeshProUGUI>(true);
            }

            // The fields are refreshed from the hierarchy above before the switch-off, so this
            // works even if AddComponent was never called on this instance.
            RemoveUnusedComponents(_tmProText,
                                   _uguiText,
                                   _nEWesternTmProText,
                                   _nEWesternUguiText,
                                   _unityText,
                                   _unityTextMesh,
                                   NeedCanvas,
                                   LocalizationManager.Instance.IsAsianLanguageSelected());

        }

        /// <summary>
        /// Removes unused components.
        /// </summary>
        /// <param name="tmpro">Instance of a TmPro text to be removed.</param>
        /// <param name="text">Instance Unity Text to be removed.</param>
        /// <param name="textmesh">Instance of a Unity TextMesh to be removed.</param>
        /// <param name="needcanvas">If set to <c>true</c> need canvas.</param>
        /// <param name="asian">If set to <c>true</c> asian.</param>
        void RemoveUnusedComponents(TextMeshPro tmpro,
                                    TextMeshProUGUI tmprougui,
                                    TextMeshPro nETmpro,
                                    TextMeshProUGUI nETmprougui,
                                    UnityEngine.UI.Text text,
                                    TextMesh textmesh,
                                    bool needcanvas,
                                    bool asian)
        {
            // Each group resolves to the object of whichever component exists, checking the UI
            // variant first. The result is null if the child has neither, and DeactivateGameObject
            // ignores null.
            GameObject asianGo = ((tmprougui != null) ? tmprougui.gameObject : ( tmpro != null) ? tmpro.gameObject : null);
            GameObject westernGo = ((text != null) ? text.gameObject : (textmesh != null) ? textmesh.gameObject : null);
            GameObject NEWesternGo = ((nETmprougui != null) ? nETmprougui.gameObject : (nETmpro != null) ? nETmpro.gameObject : null);

            // On a canvas, the world-space renderers are never used, so their objects are always
            // switched off.
            if (needcanvas)
            {
                if (tmpro != null)
                {
                    DeactivateGameObject(tmpro.gameObject);
                }
                if (textmesh != null)
                {
                    DeactivateGameObject(textmesh.gameObject);
                }
                if (nETmpro != null)
                {
                    DeactivateGameObject(nETmpro.gameObject);
                }

                // For an Asian language, the TMPro and non-English-Western objects are switched
                // off, which leaves the Unity text object active. Otherwise, the Unity text and
                // non-English-Western objects are switched off, which leaves the TMPro object
                // active.
                if (asian)
                {
				    // Only in play mode, so in the editor every renderer stays visible for layout
				    // work.
				    if (Application.isPlaying){
                        DeactivateGameObject(asianGo);
                        DeactivateGameObject(NEWesternGo);
                    }
                }
                else
                {
					if (Application.isPlaying){

                        DeactivateGameObject(westernGo);
                        DeactivateGameObject(NEWesternGo);
                    }
                }
            }
            else
            {
                // Mirror of the canvas branch: without a canvas, the UI objects are always
                // switched off.
                if (_uguiText != null)
                {
                    DeactivateGameObject(_uguiText.gameObject);
                }

                if (_nEWesternUguiText != null)
                {
                    DeactivateGameObject(_nEWesternUguiText.gameObject);
                }

                if (_unityText != null)
                {
                    DeactivateGameObject(_unityText.gameObject);
                }

                // Same language rule as the canvas branch, with the same play-mode restriction.
                if (asian)
                {
					if (Application.isPlaying){
                        DeactivateGameObject(asianGo);
                        DeactivateGameObject(NEWesternGo);
                    }
                }
                else
                {
					if (Application.isPlaying){
                        DeactivateGameObject(westernGo);
                        DeactivateGameObject(NEWesternGo);
                    }
                }
            }
            
        }

        /// <summary>
        /// Null is ignored because any of the grouped objects may not have been resolved.
        /// </summary>
        void DeactivateGameObject(GameObject obj)
        {
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }

        /// <summary>
        /// Sets the active state of the text game objects to the given state.
        /// TmPro or unity text can be active, state will be set for both game objects.
        /// </summary>
        /// <param name="active">State to set for the text game objects.</param>
        public virtual void SetActive(bool active)
        {
            // All three children get the same state. A renderer that was switched off for the
            // current language is switched back on here if active is true.
            if (UnityTextGo != null)
            {
                UnityTextGo.SetActive(active);
            }
            if (TmProTextGo != null)
            {
                TmProTextGo.SetActive(active);
            }
            if (NEWesternTextGo != null)
            {
                NEWesternTextGo.SetActive(active);
            }
        }

        /// <summary>
        /// Determines whether the text game object is active selfactive.
        /// </summary>
        /// <returns><c>true</c> if the text game object is active; otherwise, <c>false</c>.</returns>
        public virtual bool ActiveSelf()
        {
            // Returns the state of the first child that exists, in the order Unity, TMPro,
            // non-English-Western. This matches the others only when the state was last set
            // through SetActive.
            if (UnityTextGo != null)
            {
                return UnityTextGo.activeSelf;
            }
            if (TmProTextGo != null)
            {
                return TmProTextGo.activeSelf;
            }
            if (NEWesternTextGo != null)
            {
                return NEWesternTextGo.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the text game object is active in hierarchy.
        /// </summary>
        /// <returns><c>true</c> if the text game object is active in hierarchy; otherwise, <c>false</c>.</returns>
        public virtual bool ActiveInHierarchy()
        {
            // Same order and the same assumption as ActiveSelf.
            if (UnityTextGo != null)
            {
                return UnityTextGo.activeInHierarchy;
            }
            if ( TmProTextGo != null )
            {
                return TmProTextGo.activeInHierarchy;
            }
            if (NEWesternTextGo != null)
            {
                return NEWesternTextGo.activeInHierarchy;
            }
            return false;
        }

        /// <summary>
        /// Should be overriden to Remove tmPro, Unity and NEWestern components.
        /// </summary>
        public virtual void RemoveAllComponents() { }

        #region Proxy Methods

        /// <summary>
        /// Sets the text for the Unity Text and TmPro text components.
        /// </summary>
        /// <param name="text">Text to be set for the DfText Component.</param>
        public virtual void SetText(string text)
        {
            // The text is written to every component that exists, including ones on inactive
            // objects. Whichever renderer is active for the language already holds the current
            // text.
            if (_unityText != null)
            {
                _unityText.text = text;
            }

            if (_unityTextMesh != null)
            {
                _unityTextMesh.text = text;
            }

            if (_tmProText != null)
            {
                _tmProText.text = text;
            }

            if (_uguiText != null)
            {
                _uguiText.text = text;
            }

            if ( _nEWesternTmProText != null)
            {
                _nEWesternTmProText.text = text;
            }

            if (_nEWesternUguiText != null)
            {
                _nEWesternUguiText.text = text;
            }
        }

        /// <summary>
        /// Gets the text for the TmPro or Unity component.
        /// </summary>
        /// <returns>Text of the TmPro or Unity component.</returns>
        public virtual string GetText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the text set on object. Not guarenteed for asian characters.
        /// </summary>
        /// <returns>The text set on object or string.empty if it failed to get it.</returns>
        public string GetTextSetOnObject()
        {
            // Returns the first non-empty text, checking TMPro first, then TMPro UI, then the
            // non-English-Western components, then Unity text. The result is an empty string if
            // none holds any text.
            if ( _tmProText != null && !string.IsNullOrEmpty(_tmProText.text) )
            {
                return _tmProText.text;
            }
            if (_uguiText != null && !string.IsNullOrEmpty(_uguiText.text))
            {
                return _uguiText.text;
            }
            if (_nEWesternTmProText != null && !string.IsNullOrEmpty(_nEWesternTmProText.text))
            {
                return _nEWesternTmProText.text;
            }
            if (_nEWesternUguiText != null && !string.IsNullOrEmpty(_nEWesternUguiText.text))
            {
                return _nEWesternUguiText.text;
            }
            if (_unityText != null && !string.IsNullOrEmpty(_unityText.text))
            {
                return _unityText.text;
            }
            if ( _unityTextMesh != null && !string.IsNullOrEmpty(_unityTextMesh.text))
            {
                return _unityTextMesh.text;
            }
            
            return string.Empty;
        }
        
		/// <summary>
        /// Sets the color of the TmPro or Unity component.
        /// </summary>
        /// <param name="color">Color to set for the text component.</param>
        public virtual void SetColor(Color color)
        {
        }

        /// <summary>
        /// Gets the color of the TmPro or Unity component.
        /// </summary>
        /// <returns>Color of the TmPro or Unity component.</returns>
        public virtual Color GetColor()
        {
            return Color.clear;
        }

        /// <summary>
        /// Sets the size of the font for the text.
        /// </summary>
        /// <param name="size">Size to set to the text component</param>
        public virtual void SetFontSize(float size)
        {
        }

        /// <summary>
        /// Gets the size of the font for the text.
        /// </summary>
        /// <returns>Size of the font for the text.</returns>
        public virtual float GetFontSize()
        {
            return 0;
        }

        public enum DfFontStyle
        {
            Normal,
            Bold,
            Italic,
            BoldAndItalic,
        }
        
        /// <summary>
        /// Sets the style of the font for the text.
        /// </summary>
        /// <param name="style">Style to be set to the text.</param>
        public virtual void SetFontStyle(DfFontStyle style)
        {
        }

        /// <summary>
        /// TmPro implementation of anchor.
        /// </summary>
		public enum DfAnchor
		{
			UpperCenter,
			UpperLeft,
			UpperRight,
			MiddleCenter,
			MiddleLeft,
			MiddleRight,
			LowerCenter,
			LowerLeft,
			LowerRight
		}
		
        /// <summary>
        /// Sets the anchor of the Unity Text or TmPro text component.
        /// </summary>
        /// <param name="anchor">Anchor state to change the text gameObject.</param>
        public virtual void SetAnchor(DfAnchor anchor)
        {
        }
        
        /// <summary>
		/// TmPro implementation of alignment.
        /// </summary>
        public enum DfAlignment {
            UpperCenter,
            UpperLeft,
            UpperRight,
            MiddleCenter,
            MiddleLeft,
            MiddleRight,
            LowerCenter,
            LowerLeft,
            LowerRight
        }

        /// <summary>
        /// Sets the alignment of the TmPro text component.
        /// </summary>
        /// <param name="alignment">Alignment to be set to the text component.</param>
        public virtual void SetAlignment(DfAlignment alignment)
        {
        }

        /// <summary>
        /// Sets the character spacing of the TmPro text component.
        /// </summary>
        /// <param name="spacing">Spacing to be set to the text component.</param>
        public virtual void SetCharacterSpacing(float spacing)
        {
        }

        /// <summary>
        /// Sets the line spacing of the TmPro text component.
        /// </summary>
        /// <param name="spacing">Spacing to be set to the text component.</param>
        public virtual void SetLineSpacing(float spacing)
        {
        }

        /// <summary>
        /// Sets the paragraph spacing of the TmPro text component.
        /// </summary>
        /// <param name="spacing">Spacing to be set to the text component.</param>
        public virtual void SetParagraphSpacing(float spacing)
        {
        }

        /// <summary>
        /// Sets the dimension of the UGUI RectTransform component attached
        /// to the given gameObject which holds the Unity or TextMeshPro component.
        /// </summary>
        /// <param name="width">Width to be set to the UGUI RectTransform.</param>
        /// <param name="height">Height to be set to the UGUI RectTransform.</param>
        public virtual void SetDimension(float width, float height)
        {
        }

        /// <summary>
        /// Gets the dimension of the UGUI RectTransform component attached
        /// to the TmPro or Unity game object.
        /// </summary>
        /// <returns>Dimensions of the UGUI RectTransform.</returns>
        public virtual Vector2 GetDimension()
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Gets the preferred hight of the TmPro or Unity Text component.
        /// </summary>
        /// <returns>The preferred height.</returns>
        public virtual float GetPreferredHight()
        {
            return 0;
        }

        /// <summary>
        /// Gets the preferred width of the TmPro or Unity Text component.
        /// </summary>
        /// <returns>The preferred width.</returns>
        public virtual float GetPreferredWidth()
        {
            return 0;
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Gets the end position of the text.
        /// </summary>
        /// <returns>The text end position.</returns>
        public virtual Vector3? GetTextEndPosition()
        {
            return null;
        }
        #endregion
    }
}
