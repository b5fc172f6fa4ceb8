/*
 * Holds struct values in memory in transformed form. MemType32 and MemType64 read a value's bits
 * as an unsigned integer, rotate them left and XOR them with a key; the implicit conversion back
 * applies the XOR and then the opposite rotation. Keys come from MemValues, whose constant tables
 * are reordered by Shuffle once at type initialization, and each key struct keeps its delegate for
 * the rest of the run. The stored field is the transformed bits, so values must go through the
 * operators.
 */
using System;
using System.Linq;

namespace PrivoTro.DragonFire.Mem
{
    public static class MemValues
    {
        private static readonly uint[] _uints = { 0x1A2B3C4D, 0x2B3C4D5E, 0x3C4D5E6F, 0x4D5E6F70, 0x5E6F7081 };
        private static readonly ulong[] _ulongs = { 0x1A2B3C4D, 0x2B3C4D5E, 0x3C4D5E6F };
        public static readonly Func<uint>[] uints;
        public static readonly Func<ulong>[] ulongs;

        static MemValues()
        {
            var randUints = _uints.ToList().Shuffle();
            uints = randUints.Select(value => func(value)).ToArray();

            var randUlongs = _ulongs.ToList().Shuffle();
            ulongs = randUlongs.Select(value => func(value)).ToArray();
        }

        /// <summary>
        /// Wraps each constant in a closure so the key structs read it through a delegate call.
        /// </summary>
        private static Func<T> func<T>(T value) { return () => { return value; }; }
    }

    /// <summary>
    /// The key structs hold no data and read a static delegate, so default(K).Value is enough to
    /// fetch the key.
    /// </summary>
    public struct MemKeyUINT1 : MemKey<uint> { public static readonly Func<uint> value = MemValues.uints[0]; public uint Value { get { return value(); } } }
    public struct MemKeyUINT2 : MemKey<uint> { public static readonly Func<uint> value = MemValues.uints[1]; public uint Value { get { return value(); } } }
    public struct MemKeyUINT3 : MemKey<uint> { public static readonly Func<uint> value = MemValues.uints[2]; public uint Value { get { return value(); } } }
    public struct MemKeyULONG1 : MemKey<ulong> { public static readonly Func<ulong> value = MemValues.ulongs[0]; public ulong Value { get { return value(); } } }

    public struct MemType32<T, K> where T : struct where K : struct, MemKey<uint>
    {
        private T value;
        public MemType32(T value) { this.value = value; }

        public static implicit operator T(MemType32<T, K> test)
        {
            var xored = ValueTypeUnion.GetBits<uint, T>(test.value);
            // Zero and the key value itself are passed through unchanged in both directions.
            if (xored == 0 || xored == default(K).Value) return ValueTypeUnion.GetValue<uint, T>(xored);
            // Decoding reverses the encode steps in reverse order: XOR with the key first, then
            // rotate right by 7 (x << 25 | x >> 7 on 32 bits).
            uint x = xored ^ default(K).Value, newValue = x << 25 | x >> 7;
            return ValueTypeUnion.GetValue<uint, T>(newValue);
        }

        public static implicit operator MemType32<T, K>(T value)
        {
            var xored = ValueTypeUnion.GetBits<uint, T>(value);
            if (xored == 0 || xored == default(K).Value) return new MemType32<T, K>(value);
            // Encoding rotates left by 7 and then XORs with the key.
            uint y = xored << 7 | xored >> 25, newValue = y ^ default(K).Value;
            return new MemType32<T, K>(ValueTypeUnion.GetValue<uint, T>(newValue));
        }
    }

    public struct MemType64<T, K> where T : struct where K : struct, MemKey<ulong>
    {
        private T value;
        public MemType64(T value) { this.value = value; }

        public static implicit operator T(MemType64<T, K> test)
        {
            var xored = ValueTypeUnion.GetBits<ulong, T>(test.value);
            if (xored == 0 || xored == default(K).Value) return ValueTypeUnion.GetValue<ulong, T>(xored);
            // The 64-bit form works the same way with a rotation of 14 bits.
            ulong x = xored ^ default(K).Value, newValue = x << 50 | x >> 14;
            return ValueTypeUnion.GetValue<ulong, T>(newValue);
        }

        public static implicit operator MemType64<T, K>(T value)
        {
            var xored = ValueTypeUnion.GetBits<ulong, T>(value);
            if (xored == 0 || xored == default(K).Value) return new MemType64<T, K>(value);
            ulong y = xored << 14 | xored >> 50, newValue = y ^ default(K).Value;
            return new MemType64<T, K>(ValueTypeUnion.GetValue<ulong, T>(newValue));
        }
    }

}
