/*
 * A power parsed from config: one trigger plus an ordered list of nodes, at most one of them a
 * loop. Each constructed power with an unused unique id is registered under that id in a static
 * table for later lookup. Validation builds a simulated selection and checks it. It then asks each
 * node or active effect that implements IPowerValidate and stores the selection in the power's
 * active runtime data. Selection lookups read that stored simulated selection back by effect type.
 */
using System.Collections.Generic;
using FullSerializer;
using System;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class Power : ICardStatProvider
    {
        /// <summary>
        /// Shared across all powers. Entries are added in the constructor and never removed here,
        /// and ShallowClone does not register clones.
        /// </summary>
        public static Dictionary<string, Power> powers = new Dictionary<string, Power>();
        public string uniqueId { get; private set; }
        public Loop loopNode { get; private set;}
        public List<Node> nodes { get; private set;}
        public int loopNodeIndex { get; private set;}
        public Dictionary<string, object> powerModifersNamedValues = new Dictionary<string, object>();
        public bool needToFallback;
        public bool hasPowerModifers
        {
            get { return powerModifersNamedValues.Count > 0; }
        }
        public bool enabled = true;
        public TriggerType triggerType { get {
                return trigger.type;
            } }
        public Trigger trigger { get; private set; }
        public bool hasLoop
        {
            get { return loopNode != null; }
        }
        public bool canBeLockedByTechTree
        {
            get {
                return trigger.HasParameter("EnabledByTechTree");
            }
        }
        public bool lockedByTechTree
        {
            get { 
                // A power counts as locked when the tech-tree flag is set to true and the power is
                // still disabled.
                return trigger.HasParameter("EnabledByTechTree") && trigger.GetParameter<bool>("EnabledByTechTree") && !this.enabled;
            }
        }
        public Power(fsData json)
        {
            var config = json.AsDictionary;
            loopNodeIndex = -1;
            var triggerData = (config.ContainsKey("Trigger") && config["Trigger"].IsDictionary) ? config["Trigger"] : null;
            if (triggerData == null)
            {
                throw new Exception("Trigger data not available for a power.");
            }
            trigger = new Trigger(triggerData);

            if (trigger.HasParameter("EnabledByTechTree")) {
                // A true EnabledByTechTree flag starts the power disabled. The FSM check below can
                // also disable it, overriding a false tech-tree flag.
                enabled = !trigger.GetParameter<bool>("EnabledByTechTree");
            } 

            if (trigger.HasParameter("EnabledByFSM") && trigger.GetParameter<bool>("EnabledByFSM")) {
                enabled = false;
            }

            // Nodes is required: a missing key throws from the dictionary indexer.
            var effectEntries = config["Nodes"].AsList;

            uniqueId = JSONUtils.ParseString("UniqueId", config, string.Empty);

            // A missing id only logs an error; the power is still built and registered under the
            // empty string.
            if (uniqueId == string.Empty)
            {
                UnityEngine.Debug.LogError("A power is missing unique id.");
            }

            nodes = new List<Node>();
            int indexInPower = 0;
            foreach (var entry in effectEntries)
            {
                var type = entry.AsDictionary["Type"].AsString;
                // Composite entries expand into several nodes, each taking its own consecutive
                // index, so indexInsidePower matches the node's position in nodes.
                if(CompositeEffect.IsCompositeEffect(type)) {
                    var compositeEffectEntries = CompositeEffect.CreateCompositeEffect(entry);
                    foreach (var compositeEffectEntry in compositeEffectEntries)
                    {
                        AddNode(Node.Create(compositeEffectEntry, indexInPower++, this));
                    }                    
                } else {
                    AddNode(Node.Create(entry, indexInPower++, this));
                }
            }
        
            // A duplicate id logs an error and keeps the earlier power in the table, although this
            // instance is still fully constructed.
            if (powers.ContainsKey(uniqueId))
            {
                UnityEngine.Debug.LogError("Power with " + uniqueId + " already exist");
            }
            else
            {
                powers[uniqueId] = this;
            }
        }
        private void AddNode(Node n)
        {
            nodes.Add(n);

            if (n is Loop)
            {
                if (loopNode != null)
                {
                    throw new Exception("Only one loop allowed per power");
                }
                
                loopNode = n as Loop;
                // loopNodeIndex stays -1 when the power has no loop.
                loopNodeIndex = nodes.Count - 1;
            }            
        }

        public static Power GetPower(string uniqueId)
        {
            // Throws KeyNotFoundException for an unregistered id rather than returning null.
            return powers[uniqueId];
        }

        public Node GetIndNode(int index)
        {
            return nodes[index];
        }

        public Power ShallowClone()
        {
            // MemberwiseClone shares trigger, nodes and loopNode with the original. Only the
            // modifier dictionary is copied, so a clone can change its modifiers independently.
            var clone = (Power)MemberwiseClone();
            clone.powerModifersNamedValues = new Dictionary<string, object>(this.powerModifersNamedValues);
            return clone;
        }

        public void GetPowerStats( CardStatConfigs cardVariables)
        {
            if (trigger != null)
            {
                trigger.GetPowerStats(cardVariables);
            }

            foreach (Node n in nodes)
            {
                n.GetPowerStats(cardVariables);
            }
        }

        public bool Valid(Unit unit, Dictionary<string, object> extraNamedValues = null)
        {
            // The unit's card maps this power to the id of its active runtime data, which the
            // private overload then looks up.
            int activePowerUniqueId = unit.card.GetPowerUniqueId(this);
            var simulatedSelection = BattleField.Instance.handler.Logic.powerHandler.GetSelectionForUnitPower(unit, this, extraNamedValues);
            return Valid(activePowerUniqueId, simulatedSelection);
        }

        public bool Valid(Card card, UnityEngine.Vector3 position, Team team)
        {
            int activePowerUniqueId = card.GetPowerUniqueId(this);
            var simulatedSelection = BattleField.Instance.handler.Logic.powerHandler.GetSelectionForSpell(card, this, position, team);
            return Valid(activePowerUniqueId, simulatedSelection);
        }

        bool Valid(int activePowerId, SimulatedSelections sim)
        {
            var activeData = BattleField.Instance.handler.Logic.powerHandler.GetActivePowerData(activePowerId);

            // The first call seeds the active data with this selection even if it proves invalid.
            // Later calls replace it only when validation passes.
            if (activeData.simulatedSelection == null)
            {
                activeData.simulatedSelection = sim;
            }
            var selectionIsValid = sim.IsValid();
            if (!selectionIsValid)
            {
                return selectionIsValid;
            }

            var validators = new List<IPowerValidate>();
            foreach (var node in nodes)
            {
                if (node is IPowerValidate)
                {
                    validators.Add(node as IPowerValidate);
                }
                else if (node is EffectNode)
                {
                    // Effect nodes contribute through their runtime effect instance in the active
                    // data rather than through the node itself.
                    var data = activeData.GetActiveEffectData(node);
                    if (data.effect is IPowerValidate)
                    {
                        validators.Add(data.effect as IPowerValidate);
                    }
                }
            }
            var valid = true;
            // Validators run in node order and stop at the first failure. With no validators,
            // valid stays true.
            foreach (var v in validators)
            {
                valid = v.Validate(sim);
                if (!valid)
                {
                    break;
                }
            }

            if (valid)
            {
                activeData.simulatedSelection = sim;
            }
            return valid;
        }

        public Selectable? GetPowerSelected<T>(Unit unit, int index = 0) where T : Effect
        {
            var sel = GetPowerSelection<T>(unit);
            // Returns null when no matching selection exists or when index is past its end.
            if (sel != null && sel.Count > index)
            {
                return sel[index];
            }

            return null;
        }

        public Selection GetPowerSelection<T>(Unit unit) where T : Effect
        {
            int activePowerUniqueId = unit.card.GetPowerUniqueId(this);
            var activeData = BattleField.Instance.handler.Logic.powerHandler.GetActivePowerData(activePowerUniqueId);

            if (activeData.simulatedSelection != null)
            {
                foreach (var s in activeData.simulatedSelection.selections)
                {
                    // The first selection whose effect is of type T wins, and a base-class T also
                    // matches its subclasses.
                    if (s.effectForSelection is T)
                    {
                        return s.selection;
                    }
                }
            }

            return null;
        }
    }
}
