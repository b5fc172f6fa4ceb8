/*
 * Drives the local player's segmented mana bar. Each frame it shows current and max mana as text
 * and keeps one bar child per max-mana point. It sets two fillers, one for whole mana and one
 * including the fractional charge, and moves filling particles along the bar being charged. When
 * whole mana rises, highlight, particle, glow and explosion effects play on the bar just filled.
 * Messenger events freeze and unfreeze this through isGamePaused. The player is fetched again
 * whenever it is missing or its team differs from the logic's local team.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace PrivoTro.DragonFire
{
    public class ManaBarHandler : MonoBehaviour
    {
        [Header("Manabar")]
        public Image manaFiller;
        public Image manaChargeFiller;
        public Transform barsContainer;

        [Header("ManaInfo")]
        public DragonFireText manaText;
        public DragonFireText maxManaText;
        
        /// <summary>
        /// Whole mana seen last frame; a rise in whole mana triggers the bar-reached effects.
        /// </summary>
        private int prevFrameMana = 0;
        /// <summary>
        /// Number of bar children; UpdateBarContainer keeps it equal to the integer max mana.
        /// </summary>
        private int nBars;

        /// <summary>
        /// Copied from barFillParticles in Start; StopParticleEffect hides those particles once
        /// this many real seconds have passed.
        /// </summary>
        private float barFillParticlesDuration = 0f;
        /// <summary>
        /// Kept so a new fill can stop the previous timer instead of letting it hide the particles
        /// early.
        /// </summary>
        private Coroutine particleLifetimeCoroutine;

        private Player player;

        [Header("ManaBar VFX")]
        [Tooltip("Instance should be in the scene.")]
        public ParticleSystem barFillParticles;
        public Animator barFillHighlight;

        public ParticleSystem manaBarFillingPaticles;
        public ParticleSystem manaBarAccelerationFillingPaticles;
        /// <summary>
        /// Whichever filling particle system, normal or acceleration, is currently in use;
        /// UpdateBarFillingParticles switches it.
        /// </summary>
        private ParticleSystem selectedBarFillingPaticles;

        public ParticleSystem manaBarCompleteExplosion;
        public ParticleSystem manaBarEnergyGainExplosion;
        public Animator manaBarCompleteGlow;

        [Header("Mana Battery   ")]
        public ParticleSystem accelerationManaBatteryVFX;
        public GameObject manaBattery;

        bool isGamePaused = false;

        // Use this for initialization
        void Start()
        {
            // The bar count starts from the children placed in the scene.
            nBars = barsContainer.childCount;

            if (barFillParticles != null)
            {
                barFillParticlesDuration = barFillParticles.duration;
            }
            selectedBarFillingPaticles = manaBarFillingPaticles;

            // Also sets isGamePaused, so the bar is not updated until "StartGame" or
            // "CutsceneCompleted" arrives.
            StopAllParticleEffects();
        }

        void OnEnable()
        {
            Messenger<int>.AddListener("StartGame", StartGameEvent);
            Messenger.AddListener("EndBattle", StopAllParticleEffects);
            Messenger.AddListener("CutsceneStarted", StopAllParticleEffects);
            Messenger.AddListener("CutsceneCompleted", StartAllParticleEffects);
        }

        void OnDisable()
        {
            Messenger<int>.RemoveListener("StartGame", StartGameEvent);
            Messenger.RemoveListener("EndBattle", StopAllParticleEffects);
            Messenger.RemoveListener("CutsceneStarted", StopAllParticleEffects);
            Messenger.RemoveListener("CutsceneCompleted", StartAllParticleEffects);
        }

        // Update is called once per frame
        void Update()
        {
            if (player != null && !isGamePaused)
            {
                UpdateManaInfo();
                UpdateManaFillers();
            }

            // Runs after the drawing step, so a newly found player is first drawn next frame;
            // prevFrameMana is seeded from its current mana so no reached-effect fires for mana it
            // already holds.
            if (player == null || (player != null && player.Team != BattleField.Instance.handler.Logic.LocalTeam))
            {
                player = BattleField.Instance.handler.Logic.LocalPlayer;

                if (player != null)
                {
                    this.prevFrameMana = (int)player.Mana.CurrentMana;
                }
            }
        }

        //
        // Updates the mana state information, the current mana and the maximum mana available
        //
        void UpdateManaInfo()
        {
             // Mana is truncated for display: 3.7 shows as 3.
             this.manaText.Text = ((int)player.Mana.CurrentMana).ToString();
             this.maxManaText.Text ="MAX:"+((int)player.Mana.CurrentMaxMana).ToString();
        }

        //
        //  Updates the mana bar container by changing the number of the bars according to the MaxMana value.
        //
        void UpdateBarContainer(int maxMana)
        {
            // The first bar is the template that new bars are cloned from.
            Transform firstBar = barsContainer.GetChild(0);
            if(firstBar == null) {
                Debug.LogError("At least one bar must be available inside the manabar.");
                return;
            }
            
            // i is the difference between wanted and existing bars, e.g. nBars 10 and maxMana 12
            // give i = 2, so two clones are appended; maxMana 8 gives i = -2, and the second loop
            // destroys the last two children.
            int i = maxMana - nBars;
            for(; i>0; --i) {
                GameObject bar = Instantiate(firstBar.gameObject);
                bar.transform.SetParent(barsContainer, false);
            } 

            for(; i<0; ++i) {
                // Destroy is deferred to the end of the frame, so childCount stays the same during
                // the loop and childCount+i walks from the second-last child to the last.
                Destroy(barsContainer.GetChild(barsContainer.childCount+i).gameObject);
            }
            nBars = maxMana;
        }

        //
        //  Updates the Manabar bars fillers
        //
        void UpdateManaFillers()
        {

            float mana = player.Mana.CurrentMana;
            float maxMana = player.Mana.CurrentMaxMana;
            if(nBars != (int)maxMana) {
                UpdateBarContainer((int)maxMana);
            }

            // The cast to int is applied to mana before dividing: mana 3.6 with max 10 gives
            // manafill 0.3 and chargefill 0.36, so the charge filler runs ahead to show partial
            // progress.
            float manafill = (int)mana/maxMana;
            float chargefill = mana/maxMana;
            
            this.manaFiller.fillAmount = manafill;
            this.manaChargeFiller.fillAmount = chargefill;
            
            
            UpdateBarFillingParticles(mana, maxMana);

            //If changed play mana filler effect
            if((int)mana > prevFrameMana)
            {
                displayManaReachedEffect((int)mana);
            }
            prevFrameMana = (int)mana;
        }

        //
        //  Highlights an specific bar when the mana filler reaches it.
        //
        void displayManaReachedEffect(int mana)
        {
            // The bar just completed has index mana-1: reaching 4 mana highlights child 3.
            Transform barTransform = barsContainer.GetChild(mana-1);

            if (barFillParticles != null)
            {
                DisplayParticlesAt(barTransform);
            }
            if(barFillHighlight != null) 
            {
                DisplayHighlightAt(barTransform);
            }

            if(manaBarCompleteGlow != null) 
            {
                DisplayManaBarCompleteGlowAt(barTransform);
            }

            if(manaBarCompleteExplosion != null) 
            {
                DisplayManaBarCompleteExplosionAt(barTransform);
            }
            
            // Once mana is full no bar is charging, so both filling particle systems are hidden.
            if(mana >= player.Mana.CurrentMaxMana) {
                if(manaBarFillingPaticles != null) {
                    manaBarFillingPaticles.gameObject.SetActive(false);
                }

                if(manaBarAccelerationFillingPaticles != null) {
                    manaBarAccelerationFillingPaticles.gameObject.SetActive(false);
                }
            }
        }

        void DisplayHighlightAt(Transform pos) 
        {

            if(barFillHighlight.isInitialized) 
            {
                // Reparenting with worldPositionStays false keeps the effect's local offset on the
                // new bar; sibling index 0 draws it before the bar's other children.
                barFillHighlight.transform.SetParent(pos, false);
                barFillHighlight.transform.SetSiblingIndex(0);
                barFillHighlight.SetTrigger("highlight");
            }
        }

        void DisplayParticlesAt(Transform pos)
        {
            // One particle instance is moved to whichever bar was just filled.
            barFillParticles.transform.SetParent(pos, false);
            barFillParticles.gameObject.SetActive(true);

            if (particleLifetimeCoroutine != null)
            {
                StopCoroutine(particleLifetimeCoroutine);
            }

            particleLifetimeCoroutine = StartCoroutine(StopParticleEffect());
        }

        /// <summary>
        /// Timing uses realtimeSinceStartup, so it does not depend on Time.timeScale.
        /// </summary>
        IEnumerator StopParticleEffect()
        {
            float startTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - startTime < barFillParticlesDuration)
            {
                yield return null;
            }

            barFillParticles.gameObject.SetActive(false);
        }

        void DisplayManaBarCompleteGlowAt(Transform pos)
        {
            manaBarCompleteGlow.transform.SetParent(pos, false);
            manaBarCompleteGlow.transform.SetSiblingIndex(0);
            manaBarCompleteGlow.SetTrigger("ManaBarGlowFX");
        }

        void DisplayManaBarCompleteExplosionAt(Transform pos)
        {
            if (player.Mana.accelerationActive) {
                manaBarEnergyGainExplosion.transform.SetParent(pos, false);
                // Turning the object off and on again enables it anew on the bar; the energy-gain
                // variant is used while mana acceleration is active.
                manaBarEnergyGainExplosion.gameObject.SetActive(false);
                manaBarEnergyGainExplosion.gameObject.SetActive(true);
            } else {
                manaBarCompleteExplosion.transform.SetParent(pos, false);
                manaBarCompleteExplosion.gameObject.SetActive(false);
                manaBarCompleteExplosion.gameObject.SetActive(true);
            }
        }

        void UpdateBarFillingParticles(float mana, float maxMana) 
        {
            // On each switch into acceleration, an EnergyBoost notification is broadcast once
            // (plus a sound in PvP), and the normal filling particles are swapped for the
            // acceleration ones.
            if(player.Mana.accelerationActive) {
                if(selectedBarFillingPaticles != manaBarAccelerationFillingPaticles && manaBarAccelerationFillingPaticles != null) {
                    Messenger<BattleNotification.NotifMessage>.Broadcast("BattleNotification", BattleNotification.NotifMessage.EnergyBoost);
                    if(BattleField.Instance.handler.Logic is PvPBattleLogic) {
                        DragonFireSound.PlaySoundEvent(this, "Play_PvP_Manaboost");
                    }
                    selectedBarFillingPaticles = manaBarAccelerationFillingPaticles;
                    manaBarFillingPaticles.gameObject.SetActive(false);
                    accelerationManaBatteryVFX.gameObject.SetActive(true);
                }

            } else {
                if(selectedBarFillingPaticles != manaBarFillingPaticles && manaBarFillingPaticles != null) {
                    selectedBarFillingPaticles = manaBarFillingPaticles;
                    manaBarAccelerationFillingPaticles.gameObject.SetActive(false);
                    accelerationManaBatteryVFX.gameObject.SetActive(false);
                }
            }

            // Particles sit on the bar now charging, index (int)mana, and are skipped when mana is
            // full or that bar does not exist. With mana 3.25 and a bar 40 wide, x = -20 + 40*0.25
            // = -10 on bar 3.
            if(selectedBarFillingPaticles != null && mana < maxMana && (int)mana < nBars) {
                Transform barTransform = barsContainer.GetChild((int)mana);
                if(selectedBarFillingPaticles != null && selectedBarFillingPaticles.transform.parent != barTransform){
                    selectedBarFillingPaticles.transform.SetParent(barTransform, false);
                }
                Rect barRect = barTransform.gameObject.GetComponent<RectTransform>().rect;
                Vector3 particlesPosition = selectedBarFillingPaticles.transform.localPosition;
                particlesPosition.x = -barRect.width/2 + barRect.width*(mana - (int)mana);
                selectedBarFillingPaticles.transform.localPosition = particlesPosition;
                if(!selectedBarFillingPaticles.gameObject.activeSelf) {
                    selectedBarFillingPaticles.gameObject.SetActive(true);
                }   
            }
        }

        void StartGameEvent(int id)
        {
            // Only clears the freeze flag; particles become visible again as
            // UpdateBarFillingParticles or the fill effects activate them.
            isGamePaused = false;
        }

        void StopAllParticleEffects()
        {
            StopAllParticleEffectsInternal(true);
        }


        void StartAllParticleEffects()
        {
            StopAllParticleEffectsInternal(false);
        }

        /// <summary>
        /// stop = true freezes updates and hides the filling particles and both explosions; stop =
        /// false unfreezes and shows the selected filling particles, leaving explosions to replay
        /// on the next fill.
        /// </summary>
        void StopAllParticleEffectsInternal(bool stop)
        {
            isGamePaused = stop;

            selectedBarFillingPaticles.gameObject.SetActive(!stop);

            if (stop)
            {
                manaBarCompleteExplosion.gameObject.SetActive(!stop);
                manaBarEnergyGainExplosion.gameObject.SetActive(!stop);
            }
        }
    }
}
