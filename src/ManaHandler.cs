/*
 * Animates a rotating mana wheel for the player on ownerSide, as seen from the local player. Start
 * clones the template label into NUM_SEGMENTS labels placed on a circle. Update eases the wheel's
 * rotation toward the angle for current mana, passes current and max mana angles to the wheel
 * image's material, and drives the gain and speed-up particles. CachedMana exposes the last whole
 * mana drawn and is -1 until the first update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class ManaHandler : MonoBehaviour
    {
        public static readonly int NUM_SEGMENTS = 10;
        public static readonly int MAX_SEGMENTS = 12;
        /// <summary>
        /// The wheel circle is split into 12 slots of 30 degrees each, though only NUM_SEGMENTS
        /// labels are placed.
        /// </summary>
        public static readonly float DEGREES_PER_MANA = 360f/MAX_SEGMENTS;
        /// <summary>
        /// An approximation of 2π; the shader angles are passed in radians.
        /// </summary>
        public const float DOUBLE_PI = 6.28318f;

        public Text manaText;
        public RotaryManaText[] generatedManaTexts;

        public Transform manaWheel;
        public Image manaImage;
        public Side ownerSide;

        private bool firstUpdateDone;
        private Material manaMat;
        
        public ParticleSystem manaParticles;
        public ParticleSystem manaSpeedupParticles;
        
        private float prevPlayerMana;
        private float elapsedTimeSinceParticleActivation = 0.0f;
        private float particleDuration;

        private BattleLogic logic
        {
            get
            {
                return BattleField.Instance.handler.Logic;
            }
        }
        public int CachedMana
        {
            get; private set;
        }

        void Start()
        {
            manaMat = manaImage.material;

            generatedManaTexts = new RotaryManaText[NUM_SEGMENTS];

            for (int i = 0; i < NUM_SEGMENTS; ++i)
            {
                // The circle radius is the template label's distance from its parent's origin.
                float distance = manaText.transform.localPosition.magnitude;

                // The first slot reuses the template itself; the others are clones of it.
                GameObject newSegment = (i > 0) ? GameObject.Instantiate(manaText.gameObject) : manaText.gameObject;
                newSegment.transform.SetParent(manaText.transform.parent, false);
                newSegment.transform.localScale = Vector3.one;
                // Slot i sits at angle -30*(i-2.5) degrees: i = 0 at 75, i = 1 at 45, i = 9 at
                // -195, so labels run clockwise.
                newSegment.transform.localPosition = new Vector3(Mathf.Cos((-ManaHandler.DEGREES_PER_MANA*(i-2.5f))*Mathf.Deg2Rad) * distance, Mathf.Sin((-ManaHandler.DEGREES_PER_MANA*(i-2.5f))*Mathf.Deg2Rad) * distance, 0.0f);
                generatedManaTexts[i] = newSegment.GetComponent<RotaryManaText>();
                generatedManaTexts[i].Setup(i);
            }

            firstUpdateDone = false;

            CachedMana = -1;
            particleDuration = manaParticles.duration;
        }

        void Update()
        {
            BattleField bf = BattleField.Instance;
            if (bf == null)
            {
                return;
            }
            if (this.logic == null)
            {
                return;
            }
            if (this.logic.LocalPlayer == null)
            {
                return;
            }
            Player player = this.logic.LocalPlayer.GetPlayerForSide(this.ownerSide);
            if (player != null && manaWheel != null)
            {
                // Simplifies to 30 * mana; after the 45 offset is removed below, 4 mana targets a
                // z rotation of 75 degrees.
                float r = DEGREES_PER_MANA * -1.5f + DEGREES_PER_MANA * player.Mana.CurrentMana + 45f;
                float curRot = manaWheel.localEulerAngles.z;
                // localEulerAngles.z is in [0, 360); values above 315 are moved below zero so the
                // shifted angle stays continuous near the wheel's start.
                if (curRot + 45f > 360)
                    curRot -= 360;
                float g = curRot + 45f;

                // The first frame snaps straight to the target instead of easing from the prefab's
                // rotation.
                if (!this.firstUpdateDone)
                {
                    g = r;
                    this.firstUpdateDone = true;
                    this.prevPlayerMana = player.Mana.CurrentMana;
                }
                // Covers 1 - 0.00015^dt of the remaining distance: dt = 0.1 covers about 59%. Two
                // steps of dt/2 give the same result as one step of dt, so the ease does not
                // depend on frame rate.
                float m = g + (r - g) * (1 - Mathf.Pow((0.00015f), this.logic.deltaTime));
                manaWheel.transform.localEulerAngles = new Vector3(0f, 0f, m - 45f);

                // Mana is normalised over 12 slots, so 6 mana gives 0.5 and a shader angle of π.
                float correctedMana = player.Mana.CurrentMana / MAX_SEGMENTS;
                float correctedCurrentMana = player.Mana.CurrentMaxMana / MAX_SEGMENTS;
                float diff = Mathf.Abs(correctedCurrentMana - correctedMana);
                // Within 0.001 the two values are made equal, so the shader gets identical angles
                // when mana is full.
                if(diff < 0.001f)
                {
                  correctedCurrentMana = correctedMana;
                }

                manaMat.SetFloat("_currentMaxManaAngle", Mathf.Lerp(0, DOUBLE_PI, correctedCurrentMana));
                manaMat.SetFloat("_currentManaAngle", Mathf.Lerp(0, DOUBLE_PI, correctedMana));

                bool speedupActive = (player.Mana.currentSpeed.modifiersValue > 0 || player.Mana.accelerationActive);
                UpdateParticles(player.Mana.CurrentMana, speedupActive);
                CachedMana = (int)player.Mana.CurrentMana;
            }
        }

        void UpdateParticles(float mana, bool accelerated)
        {
            // prevPlayerMana is updated every frame, so the gain particles fire only when mana
            // rises by a whole point or more within a single frame.
            if (mana - this.prevPlayerMana >= 1f)
            {
                this.elapsedTimeSinceParticleActivation = 0;
                this.manaParticles.gameObject.SetActive(true);
            }

            if (this.manaParticles.gameObject.activeSelf)
            {
                // Timed with the battle logic's deltaTime, not Unity's frame time.
                this.elapsedTimeSinceParticleActivation += this.logic.deltaTime;
				if(elapsedTimeSinceParticleActivation > particleDuration)
				{
					this.manaParticles.gameObject.SetActive(false); 
				}
			}

            this.prevPlayerMana = mana;

            if (accelerated)
            {
                if (!this.manaSpeedupParticles.gameObject.activeSelf)
                {
                    this.manaSpeedupParticles.gameObject.SetActive(true);
                }
            }
            else
            {
                if (this.manaSpeedupParticles.gameObject.activeSelf)
                {
                    this.manaSpeedupParticles.gameObject.SetActive(false);
                }
            }
        }
    }
}
