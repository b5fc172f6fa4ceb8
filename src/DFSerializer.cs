/*
 * Packs unit state into compact integers. Flags and small enums go into bits of a short, and three
 * floats go into 21-bit fields of a long, each stored as a sign bit plus the absolute value scaled
 * by a power of ten and truncated. Each Compress method has matching Decompress methods that read
 * the same bit positions, so both sides must change together.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class DFSerializer
    {
        const int VectorPrecision = 5;
        const int LastFrameTimeDeltaPrecision = 5;
        const int SpeedMultiplierPrecision = 4;
        const int ChargedPowerChargePrecision = 5;

        #region COMPRESSION
        /// <summary>
        /// Bit 0 holds active, bits 1–2 direction, bits 3–4 team, bit 5 mind control and bits 6–10
        /// state. Direction and team must fit in 0–3 and state in 0–31, or they run into the next
        /// field. For example, active with direction 2, team 1 and state 3 gives 1 + 4 + 8 + 192 =
        /// 205.
        /// </summary>
        public static short CompressUnitData(bool active, Direction direction, Team team, bool mindControlled, Unit.State state)
        {
            int data = 0x0;

            data = data | (active ? 1 << 0 : 0);
            data = data | ((byte)direction << 1);
            data = data | ((byte)team << 3);
            data = data | ((mindControlled ? 1 : 0) << 5);
            data = data | ((byte)state << 6);

            return ((short)data);
        }


        public static bool DecompressUnitDataIsActive(short data)
        {
            return ((data & (1 << 0)) == (1 << 0));
        }

        public static Direction DecompressUnitDataDirection(short data)
        {
            return ((Direction)((data >> 1) & 3));
        }

        public static Team DecompressUnitDataTeam(short data)
        {
            return ((Team)((data >> 3) & 3));
        }

        public static bool DecompressUnitDataMindControlled(short data)
        {
            return ((data >> 5) & (1 << 0)) == (1 << 0);
        }

        public static Unit.State DecompressUnitDataState(short data)
        {
            return ((Unit.State)((byte)((data >> 6) & 31)));
        }

        /// <summary>
        /// The three fields start at bits 0, 21 and 42, and each is read back with the 21-bit mask
        /// 2097151.
        /// </summary>
        public static long CompressUnitDataFloats(float lastFrameTimeDelta, float speedMultiplier, float chargedPowerCharge)
        {
            long data = 0x0L;

            data = data | MaskValue(lastFrameTimeDelta, LastFrameTimeDeltaPrecision);
            data = data | (MaskValue(speedMultiplier, SpeedMultiplierPrecision) << 21);
            data = data | (MaskValue(chargedPowerCharge, ChargedPowerChargePrecision) << 42);

            return data;
        }

        public static float DecompressLastFrameTimeDelta(long data)
        {
            return UnMaskValue((data & 2097151L), LastFrameTimeDeltaPrecision);
        }

        public static float DecompressSpeedMultiplier(long data)
        {
            return UnMaskValue(((data >> 21) & 2097151L), SpeedMultiplierPrecision);
        }

        public static float DecompressChargedPowerCharge(long data)
        {
            return UnMaskValue(((data >> 42) & 2097151L), ChargedPowerChargePrecision);
        }

        public static long CompresVector(Vector3 data)
        {
            long comp = 0x0L;
            comp = comp | MaskValue(data.x, VectorPrecision);
            comp = comp | (MaskValue(data.y, VectorPrecision) << 21);
            comp = comp | (MaskValue(data.z, VectorPrecision) << 42);

            return comp;
        }

        public static Vector3 DecompresVector(long data)
        {
            Vector3 result = Vector3.zero;

            result.x = UnMaskValue((data & 2097151L), VectorPrecision);
            result.y = UnMaskValue(((data >> 21) & 2097151L), VectorPrecision);
            result.z = UnMaskValue(((data >> 42) & 2097151L), VectorPrecision);

            return result;
        }

        /// <summary>
        /// Bit 20 is the sign, and bits 0–19 hold |value| × 10^decimalCount truncated. The
        /// magnitude must stay under 2^20, which limits |value| to below 10.48576 at 5 decimals and
        /// below 104.8576 at 4. For example, -1.25 at 5 decimals gives 125000 | 1048576 = 1173576.
        /// </summary>
        public static long MaskValue(float value, int decimalCount)
        {
            long isNegativeBit = value < 0.0 ? (1 << 20) : 0;
            return isNegativeBit | (long)(Mathf.Abs(value) * Mathf.Pow(10, decimalCount));
        }

        public static float UnMaskValue(long value, int decimalCount)
        {
            // The low 20 bits are divided by the scale and bit 20 restores the sign, so 1173576
            // decodes to 125000 / 100000 = 1.25, negated to -1.25.
            float result = (float)(value & 1048575L) / Mathf.Pow(10, decimalCount);
            return (value & 1048576L) != (1 << 20) ? result : -result;
        }
        #endregion
    }
}
