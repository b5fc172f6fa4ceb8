/*
 * While enabled, reads a health multiplier from prefs and scales the HitPoints and MaxHealth of
 * each unit reported through the spawn callback.
 */
using UnityEngine;

/// <summary>
/// Apply global health multiplier via prefs when spawning each unit.
/// </summary>
namespace PrivoTro.DragonFire
{
    public class GlobalHealthMultiplier : MonoBehaviour
    {
        public float globalHealthMultiplier = 1.0f;

        void OnEnable()
        {
            globalHealthMultiplier = PlayerPrefs.GetFloat("GLOBAL_HEALTH_MULTIPLIER", 1.0f);
            // A stored 0 is treated as 1, so that spawned units do not end up with zero health.
            if (globalHealthMultiplier == 0)
            {
                globalHealthMultiplier = 1;
            }
            Unit.OnUnitSpawnedCallbacks += modifyUnitHealth;
        }

        void OnDisable()
        {
            Unit.OnUnitSpawnedCallbacks -= modifyUnitHealth;
        }

        void modifyUnitHealth(Unit unit, Unit parent)
        {
            // Rounded to the nearest integer: 1.5 × 75 = 112.5, which Mathf.RoundToInt rounds to
            // 112, the even neighbour.
            unit.SetPropertyValue(Unit.Property.HitPoints, Mathf.RoundToInt(globalHealthMultiplier * unit.GetPropertyValue<int>(Unit.Property.HitPoints)));
            // MaxHealth is replaced with a new RevertablePropertyInt built from the scaled value.
            unit.SetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth, new RevertablePropertyInt(Mathf.RoundToInt(globalHealthMultiplier * unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value)));
        }
    }
}
