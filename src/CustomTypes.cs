/*
 * Lets Photon send ActiveEffectData and its nested DeactivateEffectData by registering a
 * serializer and deserializer for each under a one-byte type code. Register must run before either
 * type is sent or received. After that, Photon calls the private methods, which wrap the payload
 * in a MemoryStream and pass the BinaryWriter or BinaryReader to the type's own Serialize or
 * FromBytes, so each type decides its own byte layout.
 */
using UnityEngine;
using System.IO;
using ExitGames.Client.Photon;
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// This class adds ActiveEffectData and DeactivateEffectData as recognized types to Photon.
    /// </summary>
    public static class CustomTypes
    {
        /// <summary>
        /// Guards Register so the two type codes are registered once. It is set only after both
        /// registrations have run.
        /// </summary>
        private static bool haveRegistered = false;

        /// <summary>
        /// Register the custom serialization methods defined in this class, so Photon knows how to send them.
        /// </summary>
        public static void Register()
        {
            // Repeat calls return here, so calling Register from several startup paths is
            // harmless.
            if (haveRegistered)
            {
                return;
            }
            // Photon writes 'A' and 'D' on the wire to identify the type, so both ends of a
            // connection must register the same code for the same type.
            PhotonPeer.RegisterType(typeof(ActiveEffectData), (byte)'A', SerializeActiveEffectData, DeserializeActiveEffectData);
            PhotonPeer.RegisterType(typeof(ActiveEffectData.DeactivateEffectData), (byte)'D', SerializeDeactivateEffectData, DeserializeDeactivateEffectData);

            haveRegistered = true;
        }
        private static object DeserializeActiveEffectData(byte[] bytes)
        {
            MemoryStream m = new MemoryStream(bytes);
            BinaryReader binaryReader = new BinaryReader(m);
            return ActiveEffectData.FromBytes(binaryReader);
        }

        private static byte[] SerializeActiveEffectData(object o)
        {
            // 16 is only the initial capacity. The stream grows as Serialize writes, and ToArray
            // returns just the bytes actually written.
            MemoryStream m = new MemoryStream(16);
            var binaryWriter = new BinaryWriter(m);
            var data = (ActiveEffectData)o;
            data.Serialize(binaryWriter);
            return m.ToArray();
        }

        private static object DeserializeDeactivateEffectData(byte[] bytes)
        {
            MemoryStream m = new MemoryStream(bytes);
            BinaryReader binaryReader = new BinaryReader(m);
            return ActiveEffectData.DeactivateEffectData.FromBytes(binaryReader);
        }

        private static byte[] SerializeDeactivateEffectData(object o)
        {
            MemoryStream m = new MemoryStream(16);
            var binaryWriter = new BinaryWriter(m);
            var data = (ActiveEffectData.DeactivateEffectData)o;
            data.Serialize(binaryWriter);
            return m.ToArray();
        }
    }

}
