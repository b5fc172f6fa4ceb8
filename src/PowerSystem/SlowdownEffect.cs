/*
 * Slows units through a single speed multiplier per unit, shared by every SlowdownEffect instance
 * active in the current battle. Each instance stores its evaluated value under its own instance id
 * in a static per-unit map. The unit's shared multiplier is then set to the smallest stored value,
 * capped at 1, and a sound parameter follows it. Deactivation deletes this instance's value,
 * recomputes, and unregisters the multiplier once no values remain. The static map is recreated
 * whenever an effect is constructed while the battle field reports a new battle id.
 */
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class SlowdownEffect : Effect
	{
		private Expression multiplier;
		private CardStatConfigFormula multiplierVariable;
        private bool hideIcon;

        /// <summary>
        /// Taken from a static counter that is never reset, so ids stay distinct across battles.
        /// </summary>
        private int instanceId;
        private static int instanceIdCounter = 0;
        private static int battleId = -1;

        // unit id x data of that unit
        private static Dictionary<int, UnitSlowdownData> activeSlowdownsForUnit;

        /// <summary>
        /// sm is the handle returned by AddMultiplier, and smInited tells whether that handle is
        /// currently registered on the unit.
        /// </summary>
        private class UnitSlowdownData
        {
            public SpeedMultiplier sm;
            public bool smInited;
            public Dictionary<int, float> multiplierFromInstanceId;
        }

        public SlowdownEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
            : base(config, data, owner)
        {
            Dictionary<string, fsData> prms = config["Params"].AsDictionary;

            multiplier = JSONUtils.ParseExpression("SpeedMultiplier", prms, "0");
            multiplierVariable = CardStatConfigFormula.parse("SpeedMultiplier", prms, this);
            hideIcon = JSONUtils.ParseBool("HideIcon", prms, false);

            instanceId = instanceIdCounter++;
            if (BattleField.Instance != null && BattleField.battleId != battleId)
            {
                activeSlowdownsForUnit = new Dictionary<int, UnitSlowdownData>();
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

            if (!activeSlowdownsForUnit.ContainsKey(unitId))
            {
                UnitSlowdownData usd = new UnitSlowdownData();
                usd.multiplierFromInstanceId = new Dictionary<int, float>();
                usd.smInited = false;
                activeSlowdownsForUnit.Add(unitId, usd);
            }

			float value = multiplier.EvaluateFloat();
            // Assigned by key, so reactivating the same instance on a unit replaces its value
            // rather than adding another.
            activeSlowdownsForUnit[unitId].multiplierFromInstanceId[instanceId] = value;

            UpdateSlowdownMultiplier(character);

            if (!hideIcon)
            {
                character.iconContainer.AddIcon("SlowdownIconEffect", this);
            }
        }

        private void UpdateSlowdownMultiplier(Unit u)
        {
            // Starting at 1 means values above 1 never speed the unit up: stored values 0.5 and
            // 0.8 give 0.5, and a lone 1.2 gives 1.
            float minValue = 1f;

            if (activeSlowdownsForUnit.ContainsKey(u.id))
            {
                UnitSlowdownData usd = activeSlowdownsForUnit[u.id];
                if (!usd.smInited)
                {
                    // The multiplier is registered once at a neutral 1 and only modified
                    // afterwards, until Deactivate removes it.
                    usd.sm = u.speedMultiplier.AddMultiplier(1f);
                    usd.smInited = true;
                }

                if (usd.multiplierFromInstanceId != null)
                {
                    foreach (var pair in usd.multiplierFromInstanceId)
                    {
                        // smallest wins
                        if (pair.Value < minValue)
                        {
                            minValue = pair.Value;
                        }
                    }
                }
                u.speedMultiplier.ModifyMultiplier(usd.sm, minValue);

                float rtpcVal = SingletonScriptableObject<SoundSettings>.Instance.unitSpeedUpCurve.Evaluate(minValue);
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

            if (activeSlowdownsForUnit.ContainsKey(unitId))
            {
                UnitSlowdownData usd = activeSlowdownsForUnit[unitId];
                // The count is taken before removal. UpdateSlowdownMultiplier runs first, so with
                // no values left it resets the multiplier to 1. The multiplier is then
                // unregistered and smInited cleared, so a later activation registers a new one.
                int removals = usd.multiplierFromInstanceId.Count;
                usd.multiplierFromInstanceId.Remove(instanceId);
                this.UpdateSlowdownMultiplier(character);
                if (removals > 0 && usd.multiplierFromInstanceId.Count == 0)
                {
                    character.speedMultiplier.RemoveMultiplier(usd.sm);
                    usd.smInited = false;
                }
            }

            if (!hideIcon)
            {
                character.iconContainer.RemoveIcon("SlowdownIconEffect", this);
            }
        }

		public override void GetPowerStats(CardStatConfigs cardVariables)
		{
			base.GetPowerStats(cardVariables);
			cardVariables.Add(multiplierVariable);
		}
	}
}
