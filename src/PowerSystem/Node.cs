/*
 * Base class for each step of a power. Its factory builds the concrete node from the config's Type
 * string and records the node's position and owning power. Types judged to be effects become
 * EffectNode; any other name is resolved by reflection inside this namespace and built through its
 * fsData constructor.
 */
using FullSerializer;
using System;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class Node : ICardStatProvider
    {
        public Node(fsData data)
        {
        }

        public int indexInsidePower { get; private set; }
        public Power power { get; private set; }
        public static Node Create(fsData data, int indexInsidePower, Power power)
        {
            var config = data.AsDictionary;
            var type = config["Type"].AsString;

            if (IsEffectType(type))
            {
                var effectNode = new EffectNode(data);
                effectNode.indexInsidePower = indexInsidePower;
                effectNode.power = power;
                return effectNode;
            }
            else
            {
                // Type.GetType with a namespace-qualified name and no assembly name searches only
                // the calling assembly and the core library, so node classes must live in this
                // assembly.
                var t = Type.GetType("PrivoTro.DragonFire.PowerSystem." + type);

                if(t == null)
                {
                    throw new Exception("Unknown power node type: " + type);
                }

                // The resolved type needs a public constructor taking a single fsData argument.
                var effect = Activator.CreateInstance(t, new object[] { data }) as Node;
                effect.indexInsidePower = indexInsidePower;
                effect.power = power;
                return effect;
            }
        }
        public virtual void GetPowerStats(CardStatConfigs cardVariables)
        {
        }

        protected void UpdateConstants(Expression expression, System.Collections.Generic.Dictionary<string, object> namedValues)
        {
            PowerTools.UpdateConstants(expression, namedValues);
        }

        protected BattleLogic logic
        {
            get { return BattleField.Instance.handler.Logic; }
        }

        private static bool IsEffectType(string type)
        {
            // For example, EffectDamage counts as an effect, while CreateNamedValueEffect or
            // EffectCondition do not and go through reflection.
            return type.Contains("Effect") && !type.Contains("CreateNamedValue") && !type.Contains("Condition");
        }
    }
}
