/*
 * Speeds units up with the same shared per-unit bookkeeping as a slowdown. Every active
 * SpeedUpEffect instance stores its evaluated value under its own instance id in a static map, and
 * the unit's single multiplier takes the largest value, floored at 1. The AffectsAnimations
 * parameter decides which of the unit's two speed objects is changed. Deactivation deletes this
 * instance's value, recomputes, and unregisters the multiplier once no values remain. The map is
 * recreated when an effect is constructed under a new battle id.
 */
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class SpeedUpEffect : Effect
	{
		private Expression multiplier;
		private CardStatConfigFormula multiplierVariable;
        private bool affectsAnimationSpeed;

        /// <summary>
        /// Taken from a static counter that is never reset, so each instance has its own key in
        /// multiplierFromInstanceId.
        /// </summary>
        private int instanceId;
        private static int instanceIdCounter = 0;
        private static int battleId = -1;
        private bool hideIcon;

        // unit id x data of that unit
        private static Dictionary<int, UnitSpeedUpData> activeSpeedUpsForUnit;

        /// <summary>
        /// sm is the handle from AddMultiplier on the chosen speed object, and smInited tells
        /// whether it is currently registered.
        /// </summary>
        private class UnitSpeedUpData
        {
            public SpeedMultiplier sm;
            public bool smInited;
            public Dictionary<int, float> multiplierFromInstanceId;
        }

        public SpeedUpEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
			: base(config, data, owner)
		{
			Dictionary<string, fsData> prms = config["Params"].AsDictionary;
			
			multiplier = JSONUtils.ParseExpression("SpeedMultiplier", prms, "0");
			multiplierVariable = CardStatConfigFormula.parse("SpeedMultiplier", prms, this);

            affectsAnimationSpeed = JSONUtils.ParseBool("AffectsAnimations", prms, false);
            hideIcon = JSONUtils.ParseBool("HideIcon", prms, false);

            instanceId = instanceIdCounter++;
            if (BattleField.Instance != null && BattleField.battleId != battleId)
            {
                activeSpeedUpsForUnit = new Dictionary<int, UnitSpeedUpData>();
                battleId = BattleField.battleId;
            }
        }
		
		protected override void Activate(int unitId)
		{
		    Unit character = GetCharacter(unitId);
            if (character == null)
            {
                return;
            }
            
            if (!activeSpeedUpsForUnit.ContainsKey(unitId))
            {
                UnitSpeedUpData usd = new UnitSpeedUpData();
                usd.multiplierFromInstanceId = new Dictionary<int, float>();
                usd.smInited = false;
                activeSpeedUpsForUnit.Add(unitId, usd);
            }
            
            float value = multiplier.EvaluateFloat();
            // Assigned by key, so reactivating the same instance replaces its value.
            activeSpeedUpsForUnit[unitId].multiplierFromInstanceId[instanceId] = value;

            UpdateSpeedUpMultiplier(character);
            
            if (!hideIcon)
            {
                character.iconContainer.AddIcon("SlowdownIconEffect", this);
            }
        }

        private void UpdateSpeedUpMultiplier(Unit u)
        {
            // Starting at 1 means values below 1 never slow the unit: stored values 1.5 and 2 give
            // 2, and a lone 0.7 gives 1.
            float maxValue = 1f;

            if (activeSpeedUpsForUnit.ContainsKey(u.id))
            {
                UnitSpeedUpData usd = activeSpeedUpsForUnit[u.id];
                if (!usd.smInited)
                {
                    usd.sm = UnitSpeed(u).AddMultiplier(1f);
                    usd.smInited = true;
                }

                if (usd.multiplierFromInstanceId != null)
                {
                    foreach (var pair in usd.multiplierFromInstanceId)
                    {
                        if (pair.Value > maxValue)
                        {
                            maxValue = pair.Value;
                        }
                    }
                }
                UnitSpeed(u).ModifyMultiplier(usd.sm, maxValue);

                // The chosen multiplier also sets the unit's speed sound parameter through the
                // speed-up curve.
                float rtpcVal = SingletonScriptableObject<SoundSettings>.Instance.unitSpeedUpCurve.Evaluate(maxValue);
                DragonFireSound.SetRTCP(u.CharacterConfig.soundInfo.speed, rtpcVal, u.gameObject);
            }
        }
		
		protected override void Deactivate(int unitId)
		{
            Unit character = GetCharacter(unitId);
            if (character == null)
            {
                return;
            }
            
            if (activeSpeedUpsForUnit.ContainsKey(unitId))
            {
                UnitSpeedUpData usd = activeSpeedUpsForUnit[unitId];
                // The count is taken before removal. The update runs first and resets the
                // multiplier to 1 when no values remain, and only then is the multiplier
                // unregistered.
                int removals = usd.multiplierFromInstanceId.Count;
                usd.multiplierFromInstanceId.Remove(instanceId);
                this.UpdateSpeedUpMultiplier(character);
                if (removals > 0 && usd.multiplierFromInstanceId.Count == 0)
                {
                    UnitSpeed(character).RemoveMultiplier(usd.sm);
                    usd.smInited = false;
                }
            }
            
            if (!hideIcon)
            {
                character.iconContainer.RemoveIcon("SlowdownIconEffect", this);
            }
        }

        /// <summary>
        /// AffectsAnimations true changes speedMultiplier, and false changes
        /// nonAnimationSpeedMultiplier.
        /// </summary>
        private Speed UnitSpeed(Unit u)
        {
            return this.affectsAnimationSpeed ? u.speedMultiplier : u.nonAnimationSpeedMultiplier;
        }

        public override void GetPowerStats(CardStatConfigs cardVariables)
		{
			base.GetPowerStats(cardVariables);
			cardVariables.Add(multiplierVariable);
		}
	}
}
