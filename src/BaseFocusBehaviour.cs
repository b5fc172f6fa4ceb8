/*
 * Abstract base for components that react to focus events by splitting the battle units into
 * focused and defocused sets and passing each unit to overridable hooks. Enabling subscribes to
 * the focus, add-to-focus, undo and unit-spawn events, and disabling unsubscribes them. DoFocus
 * records the given units and calls OnUnitFocus on each, then calls OnUnitDefocus on every other
 * unit. UndoFocus calls OnRemoveFocus on all units and clears the state. A unit that spawns during
 * an active focus is defocused instantly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire {
    public abstract class BaseFocusBehaviour : MonoBehaviour {
        /// <summary>
        /// Reads the live unit collection from the battle field singleton on each access, so every
        /// pass sees the spawns and removals made since the last one.
        /// </summary>
        protected IEnumerable<Unit> allUnits {
            get {
				return SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.units.Values;
            }
        }

        protected bool currentlyFocusing;

        protected List<Unit> currentlyFocusedUnits = new List<Unit>();

        protected virtual void OnEnable() {
            FocusEvents.OnFocusCallbacks += DoFocus;
            FocusEvents.OnAddToOngoingFocusCallbacks += AddToCurrentFocus;
            FocusEvents.OnUndoFocusCallbacks += UndoFocus;
            Unit.OnUnitSpawnedCallbacks += UnitSpawnHandler;
        }

        /// <summary>
        /// Keeps an active focus consistent as units appear: a new unit that is not in the focused
        /// list takes the instant defocus path. The parent argument is not used.
        /// </summary>
        void UnitSpawnHandler(Unit unit, Unit parent) {
            if ( currentlyFocusing && !currentlyFocusedUnits.Contains(unit) ) {
                OnUnitDefocus(unit, true);
            }
        }

        protected virtual void OnUnitDefocus(Unit unit, bool instant = false) {
        }

        protected virtual void OnUnitFocus(Unit unit) {
        }

        protected virtual void OnRemoveFocus(Unit unit) {
        }

        protected virtual void OnDisable() {
            FocusEvents.OnFocusCallbacks -= DoFocus;
            FocusEvents.OnAddToOngoingFocusCallbacks -= AddToCurrentFocus;
            FocusEvents.OnUndoFocusCallbacks -= UndoFocus;
            Unit.OnUnitSpawnedCallbacks -= UnitSpawnHandler;
        }

        protected virtual void UndoFocus() {
            foreach ( var unit in allUnits ) {
                OnRemoveFocus(unit);
            }
            currentlyFocusedUnits.Clear();
            currentlyFocusing = false;
        }

        /// <summary>
        /// The list is not cleared here, so units from an earlier DoFocus that was not followed by
        /// UndoFocus stay focused, and a unit passed twice is added twice.
        /// </summary>
        protected virtual void DoFocus(IEnumerable<Unit> focusedUnits) {
            currentlyFocusing = true;
            foreach ( var unit in focusedUnits ) {
                currentlyFocusedUnits.Add(unit);
                OnUnitFocus(unit);
            }
            foreach ( var unit in allUnits ) {
                if ( !currentlyFocusedUnits.Contains(unit) ) {
                    OnUnitDefocus(unit);
                }
            }
        }

        /// <summary>
        /// Unlike DoFocus, this leaves currentlyFocusing unchanged and calls no defocus hooks on
        /// the other units.
        /// </summary>
        protected virtual void AddToCurrentFocus(IEnumerable<Unit> focusedUnits) {
            foreach ( var unit in focusedUnits ) {
                currentlyFocusedUnits.Add(unit);
                OnUnitFocus(unit);
            }
        }
    }
}
