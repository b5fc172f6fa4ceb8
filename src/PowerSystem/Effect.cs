using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    /// <summary>
    /// Base of the effects an EffectNode creates by its "Type". Activation hands each target of the
    /// selection to the overload of its kind: units, positions or teams. An effect with end
    /// triggers stays active until the power handler ends it; one without is one-shot.
    /// </summary>
    public abstract class Effect : ICardStatProvider
    {
        public enum Impact
        {
            Neutral,
            Positive,
            Negative
        }

        public Dictionary<string, fsData> config;
        public ActiveEffectData data;
        public EffectNode owner;
        public List<EndTrigger> endTriggers;
        public Impact impact;

        public Effect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner)
        {
            this.config = config;
            this.data = data;
            this.owner = owner;

            if (config.ContainsKey("EffectImpact"))
            {
                // Enum.Parse throws on a name that is not an Impact member.
                impact = (Impact)Enum.Parse(typeof(Impact), JSONUtils.ParseString("EffectImpact", config, null));
            }

            endTriggers = new List<EndTrigger>();
            if (config.ContainsKey("EndTriggers"))
            {
                foreach (var entry in config["EndTriggers"].AsList)
                {
                    endTriggers.Add(new EndTrigger(entry));
                }
            }
        }

        /// <summary>
        /// The impact the AI weighs when it simulates the power.
        /// </summary>
        public virtual Impact impactForAI
        {
            get { return impact; }
        }

        /// <summary>
        /// An effect without end triggers acts once and is not kept by the power handler.
        /// </summary>
        public bool isOneShot
        {
            get { return endTriggers == null || endTriggers.Count == 0; }
        }

        public short uniqueId
        {
            get { return data.uniqueId; }
        }

        public float timeSinceActivation
        {
            get { return data.timeSinceActivation; }
        }

        protected BattleLogic logic
        {
            get { return BattleField.Instance.handler.Logic; }
        }

        protected Unit GetCharacter(int unitId)
        {
            return logic.GetCharacter(unitId);
        }

        public void UpdateConstants(Expression expression)
        {
            if (data != null && data.namedValues != null)
            {
                PowerTools.UpdateConstants(expression, data.namedValues);
            }
        }

        protected void UpdateConstants(Expression expression, Dictionary<string, object> namedValues)
        {
            PowerTools.UpdateConstants(expression, namedValues);
        }

        public EndTrigger[] GetEndTriggersOfType(EndTriggerType type)
        {
            return endTriggers.FindAll(trigger => trigger.type == type).ToArray();
        }

        public virtual void Activate(ActiveEffectData data)
        {
            this.data = data;
            data.activationTime = Time.time;

            if (GetEndTriggersOfType(EndTriggerType.CasterAttacked).Length > 0)
            {
                // The caster's attack count is kept per effect, so the end trigger counts only the
                // attacks made from now on.
                Unit caster = logic.GetAnyCharacter(NamedValues.GetNamedValueValue<int>(data.namedValues, NamedValues.CasterId, -1));
                data.namedValues[NamedValues.AttackCounter + uniqueId] = caster != null ? caster.GetPropertyValue<int>(Unit.Property.AttackCounter) : 0;
            }

            foreach (Selectable target in data.targets)
            {
                switch (target.type)
                {
                    case Selectable.Type.Unit:
                        Activate(target.unitId, target.position);
                        break;
                    case Selectable.Type.Position:
                        Activate(target.position);
                        break;
                    case Selectable.Type.Team:
                        Activate(target.team);
                        break;
                }
            }
        }

        /// <summary>
        /// Deactivates every target; with clearTargets the selection is emptied afterwards.
        /// </summary>
        public void Deactivate(bool clearTargets)
        {
            foreach (Selectable target in data.targets)
            {
                DeactivateTarget(target);
            }

            if (clearTargets)
            {
                data.targets.Clear();
            }
        }

        /// <summary>
        /// Ends the effect on one target and drops it from the selection.
        /// </summary>
        public void Deactivate(Selectable target)
        {
            for (int i = 0; i < data.targets.Count; ++i)
            {
                if (data.targets[i] == target)
                {
                    data.targets.RemoveAt(i);
                    DeactivateTarget(target);
                    return;
                }
            }
        }

        private void DeactivateTarget(Selectable target)
        {
            switch (target.type)
            {
                case Selectable.Type.Unit:
                    Deactivate(target.unitId);
                    break;
                case Selectable.Type.Position:
                    Deactivate(target.position);
                    break;
                case Selectable.Type.Team:
                    Deactivate(target.team);
                    break;
            }
        }

        /// <summary>
        /// Returns true once the effect should end: here, when an ElapsedTimeSinceActivation end
        /// trigger's ElapsedTime has passed.
        /// </summary>
        public virtual bool Tick(float delta)
        {
            foreach (EndTrigger trigger in GetEndTriggersOfType(EndTriggerType.ElapsedTimeSinceActivation))
            {
                Expression time = trigger.GetParameter<Expression>("ElapsedTime");
                if (time == null)
                {
                    continue;
                }
                UpdateConstants(time);
                if (timeSinceActivation >= time.EvaluateFloat())
                {
                    return true;
                }
            }

            return false;
        }

        protected virtual void Activate(int unitId, Vector3 position)
        {
            Activate(unitId);
        }

        protected virtual void Activate(int unitId)
        {
        }

        protected virtual void Activate(Vector3 position)
        {
        }

        protected virtual void Activate(Team team)
        {
        }

        protected virtual void Deactivate(int unitId)
        {
        }

        protected virtual void Deactivate(Vector3 position)
        {
        }

        protected virtual void Deactivate(Team team)
        {
        }

        /// <summary>
        /// Asset names in first and referenced cards in second; either may stay null.
        /// </summary>
        public virtual Pair<List<string>, List<CardConfig>> GetRequiredIngameAssets()
        {
            Pair<List<string>, List<CardConfig>> pair = default(Pair<List<string>, List<CardConfig>>);
            pair.first = new List<string>();
            return pair;
        }

        public virtual void GetPowerStats(CardStatConfigs cardVariables)
        {
            foreach (EndTrigger trigger in endTriggers)
            {
                trigger.GetPowerStats(cardVariables);
            }
        }
    }
}
