/*
 * Drives a sectioned health bar for one battle unit. Init binds the unit and picks the player or
 * opponent colors, fill direction, text and marker order. Each frame, Update eases the fill toward
 * the unit's hit points and compares the section the displayed fill lands in with the previous
 * frame's. It then moves the number text onto the current section. When the displayed section
 * drops, a break effect and sounds play at the marker of the section just left, and a
 * section-break message is broadcast; an empty bar plays the same effect at most once. Update does
 * nothing until Init has set the unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class BattleHealthBar : MonoBehaviour
    {
        public Image healthBarFill;
        [Header("Player")]
        public Color playerBorderColor;
        public Color playerFillingColor;
        public DragonFireText playerHealthText;

        [Header("Opponent")]
        public Color opponentBorderColor;
        public Color opponentFillingColor;
        public DragonFireText opponentHealthText;

        [Header("General settings")]
        public float barAnimationSpeed = 1f;
        public List<Image> borders = new List<Image>();
        /// <summary>
        /// One marker per section, so its count sets the number of sections; positionsReversed
        /// records whether Init has reversed it for the opponent, so repeated Init calls never flip
        /// it twice.
        /// </summary>
        public List<GameObject> closeX = new List<GameObject>();

        /// <summary>
        /// Section shown on the previous frame; UpdateSections compares it with the current one to
        /// detect a break.
        /// </summary>
        int activeSectionLast;
        float targetBarFill;
        Unit unit;
        DragonFireText healthBarText;
        bool isFinalBarPartEffectSpawned;
        bool positionsReversed;

        int sectionsCount { get { return closeX.Count; } }

        int activeSection { get { return CalculateSection(healthInBar); } }

        int activeSectionInstant { get { return CalculateSection(unit.HitPoints); } }

        /// <summary>
        /// Maps health to a zero-based section clamped to the last index, counting health less than
        /// half a point above a boundary as the section below. With 300 max health and 3 sections
        /// (100 each), 200.3 gives index 2 and a remainder that rounds to 0, so it returns 1; 200.6
        /// stays in section 2.
        /// </summary>
        int CalculateSection(float health)
        {
            int index = (int)Mathf.Clamp(health / healthInSection, 0, sectionsCount - 1);
            int activeSectionHealth = (int)(health - healthInSection * index + 0.5f);

            if (activeSectionHealth == 0 && index != 0)
            {
                return index - 1;
            }

            return index;
        }

        /// <summary>
        /// For example, 150 of 300 shown with 3 sections is section 1 holding 50.
        /// </summary>
        public float activeSectionHealth { get { return healthInBar - healthInSection * activeSection; } }
        /// <summary>
        /// Derived from the displayed fill rather than the unit, so sections and text follow the
        /// animation.
        /// </summary>
        float healthInBar { get { return healthBarFill.fillAmount * maxHealth; } }
        float healthInSection { get { return maxHealth / (float)sectionsCount; } }
        float maxHealth { get { return (float)unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value; } }

        public void Init(bool isPlayer, Unit unit)
        {
            this.unit = unit;
            this.unit.SetHitPointSections(closeX.Count);            
            // The unit's section follows real hit points, while the bar's own sections follow the
            // animated fill.
            unit.activeHealthBarSection = activeSectionInstant;

            if (!isPlayer && !positionsReversed)
            {
                closeX.Reverse();
                positionsReversed = true;
            }
            else if (isPlayer && positionsReversed)
            {
                closeX.Reverse();
                positionsReversed = false;
            }

            healthBarText = isPlayer ? playerHealthText : opponentHealthText;
            healthBarText.gameObject.SetActive(true);

            healthBarFill.color = isPlayer ? playerFillingColor : opponentFillingColor;
            // Mirrors the fill direction for the opponent.
            healthBarFill.fillOrigin = isPlayer ? 0 : 1;
            healthBarFill.fillAmount = 1f;

            // Starting full lets the first frames animate down to the unit's actual hit points.
            targetBarFill = healthBarFill.fillAmount;

            foreach (Image border in borders)
            {
                border.color = isPlayer ? playerBorderColor : opponentBorderColor;
            }

            foreach (GameObject gameObject in closeX)
            {
                gameObject.SetActive(false);
            }

            UpdateSections();
        }

        void Update()
        {
            if (unit != null)
            {
                UpdateFill();
                UpdateSections();
                UpdateSectionsText();

                // Saved only after UpdateSections, so the next frame compares against this frame's
                // section.
                activeSectionLast = activeSection;
                unit.activeHealthBarSection = activeSectionInstant;
            }
        }

        void UpdateFill()
        {
            targetBarFill = Mathf.Clamp01((unit.HitPoints / maxHealth));

            // Healing jumps the fill straight to the target; only losses are eased at
            // barAnimationSpeed.
            if (targetBarFill != healthBarFill.fillAmount)
            {
                if (targetBarFill > healthBarFill.fillAmount)
                {
                    healthBarFill.fillAmount = targetBarFill;
                }

                float fillAmount = FloatUtility.moveValueTowards(healthBarFill.fillAmount, targetBarFill, barAnimationSpeed, true);
                healthBarFill.fillAmount = Mathf.Clamp01(fillAmount);
            }
        }

        void UpdateSections()
        {
            if (activeSectionLast != activeSection)
            {
                // A lower displayed section means a break; only the section just left is used for
                // the effect position and the message, even if the fill skipped several sections
                // in one frame.
                if (activeSectionLast > activeSection)
                {
                    GameObject healthFx = BattleField.Instance.prefabPool.Spawn("HealthBarBreakFXUI");
                    unit.PlaySound("PlayHeroPrefabAttackWave");
                    if (unit.team == BattleField.Instance.handler.Logic.LocalTeam)
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_HealthBar_Left");
                    }
                    else
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_HealthBar_Right");
                    }

                    if (!CheatSceneHandler.IsVFXDisabled() || healthFx != null)
                    {
                        healthFx.transform.position = closeX[activeSectionLast].transform.position;
                    }

                    // Markers are shown only in multiplayer and local PvP modes.
                    if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
                    {
                        closeX[activeSectionLast].SetActive(true);
                    }

                    Messenger<int, Team>.Broadcast("OnBattleHealthBarSectionBreak", activeSectionLast, unit.team);
                }
                else
                {
                    // When the section rises, markers are shown only for sections above the
                    // current one, and all others are hidden.
                    for (int i = 0; i < closeX.Count; i++)
                    {
                        closeX[i].SetActive(activeSection < i);
                    }
                }
            }
            else if (healthBarFill.fillAmount <= 0)
            {
                // The flag keeps the final effect to one spawn and is never reset here.
                if (!isFinalBarPartEffectSpawned)
                {
                    GameObject healthFx = BattleField.Instance.prefabPool.Spawn("HealthBarBreakFXUI");
                    unit.PlaySound("PlayHeroPrefabAttackWave");                    

                    if (unit.team == Team.PlayerA)
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_HealthBar_Left");
                    }
                    else
                    {
                        DragonFireSound.PlaySoundEvent(this, "Play_HealthBar_Right");
                    }

                    if (!CheatSceneHandler.IsVFXDisabled() || healthFx != null)
                    {
                        healthFx.transform.position = closeX[activeSectionLast].transform.position;
                    }
                    isFinalBarPartEffectSpawned = true;
                }

                if (LevelLoader.gameSettings.Mode == GameMode.MultiPlayer || LevelLoader.gameSettings.Mode == GameMode.LocalPvp)
                {
                    closeX[0].SetActive(true);
                }
            }
        }

        void UpdateSectionsText()
        {
            // The text is hidden on an empty bar. Otherwise it sits on the current section's
            // marker and shows that section's health rounded half up, so 49.5 shows 50.
            if (healthBarFill.fillAmount <= 0)
            {
                healthBarText.gameObject.SetActive(false);
            }
            else
            {
                healthBarText.gameObject.SetActive(true);
                healthBarText.gameObject.transform.position = closeX[activeSection].transform.position;
                healthBarText.Text = ((int)(activeSectionHealth + 0.5f)).ToString();
            }
        }
    }
}
