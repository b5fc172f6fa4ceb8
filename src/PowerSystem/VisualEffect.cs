/*
 * Spawns pooled visual-effect prefabs for a power, either on a unit or at a world position, and
 * removes them again on deactivation. Activate picks the unit path or the position path. Both call
 * CreateEffect, which chooses a team-mirrored prefab variant, applies the evaluated scale and
 * posts the optional sound. Both then call UpdateEffect, which repositions or wires up specific
 * assets by their id. Spawned objects are tracked in two dictionaries so that one unit or one
 * position holds only one instance, and Deactivate looks them up there to fade them out or return
 * them to the battle field's prefab pool. Each activate and deactivate path returns early while
 * the cheat scene switch disables VFX.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;
using System;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class VisualEffect : Effect
    {
        /// <summary>
        /// Holds one live effect per unit id. Activate(int) adds an entry only when CreateEffect
        /// returned an object, and Deactivate(int) removes it.
        /// </summary>
        private Dictionary<int, GameObject> instancesForUnits = new Dictionary<int, GameObject>();
        /// <summary>
        /// Keyed by the activation position before positionOffset is added. Dictionary lookups use
        /// Vector3.Equals, which compares components exactly, so Deactivate must receive the
        /// identical vector rather than a nearly equal one.
        /// </summary>
        private Dictionary<Vector3, GameObject> instancesForPositions = new Dictionary<Vector3, GameObject>();
        private string assetId;
        private string boneName;
        /// <summary>
        /// When true, unit-attached effects are spawned only on units of the local team.
        /// </summary>
        private bool ownerTeamOnly;
        private Vector3 positionOffset;
        /// <summary>
        /// Evaluated in CreateEffect after its constants are refreshed from the effect's named
        /// values, so the scale can depend on cast-time data; it defaults to "1.0".
        /// </summary>
        private Expression scale;
        private string soundEvent;
        private string soundBankName;

        /// <summary>
        /// Reads every setting from the "Params" object of config, and the indexer throws if that
        /// key is absent. Missing entries fall back to a zero offset, a scale of "1.0" and
        /// OwnerTeamOnly false.
        /// </summary>
        public VisualEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> paramsConfig = config["Params"].AsDictionary;
            assetId = JSONUtils.ParseString("AssetId", paramsConfig);
            positionOffset = JSONUtils.ParseVector3("PositionOffset", paramsConfig, default(Vector3));
            scale = JSONUtils.ParseExpression("Scale", paramsConfig, "1.0");
            boneName = JSONUtils.ParseString("BoneName", paramsConfig);
            ownerTeamOnly = JSONUtils.ParseBool("OwnerTeamOnly", paramsConfig, false);
            soundEvent = JSONUtils.ParseString("SoundEvent", paramsConfig);
            soundBankName = JSONUtils.ParseString("SoundBankName", paramsConfig);
        }

        protected override void Activate(int unitId, Vector3 position)
        {
            // Takes the unit path when unitId resolves to a character; otherwise the effect is
            // placed at position instead.
            Unit unit = logic.GetAnyCharacter(unitId);

            if (unit == null)
            {
                Activate(position);
            }
            else
            {
                Activate(unitId);
            }
        }

        protected override void Activate(Vector3 position)
        {
            if (CheatSceneHandler.IsVFXDisabled())
            {
                return;
            }

            // A position that already has an entry is skipped, so repeated activation never
            // stacks effects at one position.
            if (instancesForPositions.ContainsKey(position))
            {
                return;
            }

            // The offset moves the spawn point, but the dictionary key stays the un-offset
            // position, which is what Deactivate receives.
            GameObject effectObj = CreateEffect(assetId, position + positionOffset);

            if (!instancesForPositions.ContainsKey(position))
            {
                // A null result from CreateEffect is stored too, so later activations at this
                // position stay blocked until Deactivate removes the entry; UpdateEffect returns
                // at once for null.
                instancesForPositions.Add(position, effectObj);
                UpdateEffect(effectObj);
            }
        }

        protected override void Deactivate(Vector3 pos)
        {
            if (CheatSceneHandler.IsVFXDisabled())
            {
                return;
            }

            // The position must have been activated before, because the indexer throws
            // KeyNotFoundException for an unknown key.
            GameObject obj = instancesForPositions[pos];
            IFadable fadeObj;
            if (obj != null)
            {
                // Objects with an IFadable component are handed to FadeOutBeforeDestroying; all
                // others go straight back to the prefab pool.
                fadeObj = obj.GetComponent<IFadable>();
                if (fadeObj != null)
                {
                    fadeObj.FadeOutBeforeDestroying();
                }
                else
                {
                    SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(obj);
                }
            }
            instancesForPositions.Remove(pos);
        }

        protected override void Activate(int unitId)
        {
            // An existing entry for the unit makes this a no-op, so repeated activations on the
            // same unit do not stack effects.
            if (CheatSceneHandler.IsVFXDisabled() || instancesForUnits.ContainsKey(unitId))
            {
                return;
            }

            BattleLogic logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
            Unit unit = logic.GetAnyCharacter(unitId);

            if (unit == null)
            {
                return;
            }

            // With ownerTeamOnly set, a unit on any team other than LocalTeam gets no effect.
            if (ownerTeamOnly && unit.team != logic.LocalTeam)
            {
                return;
            }

            // This is the spawn point used when no bone is named or the named bone is missing.
            Vector3 spawnPosition = unit.transform.position + positionOffset;

            // With a bone, the bone's world coordinates are added to the unit's position, with x
            // mirrored for left-facing units, and then positionOffset is added. Example: a unit at
            // (10, 0, 0) facing left, a bone at (0.5, 1.2) and a zero offset give (9.5, 1.2, 0).
            if (!string.IsNullOrEmpty(boneName))
            {
                // If we have a bone then use it for positioning
                Spine.Bone bone = unit.animationHandler.skeletonAnimation.skeleton.FindBone(boneName);

                if (bone == null)
                {
                    Debug.LogWarning(unit.name + " has no 'Projectile' bone!");
                }
                else
                {
                    spawnPosition = unit.transform.position;
                    spawnPosition.x += CheckAndFlipByDirection(bone.worldX, unit);
                    spawnPosition.y += bone.worldY;
                    spawnPosition += positionOffset;
                }
            }

            GameObject effectObj = CreateEffect(assetId, spawnPosition);

            if (effectObj != null)
            {
                // Passing true keeps the computed world position while making the effect follow
                // the unit as it moves.
                effectObj.transform.SetParent(unit.transform, true);
                // The entry is stored only when spawning succeeded, so a failed spawn leaves the
                // unit open to a later attempt.
                instancesForUnits[unit.id] = effectObj;
                UpdateEffect(effectObj);
            }
        }

        protected override void Deactivate(int unitId)
        {
            if (CheatSceneHandler.IsVFXDisabled())
            {
                return;
            }

            GameObject obj = null;

            // For an unknown id, TryGetValue leaves obj null; the Remove below then returns false
            // and changes nothing.
            instancesForUnits.TryGetValue(unitId, out obj);

            if (obj != null)
            {
                // Unlike the position path, unit effects are reclaimed at once, with no check for
                // IFadable.
                SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Reclaim(obj);
            }

            instancesForUnits.Remove(unitId);
        }

        /// <summary>
        /// Lists the effect's asset id and sound bank name for preloading, and leaves the pair's
        /// second list at its default.
        /// </summary>
        public override Pair<List<string>, List<CardConfig>> GetRequiredIngameAssets()
        {
            Pair<List<string>, List<CardConfig>> bundlePair = default(Pair<List<string>, List<CardConfig>>);

            bundlePair.first = new List<string>();
            bundlePair.first.Add(assetId);
            bundlePair.first.Add(soundBankName);

            return bundlePair;
        }

        public GameObject CreateEffect(string assetId, Vector3 position)
        {
            // The cast team and caster id come from the effect's named values, falling back to 0
            // and -1 when absent.
            Team teamCast = (Team)NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CastTeam, 0);
            Unit casterUnit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetAnyCharacter(NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CasterId, -1));
            AssetConfig assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetId);
            // An effect cast by a team other than the local player's uses a mirrored prefab when
            // one exists.
            bool teamIsNotLocal = teamCast != SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalPlayer.Team;
            string prefabToUse = null;

            if (assetConfig == null)
            {
                Debug.LogError("Could not find asset: " + assetId + " from bundled assets");
                return null;
            }

            AssetConfig flippedConfig = null;

            // Example: for an asset config named "Spark" cast by the other team, "SparkFlipped" is
            // tried first. If no config has that name, the code falls back to "Spark", which is
            // also what local casts use.
            if (teamIsNotLocal)
            {
                prefabToUse = assetConfig.Name + "Flipped";
                flippedConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(prefabToUse);
            }

            if (flippedConfig == null)
            {
                prefabToUse = assetConfig.Name;
                flippedConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(prefabToUse);
            }

            // If both lookups fail, the spawn ends with an error log and a null result.
            if (flippedConfig == null)
            {
                Debug.LogError("Could not find prefab for: " + assetConfig.Name + " from bundled assets");
                return null;
            }

            GameObject effectObj = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn(flippedConfig.Name, position);

            // A prefab without "Flipped" in its name is turned 180 degrees about its up axis when
            // the caster faces left, so it points the caster's way; a Flipped prefab is used as it
            // is.
            if (flippedConfig.Name.Contains("Flipped") == false && casterUnit != null && casterUnit.direction == Direction.Left)
            {
                effectObj.transform.Rotate(effectObj.transform.up, 180);
            }

            // Refreshes scale's constants from this cast's named values before evaluating it, so
            // each spawn uses current data.
            UpdateConstants(scale, data.namedValues);
            float scaleFactorCache = (float)scale.EvaluateFloat();
            effectObj.transform.localScale = Vector3.one * scaleFactorCache;

            // ScaleParticles is added only when the factor differs from 1 by more than 0.0001. For
            // example, 1.00005 leaves the particles untouched, while 2 adds the component and
            // calls UpdateScale.
            if (Mathf.Abs(scaleFactorCache - 1f) > 0.0001f)
            {
                ScaleParticles scaler = effectObj.GetOrAddComponent<ScaleParticles>();
                scaler.UpdateScale();
            }

            // A configured sound event is posted on the new object, not on the unit.
            if (!string.IsNullOrEmpty(soundEvent))
            {
                DragonFireSound.PostEvent(soundEvent, effectObj);
            }

            return effectObj;
        }

        /// <summary>
        /// Applies per-asset placement and targeting after spawning, chosen by assetId. Any asset
        /// not listed here keeps the position CreateEffect gave it.
        /// </summary>
        private void UpdateEffect(GameObject effectObj)
        {
            if (effectObj == null)
            {
                return;
            }

            BattleLogic logic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
            // The caster comes from CasterId. When that unit cannot be found, the hero of the cast
            // team is used instead, so the cases below can still anchor to a unit.
            Unit sourceUnit = logic.GetAnyCharacter(NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CasterId, -1));

            if (sourceUnit == null)
            {
                Team team = (Team)NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CastTeam, 0);
                sourceUnit = logic.GetPlayerForTeam(team).Hero;
            }

            switch (assetId)
            {
                // Hack for Lizzy's Power so that it knows where to Zap correctly. NOTE: Don't use this hack for any other powers!
                case "VoodooSpellOncePowerFX":
                    if (sourceUnit != null)
                    {
                        TargetSetter targetSetter1 = effectObj.GetComponent<TargetSetter>();
                        Vector3 verticalOffset1 = new Vector3(0f, sourceUnit.spawnHeight / 2f, 0f);
                        targetSetter1.SetTargetPosition(sourceUnit.visualRoot.transform.position + verticalOffset1);
                    }
                    break;
                // Hack for Mac's and Dr. Ludwig's power so that it knows where to Zap correctly. NOTE: Don't use this hack for any other powers!
                case "lightningBoltOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // The effect's spawn point is passed to Zap on a second pooled object
                        // placed at the caster's Projectile bone. That second object is not stored
                        // in either dictionary.
                        Vector3 sourcePos = effectObj.transform.position;
                        Vector3 endPos = sourceUnit.visualRoot.transform.position;
                        Spine.Bone endBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");

                        if (endBone != null)
                        {
                            endPos.x += endBone.WorldX;
                            endPos.y += endBone.WorldY;
                        }

                        GameObject effectObj2 = SingletonMonoBehaviour<BattleField>.Instance.prefabPool.Spawn("LightningBoltProjectileFX");
                        effectObj2.transform.position = endPos;

                        ZapBeam zapBeam = effectObj2.GetOrAddComponent<ZapBeam>();
                        zapBeam.Zap(sourcePos);
                    }
                    break;
                case "KennyFanDebuffBeamTargetOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // The effect itself moves to the caster's Hair bone, and Zap receives the
                        // position it was spawned at.
                        Vector3 sourcePos = effectObj.transform.position;
                        Vector3 endPos = sourceUnit.visualRoot.transform.position;
                        Spine.Bone endBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Hair");

                        if (endBone != null)
                        {
                            endPos.x += endBone.WorldX;
                            endPos.y += endBone.WorldY;
                        }

                        effectObj.transform.position = endPos;

                        ZapBeam zapBeam = effectObj.GetOrAddComponent<ZapBeam>();
                        zapBeam.Zap(sourcePos);
                    }
                    break;
                case "DebuffBeamTargetOncePowerFX":
                case "TransformBeamTargetOncePowerFX":
                case "FreezeBeamTargetOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // This follows the same pattern with the Projectile bone: the spawn point
                        // is remembered, the effect moves onto the caster, and Zap receives the
                        // old position.
                        Vector3 sourcePos = effectObj.transform.position;
                        Vector3 endPos = sourceUnit.visualRoot.transform.position;
                        Spine.Bone endBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");

                        if (endBone != null)
                        {
                            endPos.x += endBone.WorldX;
                            endPos.y += endBone.WorldY;
                        }
                        effectObj.transform.position = endPos;

                        ZapBeam zapBeam = effectObj.GetOrAddComponent<ZapBeam>();
                        zapBeam.Zap(sourcePos);
                    }
                    break;
                case "AssassinAttackOncePowerFX":
                case "AssassinStabAttackOncePowerFX":
                case "AssassinImpactAttackOncePowerFX":
                    AssassinAttackVFX attackVisual = effectObj.GetComponent<AssassinAttackVFX>();
                    attackVisual.AttackVisual(sourceUnit);
                    break;
                case "FireBallOncePowerFX":
                    // The target is the unit whose id is stored in the caster's KillerId property.
                    // The effect starts at the caster's Head bone, and the projectile is cast only
                    // if that target still exists.
                    int targetUnitId = sourceUnit.GetPropertyValue<int>(Unit.Property.KillerId);
                    Vector3 startPos = sourceUnit.visualRoot.transform.position;
                    Spine.Bone startBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Head");
                    if (startBone != null)
                    {
                        startPos.x += startBone.WorldX;
                        startPos.y += startBone.WorldY;
                    }
                    effectObj.transform.position = startPos;

                    Unit targetUnit = logic.GetAnyCharacter(targetUnitId);
                    if (targetUnit != null)
                    {
                        ProjectilePowerFx projectile1 = effectObj.GetOrAddComponent<ProjectilePowerFx>();
                        projectile1.CastProjectile(targetUnit, 0.25f, 0.5f, 50f, true);
                    }
                    break;
                case "GlowOncePowerFX":
                    // Only the Head bone's x is added, so the glow sits at the head's horizontal
                    // position but at the visual root's height.
                    Vector3 startPos1 = sourceUnit.visualRoot.transform.position;
                    Spine.Bone startBone1 = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Head");

                    if (startBone1 != null)
                    {
                        startPos1.x += startBone1.WorldX;
                    }

                    effectObj.transform.position = startPos1;
                    break;
                case "ManaGainOncePowerFX":
                    // Anchors to the cast team's hero, overriding the caster found above.
                    Team ownerTeam = (Team)NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CastTeam, 0);
                    sourceUnit = logic.GetPlayerForTeam(ownerTeam).Hero;
                    Vector3 startPos2 = sourceUnit.visualRoot.transform.position;
                    Spine.Bone startBone2 = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");
                    if (startBone2 != null)
                    {
                        startPos2.x += startBone2.WorldX;
                        startPos2.y += startBone2.WorldY;
                    }

                    ManaStaffMysTotPowerFX manaGain = effectObj.GetComponent<ManaStaffMysTotPowerFX>();
                    if (manaGain != null)
                    {
                        manaGain.MoveLightningBeamToBattery(startPos2);
                    }
                    break;
                case "PoisonSpellProjectilePowerFX":
                case "TNT_CasterFireBallPowerFX":
                    if (sourceUnit != null)
                    {
                        ProjectilePowerFx projectile2 = effectObj.GetComponent<ProjectilePowerFx>();
                        // The trail is switched off while the effect jumps to the caster's
                        // configured bone. It is switched back on before the projectile is cast
                        // toward the original spawn point.
                        projectile2.trailEffect.SetActive(false);
                        Vector3 pos1 = effectObj.transform.position;
                        Vector3 pos2 = sourceUnit.visualRoot.transform.position;
                        Spine.Bone spineBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone(boneName);

                        if (spineBone != null)
                        {
                            pos2.x += spineBone.worldX;
                            pos2.y += spineBone.WorldY;
                        }
                        effectObj.transform.position = pos2;
                        projectile2.trailEffect.SetActive(true);
                        projectile2.CastProjectile(pos1, 0f, 20f);
                    }
                    break;
                // Hack for Tim's Power to play the second's team's winning animations along with your own one
                case "TimmySciOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // The target is the unit chosen for the caster's SwitchTeamEffect
                        // selection. The effect tracks that unit with a Head bone offset and is
                        // attached to the caster's boneName bone.
                        Selectable? eff = sourceUnit.chargedPower.GetPowerSelected<SwitchTeamEffect>(sourceUnit);
                        if (eff != null)
                        {
                            int selectedId = eff.Value.unitId;
                            Unit characterUnit = GetCharacter(selectedId);
                            if (characterUnit != null)
                            {
                                TargetSetter targetSetter = effectObj.GetComponent<TargetSetter>();
                                Spine.Bone spineBone = characterUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Head");
                                Vector3 offset = new Vector3();
                                if (spineBone != null)
                                {
                                    offset.x += spineBone.WorldX;
                                    offset.y += spineBone.WorldY;
                                }
                                targetSetter.SetTargetTransform(characterUnit.transform, offset);
                            }
                        }
                        AttachToBone attachToBone = effectObj.GetComponent<AttachToBone>();
                        if (attachToBone != null)
                        {
                            attachToBone.AttachToUnitBone(sourceUnit, boneName);
                        }
                    }
                    break;
                case "LaserBeamTargetOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // Targets the caster's own transform, offset by its Projectile bone.
                        TargetSetter targetSetter = effectObj.GetComponent<TargetSetter>();
                        Spine.Bone spineBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Projectile");
                        Vector3 offset = new Vector3();
                        if (spineBone != null)
                        {
                            offset.x += spineBone.WorldX;
                            offset.y += spineBone.WorldY;
                        }
                        targetSetter.SetTargetTransform(sourceUnit.transform, offset);
                    }
                    break;
                // Hack for Specific Effects of two units to attatch to their visual root instead of their visual parent
                case "RoombaOncePowerFX":
                case "JimmyAdvOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // GetOrAddComponent adds any missing component, so these prefabs get
                        // targeting and bone attachment even if they lack those components.
                        TargetSetter targetSetter = effectObj.GetOrAddComponent<TargetSetter>();
                        targetSetter.SetTargetTransform(sourceUnit.visualRoot.transform);
                        AttachToBone attachToBone = effectObj.GetOrAddComponent<AttachToBone>();
                        if (attachToBone != null)
                        {
                            // Use bone if needed
                            attachToBone.AttachToUnitBone(sourceUnit, boneName);
                        }
                    }
                    break;
                // Hack for Elephant ::: The smoke signal Power is not anymore in Target. But instead in Source
                case "SmokeSignalOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // Make Power on the unit itself (Centrally positioned)
                        Vector3 newPosition = sourceUnit.visualRoot.transform.position;
                        Spine.Bone spineBone = sourceUnit.animationHandler.skeletonAnimation.skeleton.FindBone("Body");
                        if (spineBone != null)
                        {
                            newPosition.x += spineBone.WorldX;
                            newPosition.y += spineBone.WorldY;
                        }
                        effectObj.transform.position = newPosition;
                    }
                    break;
                // Hack for Clyde's projectile's normal trail to follow the facehugger projectile
                case "ClydeSciPoisonTrailOncePowerFX":
                    // Searches the whole scene and parents the effect to the first projectile with
                    // either listed asset id. If none matches, the effect stays where it spawned.
                    Projectile[] projectiles = UnityEngine.Object.FindObjectsOfType<Projectile>();
                    foreach (Projectile proj in projectiles)
                    {
                        if (proj.config.assetId == "FacehuggerProj" || proj.config.assetId == "WatershotProj")
                        {
                            effectObj.transform.SetParent(proj.transform, false);
							break;
                        }
                    }
                    break;
                // Hack for Luchador's power to follow the rocket as well.
                case "PowergloveRocketLoopPowerFX":
                    Projectile[] powerProjectiles = UnityEngine.Object.FindObjectsOfType<Projectile>();
                    foreach (Projectile proj in powerProjectiles)
                    {
                        if (proj.config.assetId == "PowergloveProj")
                        {
                            effectObj.transform.SetParent(proj.transform, false);
                            // Local position is zeroed after parenting so the effect sits exactly
                            // on the projectile.
                            effectObj.transform.localPosition = Vector3.zero;
                            break;
                        }
                    }
                    break;
                // BUTTERS
                case "ButtersFanOncePowerFX":
                    // The target comes from the NearestFriendlyUnitId named value, which defaults
                    // to 0.
                    int targetUnitId2 = NamedValues.GetNamedValueValue(data.namedValues, NamedValues.NearestFriendlyUnitId, 0);
                    Unit targetUnit2 = logic.GetAnyCharacter(targetUnitId2);
                    if (targetUnit2 != null)
                    {
                        TargetSetter powerFx = effectObj.GetComponent<TargetSetter>();
                        powerFx.SetTargetTransform(targetUnit2.transform);
                    }
                    break;
                case "KillOncePowerFX":
                    if (sourceUnit != null)
                    {
                        // The attack visual is drawn toward a point 1.125 units above the caster's
                        // position.
                        effectObj.GetComponentInChildren<LightningVFX>().DoDrawAttackVisual(sourceUnit.transform.position + new Vector3(0f, 1.125f, 0f));
                    }
                    break;
                // Hack because mana staff's battery is on a bone which is on the back of the player portrait... 
                case "ManaStaffMysTotPowerFX":
                    ManaStaffMysTotPowerFX manaLightning = effectObj.GetComponent<ManaStaffMysTotPowerFX>();
                    if (manaLightning != null)
                    {
                        // Passes the effect's own spawn position to MoveLightningBeamToBattery.
                        manaLightning.MoveLightningBeamToBattery(effectObj.transform.position);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors a horizontal bone offset for units facing left; units facing any other way keep
        /// the value unchanged.
        /// </summary>
        private float CheckAndFlipByDirection(float value, Unit unit)
        {
            if (unit.GetDirection() == Direction.Left)
            {
                return -value;
            }

            return value;
        }
    }
}
