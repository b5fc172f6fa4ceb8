/*
 * Tracks one activation of a power: its id, its named values, its selection state and a per-node
 * cache of ActiveEffectData keyed by each node's index inside the power. ActivatePower marks the
 * activation as activated and stamps the time that timeSinceActivation measures from. Effect data
 * is either created on first request or installed from outside through AddActiveEffectData.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class ActivePowerData
    {
        private Dictionary<int, ActiveEffectData> activeEffects { get; set; }
        public int id;
        public Dictionary<string, object> namedValues;
        public float activationTime {get; private set;}
        public Selection selectionBeforeLoop;
        public int loopIterationCounter;
        public Power power;
        public SimulatedSelections simulatedSelection;
        public bool processed;
        public bool activated { get; private set; }
        public PowerVisualization visualization;

        public ActivePowerData(
            int id, 
            Power power,
            Dictionary<string, object> namedValues)
        {
            this.id = id;
            this.namedValues = namedValues;
            this.power = power;
            
            this.activated = false;            
            this.activeEffects = new Dictionary<int, ActiveEffectData>();
        }

        public void ActivatePower()
        {
            
            // Before this runs, activationTime is 0, so timeSinceActivation returns Time.time
            // itself.
            this.activationTime = UnityEngine.Time.time;
            this.activated = true;
        }

        public bool requestNewSelection
        {
            get
            {
                // A fresh selection is requested every time for area-of-effect powers, and for
                // other powers only while no simulated selection exists.
                return isAOE || this.simulatedSelection == null;
            }
        }

        public bool isAOE
        {
            get
            {
                return (this.simulatedSelection != null) && this.simulatedSelection.isAOE;
            }
        }

        public bool isAura
        {
            get
            {
                return (this.simulatedSelection != null) && this.simulatedSelection.isAura;
            }
        }

        public ActiveEffectData GetActiveEffectData(Node node)
        {
            ActiveEffectData data = null;            
            // A missing key leaves data null, so the node's instance is created once and cached;
            // an entry stored as null is returned as null.
            if (!this.activeEffects.TryGetValue(node.indexInsidePower, out data) && data == null)
            {
                data = (node as EffectNode).CreateInstance();                
                this.activeEffects[node.indexInsidePower] = data;
            }            

            return data;
        }

        public void AddActiveEffectData(int nodeIndex, ActiveEffectData data)
        {
            // Overwrites any entry already cached for that index, including one created by
            // GetActiveEffectData.
            this.activeEffects[nodeIndex] = data;
        }

        public float timeSinceActivation
        {
            get
            {
                return UnityEngine.Time.time - this.activationTime;
            }
        }
    }
}
