/*
 * Holds the per-activation state of one effect node (named values, targets, activation time and a
 * seeded random generator) and a binary format for transferring it. Serialize writes the power's
 * unique id, the node's index inside that power, the activation time, the tagged named values, the
 * targets, the seed and the unique id. FromBytes reads the same fields in the same order, rebuilds
 * the instance through the node and recreates the generator from the transmitted seed.
 * DeactivateEffectData is a small fixed-size message that pairs an effect id with a unit id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PrivoTro.DragonFire.PowerSystem
{
    public class ActiveEffectData
    {
        public struct DeactivateEffectData
        {
            public short effectId;
            public short unitId;

            public static DeactivateEffectData FromBytes(BinaryReader rd)
            {
                // Reads the effect id and then the unit id as two Int16 values (4 bytes), in the
                // order Serialize writes them.
                return new DeactivateEffectData() { effectId = rd.ReadInt16(), unitId = rd.ReadInt16() };
            }

            public void Serialize(BinaryWriter wr)
            {
                wr.Write(effectId);
                wr.Write(unitId);
            }
        }

        public Dictionary<string, object> namedValues;
        public Selection targets;
        public float activationTime;
        public Effect effect;
        public int rngSeed;
        public short uniqueId;
        public System.Random rnd;

        /// <summary>
        /// Counter shared by all instances, so instances created in the same frame get distinct
        /// seeds.
        /// </summary>
        private static int instanceCounter;

        public ActiveEffectData()
        {
            // Example: frame 100 with counter 5 gives seed 105 and advances the counter to 6, so a
            // second instance created in that frame gets 106.
            rngSeed = Time.frameCount + instanceCounter++;
            rnd = new System.Random(rngSeed);
        }

        public ActiveEffectData Clone()
        {           
            // MemberwiseClone shares effect and the rnd instance with the original; only
            // namedValues and targets are copied, and the namedValues entries are shallow copies.
            var clone = (ActiveEffectData)MemberwiseClone();
            clone.namedValues = new Dictionary<string, object>(namedValues);
            clone.targets = new Selection();
            // Clear(targets.type) gives the new selection the source's type before its items are
            // re-added.
            clone.targets.Clear(targets.type);
            foreach(var t in targets)
            {
                clone.targets.Add(t);
            }

            return clone;
        }

        public float timeSinceActivation
        {
            get
            {
                return Time.time - activationTime;
            }
        }

        public static ActiveEffectData FromBytes(BinaryReader rd)
        {
            string powerUID = rd.ReadString();
            int nodeIndex = rd.ReadInt32();

            Power power = Power.GetPower(powerUID);

            Debug.Log("Deserialize effect from: " + powerUID + " index " + nodeIndex);

            // The index is the node's indexInsidePower written by Serialize, and the node must be
            // an EffectNode for the cast.
            EffectNode node = (EffectNode)power.GetIndNode(nodeIndex);
            // CreateInstance supplies the instance, and the streamed activation time, named
            // values, targets, seed and generator then replace its own.
            ActiveEffectData data = node.CreateInstance();
            data.activationTime = rd.ReadSingle();
            int namedValuesCount = rd.ReadInt32();

            data.namedValues = new Dictionary<string, object>();
            for (int ind = 0; ind < namedValuesCount; ind++)
            {
                string key = rd.ReadString();
                byte type = rd.ReadByte();
                // The tags are the ASCII codes of 'f', 'i' and 'V', which Serialize writes for
                // float, int and Vector3 values.
                switch (type)
                {
                    case (byte)'f':
                        data.namedValues[key] = rd.ReadSingle();
                        break;
                    case (byte)'i':
                        data.namedValues[key] = rd.ReadInt32();
                        break;
                    case (byte)'V':
                        Vector3 vec = new Vector3(rd.ReadSingle(), rd.ReadSingle(), rd.ReadSingle());
                        // Vector3 values go through CheckAndFlip both when they are written and
                        // when they are read.
                        data.namedValues[key] = NetworkUnitHandler.CheckAndFlip(vec);
                        break;
                }
            }

            data.targets = new Selection(rd);

            data.rngSeed = rd.ReadInt32();
            // Rebuilding the generator from the sender's seed lets this side draw the same random
            // sequence.
            data.rnd = new System.Random(data.rngSeed);
            data.uniqueId = rd.ReadInt16();

            return data;
        }

        public void Serialize(BinaryWriter wr)
        {
            wr.Write(effect.owner.power.uniqueId);
            wr.Write(effect.owner.indexInsidePower);

            wr.Write(activationTime);

            wr.Write(namedValues.Count);
            foreach (var namedValue in namedValues)
            {
                wr.Write(namedValue.Key);

                if (namedValue.Value.GetType() == typeof(float))
                {
                    wr.Write((byte)'f');
                    wr.Write((float)namedValue.Value);
                }
                else if (namedValue.Value.GetType() == typeof(Vector3))
                {
                    wr.Write((byte)'V');

                    Vector3 vec = NetworkUnitHandler.CheckAndFlip((Vector3)namedValue.Value);
                    wr.Write(vec.x);
                    wr.Write(vec.y);
                    wr.Write(vec.z);
                }
                else if (namedValue.Value.GetType() == typeof(int))
                {
                    wr.Write((byte)'i');
                    wr.Write((int)namedValue.Value);
                }
            }

            targets.Serialize(wr);
            wr.Write(rngSeed);
            wr.Write(uniqueId);
        }
    }
}
