/*
 * Holds static multicast delegates that connect focus producers with the components that show
 * focus effects. Each field starts as an empty delegate, so it can be invoked with no subscribers
 * without a null check. Combined channels sit beside separate overlay-only and slowdown-only
 * channels, covering starting focus, undoing it, adding units to a focus already running, and
 * highlighting one unit.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
    public static class FocusEvents {
        public delegate void FocusDelegate(IEnumerable<Unit> focusedUnits);

        public delegate void UndoFocusDelegate();
        
        public delegate void ApplyFocusHighlight(Unit unit);

        public static FocusDelegate OnFocusCallbacks = delegate { };
        public static FocusDelegate OnAddToOngoingFocusCallbacks = delegate { };
        public static FocusDelegate OnAddToOngoingFocusCallbacksSlowdownOnly = delegate { };
        public static FocusDelegate OnAddToOngoingFocusCallbacksOverlayOnly = delegate { };
        public static UndoFocusDelegate OnUndoFocusCallbacks = delegate { };
        
        
        public static FocusDelegate OnFocusOverlayOnly = delegate { };
        
        
        public static FocusDelegate OnFocuSlowdownOnly = delegate { };
        public static UndoFocusDelegate OnUndoFocusSlowdownOnly = delegate { };
        public static UndoFocusDelegate OnUndoFocusOverlayOnly = delegate { };
        public static ApplyFocusHighlight OnUnitAddHighlight = delegate { };
    }
}
