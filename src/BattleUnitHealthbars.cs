/*
 * Tracks unit health bars through static Unit callbacks that are added in Awake and removed in
 * OnDestroy. Boss or hero bars are switched on at spawn when hero bars are enabled. Damage moves a
 * bar into the active list and switches it on if damage was dealt. Death drops the bar from both
 * lists and force-hides it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class BattleUnitHealthbars : MonoBehaviour
    {
        public float inactiveHealthbarTransparency = 0.1f;
        public float activeHealthbarTransparency = 1.0f;
        public float inactivityDelay = 4.0f;

        private List<HealthBar> activeHealthbars = new List<HealthBar>();
        private List<HealthBar> inactiveHealthbars = new List<HealthBar>();

        private void Awake()
        {
            Unit.OnUnitSpawnedCallbacks += OnUnitSpawned;
            Unit.OnUnitDamagedCallbacks += OnUnitDamaged;
            Unit.OnUnitDiedCallbacks += OnUnitDead;
        }

        private void OnDestroy()
        {
            Unit.OnUnitSpawnedCallbacks -= OnUnitSpawned;
            Unit.OnUnitDamagedCallbacks -= OnUnitDamaged;
            Unit.OnUnitDiedCallbacks -= OnUnitDead;
        }

        void OnUnitDead(Unit unit)
        {
            // Boss or hero bars are never tracked while hero bars are disabled, so there is
            // nothing to clean up.
            if (unit.isBossOrHero && Unit.ShowHealthBarOnHero == false)
            {
                return;
            }

            // A unit without a HealthBar yields null; the list removals then do nothing and only
            // the hiding step is guarded.
            var hb = unit.GetComponentInChildren<HealthBar>() as HealthBar;
            if (inactiveHealthbars.Contains(hb))
            {
                inactiveHealthbars.Remove(hb);
            }
            if (activeHealthbars.Contains(hb))
            {
                activeHealthbars.Remove(hb);
            }
            if (hb != null && hb.gameObject != null)
            {
                hb.forceHidden = true;
            }
        }

        void OnUnitDamaged(Unit target, int damageDone)
        {
            if (target.isBossOrHero && Unit.ShowHealthBarOnHero == false)
            {
                return;
            }

            HealthBar hb = null;

            if (target != null)
            {
                hb = target.GetComponentInChildren<HealthBar>();
            }

            if (hb != null)
            {
                // A bar counts as active only when it is both listed and switched on, so a listed
                // bar that was switched off is handled again.
                bool isActive = activeHealthbars.Contains(hb) && hb.active;
                if (!isActive)
                {
                    inactiveHealthbars.Remove(hb);
                    // never show healthbar if no damage was done
                    if (damageDone > 0)
                    {
                        updateHealthbar(hb, true);
                    }

                    // Prevents duplicates. A bar is listed as active even for zero damage,
                    // although it is not switched on then.
                    if (!activeHealthbars.Contains(hb))
                    {
                        activeHealthbars.Add(hb);
                    }
                }
            }
            else
            {
                // Destroyed Unity objects compare equal to null, so this purges bars whose units
                // are gone.
                cleanupDestroyedHealthbars();
            }
        }

        void cleanupDestroyedHealthbars()
        {
            inactiveHealthbars.RemoveAll(item => item == null);
            activeHealthbars.RemoveAll(item => item == null);
        }

        public void OnUnitSpawned(Unit unit, Unit parent)
        {
            // Show the healthbar of the boss and heroes scattered around the battlefield
            bool active = unit.isBossOrHero && Unit.ShowHealthBarOnHero;
            if (!active)
            {
                return;
            }

            HealthBar hb = unit.GetComponentInChildren<HealthBar>();
            // A new bar goes to the inactive list while being switched on. On its first damage it
            // is then moved to the active list, because it is not yet listed there.
            if (!activeHealthbars.Contains(hb))
            {
                inactiveHealthbars.Add(hb);
            }

            updateHealthbar(hb, active);
        }

        void updateHealthbar(HealthBar hb, bool active)
        {
            hb.active = active;
        }
    }
}
