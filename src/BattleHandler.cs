/*
 * Base component for a battle scene. It builds the battle logic on Awake and handles game end,
 * forfeits and pausing, while subclasses handle setup and the creation and removal of units and
 * projectiles. Awake adds or reuses a BattleLogic and a BattleGameplayData on the same GameObject
 * and sets the local team to PlayerA, so Logic is ready before any other method reads it. Pause
 * and Resume share one PauseState and switch Time.timeScale between 0 and 1. A pause can only be
 * lifted by a resume of equal or higher priority.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public abstract class BattleHandler : MonoBehaviour
    {
        /// <summary>
        /// Declaration order sets the rank compared in Pause and Resume: focusEffect is lowest and
        /// System is highest.
        /// </summary>
        public enum PausePriorityLevel {
            focusEffect,
            cardHighlight,
            UserControl,
            Tutorial,
            System
        }

        public class PauseState {
            public bool paused;
            public PausePriorityLevel pausePriority;
        }

        public BattleLogic Logic { get; protected set; }

        public BattleGameplayData battleGameplayStoredData { get; set; }
        /// <summary>
        /// Read from the meta player on every access rather than stored here.
        /// </summary>
        public BattleMetaData battleData {
            get {
                return ClientMetaGame.MetaPlayer.activeBattleData;
            }
        }

        #region Unity
        void Awake()
        {
            SetBattleLogic();
        }
        #endregion

        #region CONFIGURATION
        /// <summary>
        /// Runs from Awake. An override that skips the base call must set Logic itself, because the
        /// game-state methods dereference it.
        /// </summary>
        protected virtual void SetBattleLogic()
        {
            Logic = gameObject.GetOrAddComponent<BattleLogic>();
            battleGameplayStoredData = gameObject.GetOrAddComponent<BattleGameplayData>();
            Logic.SetLocalTeam(Team.PlayerA);
        }
        #endregion

        #region MONOBEHAVIOUR

        protected virtual void Update()
        {
        }
        #endregion

        #region GAME STATE
        public virtual void OnGameEnd(BattleResults result) {
            Messenger.Broadcast("GameEnded");
        }

        protected void DeclareDefeat() {
            if (Logic.LocalPlayer.Hero == null) {
                return;
            }

            Logic.LocalPlayer.Hero.InstantKill();
        }

        /// <summary>
        /// Wins by killing the hero on the enemy side, and does nothing if that side or its hero is
        /// absent.
        /// </summary>
        protected void DeclareVictory() {
            Player enemyPlayer = Logic.LocalPlayer.GetPlayerForSide(Side.Enemy);
            if (enemyPlayer == null || enemyPlayer.Hero == null) {
                return;
            }

            enemyPlayer.Hero.InstantKill();
        }

        public virtual void ForfeitGame() {
            DeclareDefeat();
        }

        /// <summary>
        /// Example: a Tutorial pause followed by a UserControl pause keeps Tutorial as the
        /// priority, so a later UserControl Resume is ignored. The pause sound plays for any
        /// UserControl call, even when the game was already paused.
        /// </summary>
        public virtual void Pause(PausePriorityLevel priority) {
            if (!pauseState.paused) {
                pauseState.pausePriority = priority;
                pauseState.paused = true;
                Time.timeScale = 0;

            } else if (priority > pauseState.pausePriority) {
                pauseState.pausePriority = priority;
            }

            //Play sound if the pause set by user
            if(pauseState.paused == true && priority == PausePriorityLevel.UserControl)
            {
                DragonFireSound.PostEvent("Pause_Battle", this.gameObject);
            }
        }

        /// <summary>
        /// The stored priority is not reset here. The next Pause from an unpaused state overwrites
        /// it.
        /// </summary>
        public virtual void Resume(PausePriorityLevel priority) {
            if (pauseState.paused && priority >= pauseState.pausePriority) {
                pauseState.paused = false;
                Time.timeScale = 1;

                if (priority == PausePriorityLevel.UserControl)
                {
                    DragonFireSound.PostEvent("Resume_Battle", this.gameObject);
                }
            }
        }

        private PauseState pauseState = new PauseState();

        public virtual bool IsPaused() {           
            return pauseState.paused;
        }

        /// <summary>
        /// True only when paused at exactly this priority, not at a higher one.
        /// </summary>
        public virtual bool IsPaused(PausePriorityLevel priority) {
            if (pauseState.paused && priority == pauseState.pausePriority)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region ABSTRACT METHODS
        public abstract void PreSetup(BattleField bf);
        public abstract void SetReady();
        public abstract bool ReadyToSetup();
        public abstract void Setup();
        public abstract void CreateUnit(Card card, Team team, Vector3 position, bool hero = false, int level = -1, int parentId = -1, int unitSetupBitmask = 0);
        public abstract void DestroyUnit(Unit unit);
        public abstract void CreateProjectile(Unit shooter, Unit target, Vector3 startPosition, Vector3 targetPosition, ProjectileConfig config, int shooterDamage, AOEAttackType AOEType, int AOEDamage, float AOERadius);
        public abstract void DestroyProjectile(Projectile projectile);
        #endregion
    }
}
