/*
 * Shows a unit's standing sprite while its card is dragged, and plays a timed reveal when the unit
 * spawns. PrepareForDrag and PrepareForSpawning each take a copy of the unit prefab from the
 * battle field's pool, use it to fetch the cached sprite and offset, and then return it.
 * PrepareForSpawning also resets the fill, the shadow and the particle path. Animate then starts
 * the effect, which FixedUpdate advances before reporting completion to
 * HeroHandler.OnUnitSpawnAnimated.
 */
using DG.Tweening;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CharacterSprite : MonoBehaviour
    {
        public SpriteRenderer sprite;

        public GameObject particles;

        public Animator animator;

        public Material draggingMaterial;
        public Material spawningMaterial;

        public GameObject shadow;

        private Vector3 endPostion;
        private Vector3 startPosition;

        private bool animate = false;
        private float currentLerpTime;


        private float timeDelay;
        private float lerpTime = 0.4f;

        /// <summary>
        /// Source height of the unit. It sets where the particle path ends and how large the
        /// particles and the apparition effect are.
        /// </summary>
        private float unitHeight = 1;

        void OnEnable()
        {
            particles.SetActive(false);
            // Rebind resets the animator's state, so a reused object starts fresh.
            animator.Rebind();
        }

        void OnDisable()
        {
            sprite.sprite = null;
        }

        void Setup(GameObject prefab, string assetConfig, int textureWidth, Team team = Team.PlayerA)
        {
            // Always fetches the standing, right-facing frame. The sprite is mirrored on X when
            // the given team differs from the local team.
            var spriteData = SingletonMonoBehaviour<BattleField>.Instance.characterSpriteCache.GetSprite(prefab, assetConfig, textureWidth, Unit.State.Standing, Direction.Right, false);

            sprite.sprite = spriteData.first;
            sprite.transform.localPosition = spriteData.second;
            sprite.flipX = !(SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam == team);


            // Because the scale is reset to one here, the shadow math in PrepareForSpawning
            // divides by one.
            transform.localScale = Vector3.one;

        }

        public void PrepareForDrag(string assetConfig, int textureWidth, float extraOffset)
        {
            GameObject prefabCopy = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn(assetConfig, Vector3.zero, Quaternion.identity);
            if (CheatSceneHandler.IsVFXDisabled() && prefabCopy == null) {
                return;
            }
            Setup(prefabCopy, assetConfig, textureWidth, SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam);
            sprite.material = draggingMaterial;
            shadow.SetActive (false);

            // The copy was needed only to read sprite data, so it goes straight back to the pool.
            SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(prefabCopy);
        }

        public void Drag(bool drag)
        {
            if (animator != null)
            {
                animator.SetBool ("Drag", drag);
            }
        }

        public void PrepareForSpawning(string assetConfig, float shadowRadius, float shadowHeight, Team team, int textureWidth)
        {        
            

            // Enabling the component lets FixedUpdate run once Animate is called.
            if (!isActiveAndEnabled)
            {
                enabled = true;
            }
            
            
            GameObject prefabCopy = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn (assetConfig, Vector3.zero, Quaternion.identity);
            if (CheatSceneHandler.IsVFXDisabled() && prefabCopy == null) {
                return;
            }
            Setup(prefabCopy, assetConfig, textureWidth, team);
            
            
            sprite.material = spawningMaterial;
            sprite.material.SetFloat("_Fill", 0f);

            particles.transform.localPosition = Vector3.zero;
            GameObject localPrefab = prefabCopy;
            UnitData unitFixedData = localPrefab.GetComponent<UnitData>();
            unitHeight = unitFixedData.data.sourceHeight;

            shadow.SetActive (true);
            // Example: a shadowHeight of 0.5 at scale one places the shadow at y = -0.49.
            shadow.transform.localPosition = new Vector3 (0f,- shadowHeight / transform.localScale.x + 0.01f, 0f);
            shadow.transform.localScale = new Vector3(shadowRadius, shadowRadius, 1f) / transform.localScale.x;
        
            // The particles travel from the sprite origin up to the unit's height during the
            // reveal. Resetting currentLerpTime below makes the delay count start from zero.
            endPostion = new Vector3 (0f, unitHeight, 0f);
            startPosition = Vector3.zero;

            currentLerpTime = 0f;
     
            animator.SetTrigger ("Spawn");

            SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(prefabCopy);


            var fx = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("CharacterApparitionOnceFX");
            if ( !CheatSceneHandler.IsVFXDisabled() || fx != null) {
                // Example: a unit 3 tall gives a scale of 0.4 + 1 = 1.4, and the effect sits
                // halfway up the unit.
                float scale = 0.4f + (unitHeight / 3f);
                fx.transform.localScale = new Vector3(scale,scale,scale);
                fx.transform.position = transform.position + endPostion / 2f;
            }
        }
        
        [ContextMenu("Animate")]
        void Test()
        {
            animate = true;
            timeDelay = 0f;
        }
        public void Animate(float timeDelay)
        {
            animate = true;
            this.timeDelay = timeDelay;
        }
                

        void FixedUpdate()
        {
            if ( animate )
            {
                // Example: with a delay of 0.2, nothing shows until 0.2 s. After that, t rises
                // from 0 to 1 by 0.6 s, and then the else branch ends the effect.
                if (currentLerpTime <= timeDelay + lerpTime)
                {
                    if (currentLerpTime >= timeDelay) {

                        float t = (currentLerpTime - timeDelay) / lerpTime;

                        sprite.material.SetFloat ("_Fill", t);

                        if (!particles.activeSelf) {
                            particles.SetActive(true);
                        }
                        particles.gameObject.transform.localPosition = Vector3.Lerp (startPosition, endPostion, t);
                        // The sine makes the particles grow and then shrink, peaking at t = 0.5.
                        // For height 3 the peak scale is 1.5.
                        float value = Mathf.Sin (t * Mathf.PI) * (0.5f + unitHeight / 3f);
                        particles.gameObject.transform.localScale = new Vector3 (value, value, value);
                    }

                    currentLerpTime += Time.fixedDeltaTime;
                }
                else
                {
                    // Clearing the timer and the flag stops further updates until Animate is
                    // called again.
                    particles.SetActive(false);
                    currentLerpTime = 0f;
                    animate = false;

                    HeroHandler.OnUnitSpawnAnimated(gameObject);
                }
            }
        }	
    }
}
