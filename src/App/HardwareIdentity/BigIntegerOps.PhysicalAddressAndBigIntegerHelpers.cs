/*
 * Builds a text form of a network adapter's physical address and supplies arbitrary-precision
 * integer arithmetic on BigNumber values. GetPhysicalAddress asks the Windows IP Helper API for
 * adapter data in unmanaged memory, enlarges the buffer once if asked to, then formats the first
 * adapter's address bytes. The BigIntegerHelpers methods take object arguments, cast them to
 * BigNumber and forward to its operators, or implement word multiplication, GCD and modular
 * inverses. ModularInverse hands single-word moduli to ModInverseCore and runs its own extended
 * Euclid loop otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        internal partial class AdapterInfoReader
        {
            [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
            public static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long size);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetPhysicalAddress()
            {
                string address = string.Empty;
                try
                {
                    // The first call is sized for one AdapterInfo; when that is too small,
                    // GetAdaptersInfo writes the byte count it needs back into size.
                    long size = GetStructSize(GetTypeFromHandle(typeof(AdapterInfo).TypeHandle));
                    IntPtr buffer = AllocHGlobal(new IntPtr(size));
                    int result = GetAdaptersInfo(buffer, ref size);
                    // 111 is the Win32 ERROR_BUFFER_OVERFLOW code, so the buffer is resized to the
                    // returned size and the call is repeated once.
                    if (result == 111)
                    {
                        buffer = ReAllocHGlobal(buffer, new IntPtr(size));
                        result = GetAdaptersInfo(buffer, ref size);
                    }
                    // 0 is ERROR_SUCCESS; only then does the buffer hold adapter data.
                    if (result == 0)
                    {
                        // Only the first record in the returned adapter list is read, so the
                        // result comes from a single adapter.
                        AdapterInfo info = (AdapterInfo)PtrToStructure(buffer, GetTypeFromHandle(typeof(AdapterInfo).TypeHandle));
                        // AddressLength bounds the loop because the Address array can be longer
                        // than the bytes actually used.
                        for (int index = 0; index < info.AddressLength; index++)
                        {
                            // Each byte is formatted with the looked-up format string and appended
                            // in order, with no separator added here.
                            address = (string)ColorCodec.ConcatStrings(address, info.Address[index].ToString(StringTable.StringLookup.Get(1162)));
                        }
                    }
                    FreeHGlobal(buffer);
                }
                catch
                {
                }
                // Any failure above leaves address empty, and the method returns an empty string
                // rather than throwing.
                if (ColorCodec.EqualsText(address, string.Empty))
                {
                    address = "";
                }
                return address;
            }
        }

        private sealed partial class BigIntegerHelpers
        {
            /// <summary>
            /// Multiplies each 32-bit word by factor and carries the high half into the next word,
            /// so the result needs one extra word. Example: the single word 0xFFFFFFFF times 2
            /// gives 0x1FFFFFFFE, stored as words [0xFFFFFFFE, 1] before normalizing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber MultiplyByWord(object number, uint factor)
            {
                BigNumber source = (BigNumber)number;
                BigNumber result = new BigNumber(BigNumberValue.Positive, source.Length + 1u);
                uint index = 0u;
                ulong carry = 0uL;
                do
                {
                    carry += (ulong)source.Data[index] * (ulong)factor;
                    result.Data[index] = (uint)carry;
                    carry >>= 32;
                }
                while (++index < source.Length);
                result.Data[index] = (uint)carry;
                NormalizeNumber(result);
                return result;
            }

            /// <summary>
            /// Runs Euclid's remainder loop on BigNumbers until the smaller value fits in one word,
            /// then finishes with a binary GCD on 32-bit words. Example with 12 and 18: xx = 18 %
            /// 12 = 6 and yy = 12. One common factor of two gives 3 and 6 with shift 1. The loop
            /// reduces yy to 3, then xx = (3 - 3) &gt;&gt; 1 = 0, so the result is 3 &lt;&lt; 1 =
            /// 6.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber BinaryGcd(object first, object second)
            {
                BigNumber x = (BigNumber)first;
                BigNumber y = (BigNumber)second;
                BigNumber g = y;
                while (x.Length > 1u)
                {
                    g = x;
                    x = y % x;
                    y = g;
                }
                // A zero remainder means the previous divisor g already divides both inputs.
                if (x == 0u)
                {
                    return g;
                }

                uint yy = x.Data[0];
                uint xx = y % yy;
                int shift = 0;
                // The count of shared factors of two is removed from both values and restored by
                // the final shift.
                while (((xx | yy) & 1u) == 0u)
                {
                    xx >>= 1;
                    yy >>= 1;
                    shift++;
                }
                while (xx != 0u)
                {
                    while ((xx & 1u) == 0u)
                    {
                        xx >>= 1;
                    }
                    while ((yy & 1u) == 0u)
                    {
                        yy >>= 1;
                    }
                    // Both values are odd at this point, so their difference is even and can be
                    // halved right away.
                    if (xx < yy)
                    {
                        yy = (yy - xx) >> 1;
                    }
                    else
                    {
                        xx = (xx - yy) >> 1;
                    }
                }
                return (BigNumber)BoxUInt(yy << shift);
            }

            /// <summary>
            /// Extended Euclid on 32-bit words that tracks two coefficients, p0 and p1, which swap
            /// roles each half step. It returns 0 when value and modulus share a factor. Example:
            /// for 3 mod 7, p0 becomes 0 + 2 * 1 = 2 and a becomes 1, so the result is 7 - 2 = 5,
            /// and 3 * 5 = 15 ≡ 1 (mod 7).
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static uint ModInverseCore(object value, uint modulus)
            {
                uint a = modulus;
                uint b = ModuloUInt(value, modulus);
                uint p0 = 0u;
                uint p1 = 1u;
                while (b != 0u)
                {
                    if (b == 1u)
                    {
                        return p1;
                    }
                    p0 += a / b * p1;
                    a %= b;
                    if (a == 0u)
                    {
                        break;
                    }
                    if (a == 1u)
                    {
                        return modulus - p0;
                    }
                    p1 += b / a * p0;
                    b %= a;
                }
                return 0u;
            }

            /// <summary>
            /// Coefficients are updated from quotients two steps behind the division, so the final
            /// step applies one more update after the loop. The combiner built on mod keeps
            /// coefficients in the modulus's range.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static BigNumber ModularInverse(object value, object modulus)
            {
                BigNumber mod = (BigNumber)modulus;
                if (mod.Length == 1u)
                {
                    return (BigNumber)BoxUInt(ModInverse(value, mod.Data[0]));
                }

                BigNumber[] p = new BigNumber[2];
                p[0] = (BigNumber)0;
                p[1] = (BigNumber)1;
                BigNumber[] q = new BigNumber[2];
                BigNumber[] r = new BigNumber[2];
                r[0] = (BigNumber)0;
                r[1] = (BigNumber)0;
                int step = 0;
                BigNumber a = mod;
                BigNumber b = (BigNumber)value;
                BigNumberCombiner ring = new BigNumberCombiner(mod);
                while (b != 0u)
                {
                    // The first two passes only collect quotients, because the coefficient update
                    // needs both q[0] and q[1].
                    if (step > 1)
                    {
                        BigNumber next = ring.Difference(p[0], p[1] * q[0]);
                        p[0] = p[1];
                        p[1] = next;
                    }
                    BigNumber[] parts = (BigNumber[])DivideParts(a, b);
                    q[0] = q[1];
                    q[1] = parts[0];
                    r[0] = r[1];
                    r[1] = parts[1];
                    a = b;
                    b = parts[1];
                    step++;
                }
                // When b reaches zero, r[0] holds the last nonzero remainder, which is the GCD; a
                // value other than 1 means no inverse exists.
                if (r[0] != 1u)
                {
                    throw new ArithmeticException(StringTable.StringLookup.Get(2516));
                }
                return ring.Difference(p[0], p[1] * q[0]);
            }

            /// <summary>
            /// The remaining methods are thin wrappers that cast object arguments to BigNumber and
            /// return the result of the matching operator or helper.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void NormalizeNumber(object number)
            {
                ((BigNumber)number).Normalize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BoxUInt(uint value)
            {
                return (BigNumber)value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static BigNumberValue CompareValues(object first, object second)
            {
                return Compare(first, second);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object BoxInt(int value)
            {
                return (BigNumber)value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ScaleBy(object number, uint factor)
            {
                return ScaleCore(number, factor);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ShiftLeft(object number, int count)
            {
                return (BigNumber)number << count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ShiftRight(object number, int count)
            {
                return (BigNumber)number >> count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Remainder(object dividend, object divisor)
            {
                return (BigNumber)dividend % (BigNumber)divisor;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsEqualTo(object number, uint value)
            {
                return (BigNumber)number == value;
            }

            /// <summary>
            /// Returns the remainder as a plain uint, which ModInverseCore uses as its starting b.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static uint ModuloUInt(object dividend, uint divisor)
            {
                return (BigNumber)dividend % divisor;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static uint ModInverse(object value, uint modulus)
            {
                return ModInverseCore(value, modulus);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object Multiply(object left, object right)
            {
                return (BigNumber)left * (BigNumber)right;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object InvokeCombiner(object combiner, object left, object right)
            {
                return ((BigNumberCombiner)combiner).Difference((BigNumber)left, (BigNumber)right);
            }

            /// <summary>
            /// DivideParts returns an array whose element 0 is used as the quotient and element 1
            /// as the remainder.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object DivideParts(object dividend, object divisor)
            {
                return MultiByteDivide(dividend, divisor);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNotEqualTo(object number, uint value)
            {
                return (BigNumber)number != value;
            }
        }
    }
}
