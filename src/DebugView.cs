using UnityEngine;

namespace PrivoTro.DragonFire
{
    //Base class for all views
    public abstract class DebugView
    {
        public virtual bool Alert { get { return false; } }
        public abstract string ViewName { get; }
        protected Vector2 scrollPosition;
        public virtual void OnGUI()
        {
            //unity has problem with having views on accurate places on android
            //and might get cut out. this offsets it a bit more
            var rect = GUILayoutUtility.GetLastRect();

            // The manager scales the GUI matrix by Screen.width / 1024, so layout works in a space
            // 1024 units wide; dividing the screen height by the same scale gives the height in
            // that space. Example: 2048x1536 gives scale 2 and a height of 768.
            float scale = Screen.width / 1024f;
            // Subtracting the bottom of the last drawn element fits the scroll view beneath the
            // tab row and any buttons above it.
            this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.Width(1024), GUILayout.Height((Screen.height / scale) - rect.yMax));
            this.OnScrollViewGUI();
            GUILayout.EndScrollView();
        }

        public virtual void OnScrollViewGUI() { }
        public virtual void Activate() { }
        public virtual void Deactivate() { }
        public virtual void Start() { }
        public virtual void Destroy() { }
        public virtual void Update() { }
    }
}
