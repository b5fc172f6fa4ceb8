/*
 * Owns every debug panel and draws the selected one as an IMGUI overlay. The panels are all
 * DebugView subclasses found by TypeInspector, created once on first use with ErrorMessageView
 * first. Nothing starts until IsEnabled first evaluates true; that getter calls Init, which starts
 * each view and hooks the shake detector. The selected tab and visibility are kept in PlayerPrefs,
 * and Changed lets views notify OnChanged subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    //Manages debug Views and updates nd draws current view
    public class DebugViewManager : OnDemandSingletonMonoBehaviour<DebugViewManager>
    {
        protected override bool DestroyOnLoad { get { return false; } }

        public const string DEBUG_VIEW_ENABLED = "DEBUG_VIEW_ENABLED";
        public const string DISABLE_EXCEPTION_LOGGING = "DISABLE_EXCEPTION_LOGGING";
        protected int? _selected = null;
        /// <summary>
        /// Read lazily from PlayerPrefs. A saved index outside the view list falls back to 0; for
        /// example, 7 saved with 5 views gives 0.
        /// </summary>
        protected int selected
        {
            get
            {
                if (!_selected.HasValue)
                {
                    int saved = PlayerPrefs.GetInt("DebugViewManagerSelected", 0);
                    _selected = (saved >= 0 && saved < DebugViews.Count) ? saved : 0;
                }
                return _selected.Value;
            }
            set
            {
                _selected = value;
                PlayerPrefs.SetInt("DebugViewManagerSelected", value);
            }
        }
        private List<DebugView> _DebugViews;
        private List<DebugView> DebugViews
        {
            get
            {
                if (_DebugViews == null)
                {
					Type[] administrationTypes = new Type[] { typeof(ErrorMessageView) };
                    // Union puts ErrorMessageView first, and Except keeps it from appearing twice.
                    // Each type needs a public parameterless constructor for
                    // Activator.CreateInstance.
                    var types = administrationTypes.Union(TypeInspector.GetSubclassesOf(typeof(DebugView)).Except(administrationTypes));
                    _DebugViews = new List<DebugView>();
                    foreach (var type in types)
                    {
                        var view = Activator.CreateInstance(type) as DebugView;
                        // Start is called in Init, not here.
                        _DebugViews.Add(view);
                    }
                }
                return _DebugViews;
            }
        }

        private string[] _DebugViewNames;
        private string[] DebugViewNames
        {
            get
            {
                if (_DebugViewNames == null)
                {
                    _DebugViewNames = DebugViews.Select((DebugView view) => view.ViewName).ToArray();
                }
                return _DebugViewNames;
            }
        }

        /// <summary>
        /// Returns the first view that is a T, including subclasses of T, or null when none
        /// matches.
        /// </summary>
        public T GetView<T>() where T : DebugView
        {
            for (int i = 0; i < this.DebugViews.Count; ++i)
            {
                DebugView view = DebugViews[i];
                if (view is T)
                {
                    return view as T;
                }
            }
            return null;
        }

        public bool IsEnabled
        {
            get
            {
                // This requires a debug build or EnableCheats, plus EnableDebugLogs, plus the
                // DISABLE_EXCEPTION_LOGGING pref unset or 0. The first time it is true, Init runs,
                // and only once; while it stays false, nothing is started.
                var enabled = (UnityEngine.Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) && AutoBuilderVersion.EnableDebugLogs && PlayerPrefs.GetInt(DISABLE_EXCEPTION_LOGGING, 0) == 0;
                if (!initialized)
                {
                    if (enabled)
                    {
                        initialized = true;
                        Init();
                    }
                }
                return enabled;
            }
        }

        bool initialized = false;

        private System.DateTime lastShake;

        public static event Action OnChanged;
        private bool? _visible;
        /// <summary>
        /// Defaults to visible when the pref has never been written.
        /// </summary>
        public bool visible { get { if (!_visible.HasValue) { _visible = PlayerPrefs.GetInt(DEBUG_VIEW_ENABLED, 1) > 0; } return _visible.Value; } set { _visible = value; PlayerPrefs.SetInt(DEBUG_VIEW_ENABLED, value ? 1 : 0); } }

        private void Init()
        {
            // Starting the clock at Init means a shake within 50 ms of Init does not toggle
            // visibility.
            lastShake = System.DateTime.UtcNow;
            OnDemandSingletonMonoBehaviour<ShakeDetector>.Instance.OnShake += OnShake;
            for (int i = 0; i < DebugViews.Count; ++i)
            {
                DebugView view = DebugViews[i];
                view.Start();
            }
        }

        void Update()
        {
            if (IsEnabled)
            {
                if (Input.GetKeyDown(KeyCode.F12))
                {
                    visible = !visible;
                }

                for (int i = 0; i < DebugViews.Count; ++i)
                {
                    DebugView view = DebugViews[i];
                    view.Update();
                }
            }
           
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Views are destroyed only if Init started them, so a manager that was never enabled
            // leaves them untouched.
            if (initialized)
            {
                for (int i = 0; i < DebugViews.Count; ++i)
                {
                    DebugView view = DebugViews[i];
                    view.Destroy();
                }
            }
        }

        void OnGUI()
        {
            if(IsEnabled && visible)
            {
                // Layout uses a virtual space 1024 units wide. On a 2048-pixel screen the scale is
                // 2, so DebugView.OnGUI's 1024-wide scroll view fills the screen width.
                float scale = Screen.width / 1024f;
                GUI.matrix = Matrix4x4.Scale(Vector3.one * scale);
                PaintGUI();
            }
        }

        public void PaintGUI()
        {
            int newSelected = selected;
            GUILayout.BeginHorizontal();
            for (int i = 0; i < DebugViews.Count; ++i)
            {
                DebugView view = DebugViews[i];
                // The selected tab takes the skin's onFocused look and the others its onNormal
                // look; an alerting view's text is drawn in red.
                GUIStyle style = new GUIStyle(GUI.skin.button);
                if (selected == i) style.normal = GUI.skin.button.onFocused; else style.normal = GUI.skin.button.onNormal;
                if (view.Alert) style.normal.textColor = Color.red;
                if (GUILayout.Button(view.ViewName, style))
                {
                    newSelected = i;
                }
            }
            GUILayout.EndHorizontal();
            // The switch is applied after the whole tab row is drawn, and the newly selected view
            // is drawn on the same pass.
            if (newSelected != selected)
            {
                if (selected > 0) DebugViews[selected].Deactivate();
                DebugViews[newSelected].Activate();
                // The setter persists the choice. The stored index is checked against the view
                // count when read back.
                selected = newSelected;
            }
            DebugViews[selected].OnGUI();
        }

        /// <summary>
        /// Lets views signal that their data changed; OnChanged is raised only if it has
        /// subscribers.
        /// </summary>
        public void Changed()
        {
            if (OnChanged != null)
            {
                OnChanged();
            }
        }

        private void OnShake()
        {
            var now = System.DateTime.UtcNow;
            double ms = (now - lastShake).TotalMilliseconds;
            // Debounces shake events: a shake less than 50 ms after the last accepted one is
            // ignored, so two shakes 30 ms apart toggle visibility once.
            if (ms > 50)
            {
                lastShake = now;
                visible = !visible;
            }
        }
    }
}
