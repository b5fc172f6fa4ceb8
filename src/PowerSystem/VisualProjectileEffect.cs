/*
 * Fires a configured projectile from the caster through the battle logic, toward either a world
 * position or a target unit. The ProjectileConfig is built once in the constructor. Validate lets
 * the power be used only when a simulated selection exists for this effect type.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class VisualProjectileEffect : Effect, IPowerValidate
    {
        private ProjectileConfig projectileConfig;

        public VisualProjectileEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> paramsConfig = config["Params"].AsDictionary;

            string assetId = JSONUtils.ParseString("AssetId", paramsConfig);
            string projectileId = JSONUtils.ParseString("ProjectileId", paramsConfig);

            // Velocity is evaluated once here, with a default of "0", so later changes to its
            // inputs do not alter the stored config.
            Expression velocity = JSONUtils.ParseExpression("Velocity", paramsConfig, "0");

            projectileConfig = new ProjectileConfig(projectileId, assetId, (float)velocity.EvaluateFloat(), paramsConfig, true);
        }

        protected override void Activate(Vector3 position)
        {
            int sourceUnitId = NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CasterId, -1);
            Unit sourceUnit = GetCharacter(sourceUnitId);

            // A position cast needs the caster: if none is found, nothing is fired. The target
            // unit argument is null.
            if (sourceUnit != null)
            {
                logic.AddProjectile(sourceUnit, (Unit)null, sourceUnit.GetProjectileStartWorldPosition(),
                    position, projectileConfig, 0, AOEAttackType.No, 0, 0f);
            }
        }

        protected override void Activate(int unitId)
        {
            Unit targetUnit = GetCharacter(unitId);

            // Both the target and the caster must resolve. The projectile flies from the caster's
            // projectile start point to the target's position.
            if (targetUnit == null)
            {
                return;
            }

            int sourceUnitId = NamedValues.GetNamedValueValue(data.namedValues, NamedValues.CasterId, -1);
            Unit sourceUnit = logic.GetAnyCharacter(sourceUnitId);

            if (sourceUnit != null)
            {
                logic.AddProjectile(sourceUnit, targetUnit, sourceUnit.GetProjectileStartWorldPosition(),
                    targetUnit.position, projectileConfig, 0, AOEAttackType.No, 0, 0f);
            }
        }

        public override Pair<List<string>, List<CardConfig>> GetRequiredIngameAssets()
        {
            Pair<List<string>, List<CardConfig>> bundlePair = default(Pair<List<string>, List<CardConfig>>);

            bundlePair.first = new List<string>();
            bundlePair.first.Add(projectileConfig.assetId);
            bundlePair.first.Add(projectileConfig.soundBankName);

            return bundlePair;
        }

        /// <summary>
        /// Returns true only if some simulated selection matches this effect's type and holds at
        /// least one entry.
        /// </summary>
        public bool Validate(SimulatedSelections sim)
        {
            return PowerValidatorUtility.ValidateMustHaveIncomingSelection(this, sim);
        }
    }
}
