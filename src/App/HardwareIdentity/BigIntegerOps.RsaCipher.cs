/*
 * Supplies the RSA arithmetic and byte helpers: modular exponentiation over BigNumber words,
 * conversion of a number to minimal big-endian bytes, left zero-padding, and comparison of byte
 * ranges. It also lazily creates the ExpectedPrefix table. The arithmetic itself is delegated to
 * BigIntegerHelpers.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        internal partial class RsaCipher
        {
            /// <summary>
            /// Sets ExpectedPrefix: the DER DigestInfo prefix of an MD5 hash (SEQUENCE, AlgorithmIdentifier
            /// with OID 1.2.840.113549.2.5 and NULL, OCTET STRING of 16 bytes), with byte 13 (the
            /// OID's last byte, 5) zeroed, since VerifyPaddedHash checks that byte and zeroes it
            /// before comparing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureInitialized()
            {
                // Later calls keep the existing array, so any change a caller makes to its
                // contents persists.
                if (ExpectedPrefix == null)
                {
                    ExpectedPrefix = new byte[] { 0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x00, 0x05, 0x00, 0x04, 0x10 };
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool AreSameReference(object first, object second)
            {
                // Compares identity, not value: two distinct BigNumber objects holding equal
                // values give false.
                return ReferenceEquals(first, second);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsAtLeast(object number, object limit)
            {
                // Only a Negative comparison gives false, so equal values count as at least the
                // limit.
                return BigIntegerHelpers.CompareValues(number, limit) != BigNumberValue.Negative;
            }

            /// <summary>
            /// value ^ exponent mod modulus, by square and multiply from the top bit down.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ModularPower(object value, object exponent, object modulus)
            {
                BigNumber power = (BigNumber)exponent;
                // Starting from 1 mod modulus rather than plain 1 makes a modulus of 1 yield 0,
                // even for a zero exponent.
                object result = BigIntegerHelpers.Remainder(BigIntegerHelpers.BoxUInt(1u), modulus);
                // Walks from the most significant word down to word 0; a zero-length exponent
                // skips the loop and leaves the starting value. Example: value 3, exponent 5,
                // modulus 7. Leading zero bits only square 1. Bit 2 gives 3, bit 1 gives 9 mod 7 =
                // 2, and bit 0 gives 4·3 mod 7 = 5, which equals 243 mod 7.
                for (uint word = power.Length; word-- > 0u;)
                {
                    for (int bit = 31; bit >= 0; bit--)
                    {
                        result = BigIntegerHelpers.Remainder(BigIntegerHelpers.Multiply(result, result), modulus);
                        if (((power.Data[word] >> bit) & 1u) != 0u)
                        {
                            result = BigIntegerHelpers.Remainder(BigIntegerHelpers.Multiply(result, value), modulus);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// The big-endian bytes of a number, without leading zero bytes (zero gives one byte).
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ToByteArray(object number)
            {
                BigNumber value = (BigNumber)number;
                // Four bytes per 32-bit word, with Data[0] as the least significant word.
                byte[] bytes = new byte[value.Length * 4u];
                for (int position = 0; position < bytes.Length; position++)
                {
                    // The shift (position & 3) << 3 picks 0, 8, 16 or 24 bits. Writing from the
                    // end gives big-endian order, so a word 0x01020304 becomes 01 02 03 04.
                    bytes[bytes.Length - 1 - position] = (byte)(value.Data[position >> 2] >> ((position & 3) << 3));
                }
                int skip = 0;
                // Stopping at the last byte keeps one byte for zero. A zero-length number has no
                // bytes and gives an empty array.
                while (skip < bytes.Length - 1 && bytes[skip] == 0)
                {
                    skip++;
                }
                byte[] result = new byte[bytes.Length - skip];
                Buffer.BlockCopy(bytes, skip, result, 0, result.Length);
                return result;
            }

            /// <summary>
            /// Left-pads with zero bytes to the given length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static byte[] PadToLength(byte[] bytes, int length)
            {
                // Longer input is returned as the same array, not truncated.
                if (bytes.Length >= length)
                {
                    return bytes;
                }
                byte[] result = new byte[length];
                // Copies into the right end, so 3 bytes padded to 5 become 00 00 b0 b1 b2.
                Buffer.BlockCopy(bytes, 0, result, length - bytes.Length, bytes.Length);
                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool RangesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
            {
                // A count of 0 gives true, and the first mismatch returns false at once.
                for (int i = 0; i < count; i++)
                {
                    if (first[firstOffset + i] != second[secondOffset + i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
