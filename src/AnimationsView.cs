/*
 * Records animation changes reported by CharacterAnimationHandler and lists them newest first in a
 * debug panel. Start subscribes to the unit-selection message and the animation event, and Destroy
 * removes both. Once a unit is selected, only that unit's changes are kept, and each recorded
 * change calls DebugViewManager.Changed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AnimationsView : DebugView
    {
        public class AnimationLog
        {
            public readonly string name;
            /// <summary>
            /// The field initializer sets this when the entry is built, so it holds the fixed-time
            /// clock at the moment of the change. It is drawn in its own label before name.
            /// </summary>
            public float timeStamp = Time.fixedTime;

            public AnimationLog(IAnimatedObject unit, string animation)
            {
                var sb = new StringBuilder();
                sb.Append(animation);
                sb.Append(" on ");
                sb.Append(unit);
                sb.Append(" at ");
                // The result ends in " at " and carries no time; the time is drawn in a separate
                // label just before it.
                this.name = sb.ToString();
            }
        }

        Unit selectedUnit;
		List<AnimationLog> log = new List<AnimationLog>();

        public override string ViewName { get { return "Animations"; } }

        public override void Start()
        {
            Messenger<Unit>.AddListener("TestBattleUnitSelected", OnUnitSelected);
            CharacterAnimationHandler.OnAnimationChanged += OnAnimationChanged;
        }

        public override void Destroy()
        {
            base.Destroy();
            Messenger<Unit>.RemoveListener("TestBattleUnitSelected", OnUnitSelected);
            CharacterAnimationHandler.OnAnimationChanged -= OnAnimationChanged;
        }

        void OnUnitSelected(Unit unit)
        {
            selectedUnit = unit;
        }

        private void OnAnimationChanged(IAnimatedObject unit, string oldAnimation, string newAnimation)
        {
            // A null selection means no unit has been picked, so changes from every unit are
            // logged. The entry records the animation being left, not the new one.
            if (selectedUnit == null || selectedUnit == unit)
            {
                log.Insert(0, new AnimationLog(unit, oldAnimation));
                DebugViewManager.Instance.Changed();
            }
        }

        public override void OnGUI()
        {
            // Clear is laid out before base.OnGUI, which sizes the scroll view from the bottom of
            // the last laid-out rect, so the list starts below the button.
            if (GUILayout.Button("Clear"))
            {
                log.Clear();
            }
            base.OnGUI();
        }

        public override void OnScrollViewGUI()
        {
            GUILayout.BeginVertical();
            for (int i = 0; i < log.Count; ++i)
            {
                var item = log[i];
                GUILayout.BeginHorizontal();
                GUILayout.Label(item.timeStamp.ToString());
                GUILayout.Label(item.name);
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
        }
    }
}
