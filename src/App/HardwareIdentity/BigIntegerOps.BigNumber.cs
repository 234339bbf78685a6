using System;
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        /// <summary>
        /// The sign of a number, and the result of comparing a first number with a second.
        /// </summary>
        internal enum BigNumberValue
        {
            Negative = -1,
            Zero = 0,
            Positive = 1
        }

        /// <summary>
        /// A non-negative whole number in 32-bit words, least significant word first. Only the
        /// first Length words of Data belong to the value.
        /// </summary>
        internal sealed class BigNumber
        {
            /// <summary>
            /// Can hold more words than Length; the extra words are not part of the value.
            /// </summary>
            internal uint[] Data;

            /// <summary>
            /// Operators expect a normalized value: at least 1, and no zero top word except for
            /// zero itself. Compare and == give wrong answers otherwise.
            /// </summary>
            internal uint Length;

            /// <summary>
            /// A zero value of the given word count, for callers that fill Data and then call
            /// Normalize. Every value is non-negative, so the sign is not stored.
            /// </summary>
            public BigNumber(BigNumberValue sign, uint length)
            {
                Data = new uint[length];
                Length = length;
            }

            /// <summary>
            /// A value from big-endian bytes, as RSAParameters holds them.
            /// </summary>
            public BigNumber(byte[] bytes)
            {
                // Example: bytes 01 02 03 04 05 need (5+3)/4 = 2 words, Data[0] = 0x02030405 and
                // Data[1] = 0x01. An empty array gives one zero word.
                Data = new uint[Math.Max(1, (bytes.Length + 3) / 4)];
                Length = (uint)Data.Length;
                for (int index = 0; index < bytes.Length; index++)
                {
                    int position = bytes.Length - 1 - index;
                    // position counts back from the last byte, so the last byte lands in the low 8
                    // bits of Data[0].
                    Data[position >> 2] |= (uint)bytes[index] << ((position & 3) << 3);
                }
                Normalize();
            }

            /// <summary>
            /// Drops leading zero words; zero keeps one word.
            /// </summary>
            public void Normalize()
            {
                while (Length > 1u && Data[Length - 1u] == 0u)
                {
                    Length--;
                }
            }

            public static explicit operator BigNumber(uint value)
            {
                BigNumber result = new BigNumber(BigNumberValue.Positive, 1u);
                result.Data[0] = value;
                return result;
            }

            public static explicit operator BigNumber(int value)
            {
                return (BigNumber)(uint)value;
            }

            public static BigNumber operator *(BigNumber left, BigNumber right)
            {
                // A product never needs more words than both operands together.
                BigNumber result = new BigNumber(BigNumberValue.Positive, left.Length + right.Length);
                for (uint i = 0u; i < left.Length; i++)
                {
                    // (2^32-1)^2 plus two words below 2^32 still fits in 64 bits.
                    ulong carry = 0uL;
                    for (uint j = 0u; j < right.Length; j++)
                    {
                        carry += (ulong)left.Data[i] * right.Data[j] + result.Data[i + j];
                        result.Data[i + j] = (uint)carry;
                        carry >>= 32;
                    }
                    // Earlier rows stop below this index, so this word is still unwritten and
                    // plain assignment is correct.
                    result.Data[i + right.Length] = (uint)carry;
                }
                result.Normalize();
                return result;
            }

            public static BigNumber operator %(BigNumber dividend, BigNumber divisor)
            {
                return ((BigNumber[])BigIntegerHelpers.MultiByteDivide(dividend, divisor))[1];
            }

            public static uint operator %(BigNumber dividend, uint divisor)
            {
                ulong rest = 0uL;
                // rest stays below divisor, so (rest << 32) | word fits in 64 bits. Example: words
                // {5, 1} % 7 gives rest 1, then 4294967301 % 7 = 2. A zero divisor throws
                // DivideByZeroException.
                for (uint i = dividend.Length; i-- > 0u;)
                {
                    rest = ((rest << 32) | dividend.Data[i]) % divisor;
                }
                return (uint)rest;
            }

            public static BigNumber operator <<(BigNumber number, int count)
            {
                uint words = (uint)count >> 5;
                int bits = count & 31;
                // The extra word takes the bits pushed out of the top word; 0x80000000 << 1 gives
                // words {0, 1}.
                BigNumber result = new BigNumber(BigNumberValue.Positive, number.Length + words + 1u);
                for (uint i = 0u; i < number.Length; i++)
                {
                    ulong moved = (ulong)number.Data[i] << bits;
                    result.Data[i + words] |= (uint)moved;
                    result.Data[i + words + 1u] |= (uint)(moved >> 32);
                }
                result.Normalize();
                return result;
            }

            public static BigNumber operator >>(BigNumber number, int count)
            {
                uint words = (uint)count >> 5;
                int bits = count & 31;
                // Shifting out every word gives zero. A count of 0 returns a copy, which
                // MultiByteDivide relies on.
                if (words >= number.Length)
                {
                    return (BigNumber)0u;
                }
                BigNumber result = new BigNumber(BigNumberValue.Positive, number.Length - words);
                for (uint i = 0u; i < result.Length; i++)
                {
                    ulong pair = number.Data[i + words];
                    if (i + words + 1u < number.Length)
                    {
                        pair |= (ulong)number.Data[i + words + 1u] << 32;
                    }
                    // bits is below 32, so this keeps the low word's remaining bits plus the bits
                    // moved down from the next word.
                    result.Data[i] = (uint)(pair >> bits);
                }
                result.Normalize();
                return result;
            }

            public static bool operator ==(BigNumber number, uint value)
            {
                // Relies on normalization: a value with zero top words left in Length never
                // compares equal.
                return number.Length == 1u && number.Data[0] == value;
            }

            public static bool operator !=(BigNumber number, uint value)
            {
                return !(number == value);
            }
        }

        /// <summary>
        /// Arithmetic modulo a fixed modulus.
        /// </summary>
        internal sealed class BigNumberCombiner
        {
            private readonly BigNumber modulus;

            public BigNumberCombiner(BigNumber modulus)
            {
                this.modulus = modulus;
            }

            /// <summary>
            /// (left - right) mod modulus, in [0, modulus).
            /// </summary>
            public BigNumber Difference(BigNumber left, BigNumber right)
            {
                // Both values are reduced first, so Subtract always gets larger >= smaller.
                // Example: modulus 7, left 2, right 5; 2 < 5, so the result is 7 - (5 - 2) = 4.
                BigNumber a = left % modulus;
                BigNumber b = right % modulus;
                if (BigIntegerHelpers.CompareValues(a, b) != BigNumberValue.Negative)
                {
                    return Subtract(a, b);
                }
                return Subtract(modulus, Subtract(b, a));
            }

            /// <summary>
            /// Precondition: larger &gt;= smaller. Words of smaller beyond larger.Length are
            /// ignored, and a final borrow is dropped.
            /// </summary>
            private static BigNumber Subtract(BigNumber larger, BigNumber smaller)
            {
                BigNumber result = new BigNumber(BigNumberValue.Positive, larger.Length);
                long borrow = 0L;
                for (uint i = 0u; i < larger.Length; i++)
                {
                    long word = (long)larger.Data[i] - (i < smaller.Length ? smaller.Data[i] : 0u) - borrow;
                    result.Data[i] = (uint)word;
                    borrow = word < 0L ? 1L : 0L;
                }
                result.Normalize();
                return result;
            }
        }

        private sealed partial class BigIntegerHelpers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static BigNumberValue Compare(object first, object second)
            {
                BigNumber x = (BigNumber)first;
                BigNumber y = (BigNumber)second;
                // Word counts decide first, which holds only for normalized values.
                if (x.Length != y.Length)
                {
                    return x.Length < y.Length ? BigNumberValue.Negative : BigNumberValue.Positive;
                }
                for (uint i = x.Length; i-- > 0u;)
                {
                    if (x.Data[i] != y.Data[i])
                    {
                        return x.Data[i] < y.Data[i] ? BigNumberValue.Negative : BigNumberValue.Positive;
                    }
                }
                return BigNumberValue.Zero;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ScaleCore(object number, uint factor)
            {
                return MultiplyByWord(number, factor);
            }

            /// <summary>
            /// Returns { quotient, remainder } (Knuth, The Art of Computer Programming vol. 2,
            /// 4.3.1, algorithm D).
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object MultiByteDivide(object dividend, object divisor)
            {
                BigNumber u = (BigNumber)dividend;
                BigNumber v = (BigNumber)divisor;
                // With a one-word divisor the loop below handles u < v itself and gives quotient
                // 0.
                if (v.Length > 1u && Compare(u, v) == BigNumberValue.Negative)
                {
                    // The remainder is the dividend itself, returned as a copy.
                    return new BigNumber[] { (BigNumber)0u, u >> 0 };
                }
                uint n = v.Length;
                uint m = u.Length;
                // Needs m >= n, which the early return guarantees when n > 1.
                BigNumber quotient = new BigNumber(BigNumberValue.Positive, m - n + 1u);
                BigNumber remainder = new BigNumber(BigNumberValue.Positive, n);
                // A zero one-word divisor throws DivideByZeroException in this branch.
                if (n == 1u)
                {
                    ulong rest = 0uL;
                    for (uint i = m; i-- > 0u;)
                    {
                        rest = (rest << 32) | u.Data[i];
                        quotient.Data[i] = (uint)(rest / v.Data[0]);
                        rest %= v.Data[0];
                    }
                    remainder.Data[0] = (uint)rest;
                }
                else
                {
                    // Both are shifted until the divisor's top word has its high bit set; then
                    // each estimated quotient word is at most one too large after the test below.
                    int shift = 0;
                    // The top word of a normalized multi-word divisor is nonzero, so this stops
                    // within 31 steps.
                    while ((v.Data[n - 1u] << shift & 0x80000000u) == 0u)
                    {
                        shift++;
                    }
                    uint[] vn = (v << shift).Data;
                    // One word more than u, for the bits the shift carries past its top.
                    uint[] un = new uint[m + 1u];
                    BigNumber shifted = u << shift;
                    Array.Copy(shifted.Data, un, shifted.Length);
                    for (uint j = m - n + 1u; j-- > 0u;)
                    {
                        ulong top = ((ulong)un[j + n] << 32) | un[j + n - 1u];
                        ulong estimate = top / vn[n - 1u];
                        ulong rest = top % vn[n - 1u];
                        // Once rest no longer fits in 32 bits the second test cannot hold, so
                        // refining stops.
                        while (estimate > 0xFFFFFFFFuL || estimate * vn[n - 2u] > ((rest << 32) | un[j + n - 2u]))
                        {
                            estimate--;
                            rest += vn[n - 1u];
                            if (rest > 0xFFFFFFFFuL)
                            {
                                break;
                            }
                        }
                        long borrow = 0L;
                        long word;
                        for (uint i = 0u; i < n; i++)
                        {
                            ulong product = estimate * vn[i];
                            word = (long)un[i + j] - borrow - (long)(product & 0xFFFFFFFFuL);
                            un[i + j] = (uint)word;
                            // word >> 32 is -1 when word went negative, so that borrow adds one to
                            // the product's high word.
                            borrow = (long)(product >> 32) - (word >> 32);
                        }
                        word = (long)un[j + n] - borrow;
                        un[j + n] = (uint)word;
                        if (word < 0L)
                        {
                            // The estimate was one too large: add the divisor back once.
                            estimate--;
                            ulong carry = 0uL;
                            for (uint i = 0u; i < n; i++)
                            {
                                carry += (ulong)un[i + j] + vn[i];
                                un[i + j] = (uint)carry;
                                carry >>= 32;
                            }
                            // The carry out of the top word cancels its negative value and is
                            // dropped.
                            un[j + n] += (uint)carry;
                        }
                        quotient.Data[j] = (uint)estimate;
                    }
                    for (uint i = 0u; i < n; i++)
                    {
                        // C# masks shift counts to 5 bits, so un[i + 1] << 32 would not be 0. With
                        // shift 0 the words are taken as they are.
                        remainder.Data[i] = shift == 0 ? un[i] : (un[i] >> shift) | (un[i + 1u] << (32 - shift));
                    }
                }
                quotient.Normalize();
                remainder.Normalize();
                return new BigNumber[] { quotient, remainder };
            }
        }
    }
}
