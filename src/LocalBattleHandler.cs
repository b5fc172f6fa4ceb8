/*
 * Runs a battle entirely on this client. It spawns a local player and an AI player, creates units
 * and projectiles directly through the owning player, and gives them IDs from one counter.
 * PreSetup and SetReady do nothing, and ReadyToSetup always returns true, so Setup needs no
 * waiting. Resume also lets a debug or cheat build run at fifteen times speed when the AUTOPLAY
 * preference is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class LocalBattleHandler : BattleHandler
    {
        /// <summary>
        /// Shared by units and projectiles. Because of the post-increment, the first ID handed out
        /// is 1.
        /// </summary>
        private int internalUnitIDCounter = 1;

        #region CONFIGURATION
        public override void PreSetup(BattleField bf)
        {

        }

        public override void SetReady()
        {
        }

        public override bool ReadyToSetup()
        {
            return true;
        }

        public override void Setup()
        {
            GameObject localPlayerPrefab = Instantiate(Resources.Load("LocalPlayerPrefab", typeof(GameObject))) as GameObject;
            GameObject aiPlayerPrefab = Instantiate(Resources.Load("AIPlayerPrefab", typeof(GameObject))) as GameObject;

            MetaPlayer mpA = null;
            MetaPlayer mpB = null;
            // Async PVP takes both players from the PVP manager. Other modes set the saved player
            // A against the level's boss.
            if (battleData.gameMode == GameMode.AsyncPVP)
            {
                mpA = Singleton<AsyncPVPManager>.Instance.player;
                mpB = Singleton<AsyncPVPManager>.Instance.opponent;

            } else
            {
                mpA = LevelLoader.gameSettings.PlayerA;
                mpB = Logic.Level.BossMetaPlayer;
            }


            Player localPlayer = localPlayerPrefab.GetComponent<Player>();
            localPlayer.Setup(Logic, mpA, Team.PlayerA);

            Player aiPlayer = aiPlayerPrefab.GetComponent<Player>();
            aiPlayer.Setup(Logic, mpB, Team.PlayerB);
        }
        #endregion

        #region UNITS
        private int AllocateID()
        {
            return internalUnitIDCounter++;
        }


        /// <summary>
        /// One card can yield several units. Each non-hero unit gets a position from its card
        /// config by index, with a flag saying whether its team is not the local one. Heroes, and
        /// cards without a config, keep the cast position.
        /// </summary>
        public override void CreateUnit(Card card, Team team, Vector3 position, bool hero, int level, int parentId, int unitSetupBitmask)
        {
            int CardID = card.config.Id;

            Player player = Logic.GetPlayerForTeam(team);
            List<Unit> units = player.InternalCreateUnit(CardID);

            for (int i = 0; i < units.Count; i++)
            {
                Vector3 unitPosition = position;

                if (!hero)
                {
                    CardConfig cardConfiguration = CardConfigs.GetCardById(CardID);
                    if (cardConfiguration != null)
                    {
                        unitPosition = cardConfiguration.GetUnitPlacementPosition(position, i, team != Logic.LocalTeam);
                    }
                }

                Unit unit = units[i];

                // The handler is attached first so that SetupUnit can receive it.
                UnitHandler unitHandler = InitializeUnit(unit);
                unit.SetupUnit(AllocateID(), card, unitPosition, team, hero, unitHandler, parentId, unitSetupBitmask);
                // Keeps the original cast point, which differs from unitPosition when the card
                // config places units elsewhere.
                unit.cardCastPosition = position;
                player.ActivatePlayedUnitCard(CardID, parentId, team, unit, unitPosition, -1d, unitSetupBitmask);
            }
        }

        protected virtual UnitHandler InitializeUnit(Unit unit)
        {
            var handler = unit.gameObject.GetOrAddComponent<LocalUnitHandler>();
            handler.Init();
            return handler;
        }

        public override void DestroyUnit(Unit unit)
        {
            // OnBeforeDestroy runs while the unit is still intact, before its GameObject is
            // destroyed.
            unit.OnBeforeDestroy();
            Destroy(unit.gameObject);
        }

        #endregion

        #region PROJECTILES

        #region CREATION

        public override void CreateProjectile(Unit shooter, Unit target, Vector3 startPosition, Vector3 targetPosition, ProjectileConfig config, int shooterDamage, AOEAttackType AOEType, int AOEDamage, float AOERadius)
        {
            Projectile projectile = Logic.GetPlayerForTeam(shooter.team).InternalCreateProjectile(config.assetId);

            ProjectileHandler mh = projectile.gameObject.AddComponent<ProjectileHandler>();
            mh.Init();
            // The knockback impulse is read from the shooter's property at the moment the
            // projectile is created.
            projectile.SetupProjectile(AllocateID(), shooter, target, startPosition, targetPosition, shooterDamage, shooter.GetProperty<RevertablePropertyRandomFloat>(Unit.Property.KnockbackImpulse).value.value, AOEType, AOEDamage, AOERadius, shooter.GetCurrentAOEKnockback(), mh,config);
        }
        #endregion

        #region DESTRUCTION
        public override void DestroyProjectile(Projectile projectile)
        {
            if (projectile != null) 
                projectile.Destroy();
        }
        #endregion
        
        #endregion
        
        #region GAME STATE
        public override void Resume(PausePriorityLevel priority) {
            base.Resume(priority);

            // Applies only once the base call has actually unpaused. After a lower-priority resume
            // leaves the game paused, timeScale stays 0.
            if (!IsPaused())
			{
				if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
				{
					// PlayerPrefs.GetInt returns 0 for a missing key, so autoplay is off by
					// default. Any positive value replaces the normal speed of 1 with 15.
					int value = UnityEngine.PlayerPrefs.GetInt("AUTOPLAY");

					if (value > 0)
					{
						Time.timeScale = 15;
					}
				}
			}
        }
        #endregion
    }
}
