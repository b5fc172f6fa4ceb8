/*
 * Multiplies the charged-power regeneration rate of a team's equipped weapon while the effect is
 * active. Activate stores the weapon and a unique modifier name, so Deactivate can remove exactly
 * that modifier later.
 */
using System.Collections.Generic;
using FullSerializer;
using System.Linq;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class WeaponPowerChargeRateEffect : Effect
    {
        private const string modIdPrefix = "weaponPowerChargeRateEffect";

        private Expression formula;
        private CardStatConfigFormula changeToVariable;
        private Weapon weapon;
        /// <summary>
        /// The counter is static, so every instance shares it and each activation gets a new name,
        /// such as weaponPowerChargeRateEffect0 and then weaponPowerChargeRateEffect1.
        /// </summary>
        private static int modId = 0;
        private string mod;

        public WeaponPowerChargeRateEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> paramsConfig = config["Params"].AsDictionary;
            formula = JSONUtils.ParseExpression("ChangeTo", paramsConfig, "0");
            changeToVariable = CardStatConfigFormula.parse("SimpleChangeTo", paramsConfig, this);
        }

        protected override void Activate(Team team)
        {
            Player player = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetPlayerForTeam(team);
            if(player == null)
            {
                return;
            }

            List<GearConfig> gears = player.MetaPlayer.ActiveGear;
            if(gears.Count <= 0)
            {
                return;
            }

            // Find returns null when no gear is in the weapon slot; no weapon is then modified.
            weapon = gears.Find(g => g.slot == GearType.Weapon)?.weapon;

            // The modifier text is "*" followed by the formula string; for example, a ChangeTo of
            // 1.5 gives "*1.5".
            if(weapon != null && weapon.specialPower != null)
            {
                mod = modIdPrefix + (modId++);
                weapon.specialPower.chargedPowerRegenRate.AddModifier(new Modifier(mod, "*" + formula.formula));
            }
        }

        /// <summary>
        /// Removes the modifier named in the last Activate. If no weapon was found, the
        /// regeneration rate is left as it is.
        /// </summary>
        protected override void Deactivate(Team team)
        {
            base.Deactivate(team);
            if (weapon != null && weapon.specialPower != null)
            {
                weapon.specialPower.chargedPowerRegenRate.RemoveModifier(mod);
            }
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
        {
            base.GetPowerStats(cardVariables);
            cardVariables.Add(changeToVariable);
        }
    }
}
