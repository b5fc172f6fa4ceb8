/*
 * Holds the state of one in-flight projectile and hands its per-tick behaviour to a
 * ProjectileHandler. SetupProjectile copies the shooter, target, damage, knockback and
 * area-of-effect values into public fields and then calls handler.AfterSetup, so the handler can
 * read those fields once they are set. Start subscribes to the static BattleLogic.GameFixedUpdate
 * event, and each game tick is forwarded to handler.HandleUpdate. Destroy plays an optional sound
 * and removes the GameObject, and OnDestroy then unsubscribes from the tick event.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class Projectile : MonoBehaviour {
        public BattleLogic logic;
        public Unit owner;
        public Unit target;

        public Vector3 position;
        public Vector3 targetPosition;
        public Vector3 origin;

        public int id;
        public int damage;
        public ProjectileConfig config;
        public float knockbackImpulse;
        public AOEAttackType AOEType;
        public int AOEDamage;
        public float AOERadius;
        public float AOEKnockbackImpulse;
        public Team shooterTeam;
        // used in inspector for custom objects
        [SerializeField]
        public float throwingAngleDeg;

        public ProjectileHandler handler;

        void Start() {
            BattleLogic.GameFixedUpdate += GameFixedUpdate;
        }

        /// <summary>
        /// The shooter and config must not be null, since shooter.team and config fields are read
        /// here. The launch sound and the debug circle come only after handler.AfterSetup has run.
        /// </summary>
        public void SetupProjectile(int id, Unit shooter, Unit target, Vector3 startPosition, Vector3 targetPosition, int shooterDamage, float knockbackImpulse, AOEAttackType AOEType, int AOEDamage, float AOERadius, float AOEKnockbackImpulse, ProjectileHandler handler, ProjectileConfig config) {
            this.handler = handler;
            this.origin = startPosition;
            this.logic = BattleField.Instance.handler.Logic;
            this.id = id;
            this.owner = shooter;
            this.target = target;
            this.position = startPosition;
            this.targetPosition = targetPosition;
            this.damage = shooterDamage;
            this.config = config;
            this.knockbackImpulse = knockbackImpulse;
            this.AOEType = AOEType;
            this.AOEDamage = AOEDamage;
            this.AOERadius = AOERadius;
            // The cast to int truncates toward zero, so a config angle of 37.8 is stored as 37.
            this.throwingAngleDeg = (int)config.throwingAngleDeg;
            this.AOEKnockbackImpulse = AOEKnockbackImpulse;
            this.shooterTeam = shooter.team;
            handler.AfterSetup();
            if (!string.IsNullOrEmpty(config.soundEvent)) {
                DragonFireSound.PostEvent (config.soundEvent, gameObject, null, null);
            }
            SetupUnitDebug();
        }

        void GameFixedUpdate() {
             handler.HandleUpdate();
        }
        
        /// <summary>
        /// Draws a translucent red circle of AOERadius at the target's position for on-target area
        /// attacks. This happens only in debug builds or with cheats on, and only when the
        /// AOE_VISUALIZATION player pref is above 0.
        /// </summary>
        private void SetupUnitDebug() {
            if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats) {
                if (PlayerPrefs.GetInt("AOE_VISUALIZATION", 0) > 0) {
                    if (AOEType == AOEAttackType.OnTarget && target != null) {
                        DebugVisualization.AddTimedCircleVisulaization(target.position, 2f, AOERadius, new Color(0.8f, 0f, 0f, 0.4f), 25);
                    }
                }
            }
        }
        
        /// <summary>
        /// This overload has no parameters, so the inner Destroy(gameObject) call resolves to
        /// UnityEngine.Object.Destroy. Removing the object later triggers OnDestroy.
        /// </summary>
        public void Destroy() {
            if (!string.IsNullOrEmpty(config.soundEventOnDestroy)) {
                DragonFireSound.PlaySoundEvent (this, config.soundEventOnDestroy);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Without this unsubscribe, the static event would keep a reference to the destroyed
        /// component and keep invoking its handler.
        /// </summary>
        void OnDestroy() {
            BattleLogic.GameFixedUpdate -= GameFixedUpdate;
        }
    }
}
