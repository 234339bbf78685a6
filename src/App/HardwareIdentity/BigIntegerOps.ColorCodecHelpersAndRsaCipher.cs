/*
 * Gives callers one-line wrappers (ColorCodec) that take untyped object arguments, cast them, and
 * forward to string, collection, encoding, drawing and WMI calls or to BigIntegerOps helpers. It
 * also provides an RSA implementation (RsaCipher) that works directly on BigNumber values.
 * ColorCodec's static constructor first runs the bootstrap hook and then sets the shared static
 * state that the system-data collection works on. In RsaCipher, ImportParameters must run before
 * any other operation, because every operation reads the stored modulus and exponents.
 * PadAndEncrypt raises a block of exactly KeySizeBytes to the public exponent, DecryptRaw raises
 * it to the private exponent, and VerifyPaddedHash uses the public operation to check a signature
 * block against ExpectedPrefix and a 16-byte digest.
 */
#pragma warning disable 1591
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Security.Cryptography;
using System.Drawing;
using System.Collections;
namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        internal partial class ColorCodec
        {
            /// <summary>
            /// Static constructor: InitializeHooks runs before any field is assigned, so
            /// Bootstrap.Initializer.Prepare has finished before the first wrapper is used. After
            /// that, both key-part lists start empty, and SystemDataCollected starts false so that
            /// collection happens later, on demand.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static ColorCodec()
            {
                InitializeHooks();
                CachedResult = "";
                IsPrimed = true;
                HasHeader = true;
                IsLoaded = true;
                IsCancelled = false;
                FirstKeyPart = "";
                ThirdKeyPart = "";
                SecondKeyParts = new System.Collections.ArrayList();
                FourthKeyPart = new System.Collections.ArrayList();
                SystemDataCollected = false;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSelectorText(bool e, bool o, bool w, bool x)
            {
                return BigIntegerOps.BuildSelectorText(e, o, w, x);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ComputeTextDigest(object e)
            {
                return BigIntegerOps.ProcessValue(e);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EnsureCrcTable()
            {
                BigIntegerOps.ByteHelpers.UpdateWithPolynomial();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ComputeCrc32(object e)
            {
                return BigIntegerOps.ByteHelpers.TransformBytes(e);
            }
            /// <summary>
            /// The + operator treats a null operand as empty, so ConcatStrings(null, "AB") gives
            /// "AB". A non-string argument throws InvalidCastException at the cast.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object e, object o)
            {
                return ((string)e) + ((string)o);
            }
            /// <summary>
            /// Takes w characters starting at index o; for example, "ABCDEF", 2, 3 gives "CDE". It
            /// throws ArgumentOutOfRangeException when o + w is past the end.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object SubstringOf(object e, int o, int w)
            {
                return ((string)e).Substring(o, w);
            }
            /// <summary>
            /// String.Concat treats null elements as empty strings, but the array itself must not
            /// be null.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatArray(object e)
            {
                return string.Concat((string[])e);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysTrue()
            {
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AlwaysFalse()
            {
                return false;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFilterText(bool e, bool o, bool w, bool x)
            {
                return BigIntegerOps.BuildFilterText(e, o, w, x);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetFirstToken(bool e, bool o, bool w, bool x)
            {
                return BigIntegerOps.BuildFirstToken(e, o, w, x);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetByteDigest(bool e, bool o, bool w, bool x)
            {
                return BigIntegerOps.ComposeByteDigest(e, o, w, x);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetByteDigestAlt(bool e, bool o, bool w, bool x)
            {
                return BigIntegerOps.ComposeByteDigestAlt(e, o, w, x);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetSecondToken(bool e, bool o, bool w, bool x)
            {
                return BigIntegerOps.BuildSecondToken(e, o, w, x);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void InitializeHooks()
            {
                Bootstrap.Initializer.Prepare();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ConcatThree(object e, object o, object w)
            {
                return ((string)e) + ((string)o) + ((string)w);
            }
            /// <summary>
            /// Parses decimal text: "200" gives 200, while "300" throws OverflowException. A null
            /// string gives 0 rather than an exception.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static byte ParseByte(object e)
            {
                return System.Convert.ToByte((string)e);
            }
            /// <summary>
            /// Builds an opaque colour (alpha 255) from red, green and blue. Each component must be
            /// in 0..255, or FromArgb throws ArgumentException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static Color MakeColor(int e, int o, int w)
            {
                return System.Drawing.Color.FromArgb(e, o, w);
            }
            /// <summary>
            /// Draws the icon with its upper-left corner at pixel (w, x) of the given Graphics
            /// surface.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void DrawIconAt(object e, object o, int w, int x)
            {
                ((System.Drawing.Graphics)e).DrawIcon((System.Drawing.Icon)o, w, x);
            }
            /// <summary>
            /// Uses the current culture's casing rules, so the result for some letters depends on
            /// the machine's locale.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ToUpperText(object e)
            {
                return ((string)e).ToUpper();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReplaceText(object e, object o, object w)
            {
                return ((string)e).Replace((string)o, (string)w);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object TrimText(object e)
            {
                return ((string)e).Trim();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetTextLength(object e)
            {
                return ((string)e).Length;
            }
            /// <summary>
            /// Runs CollectSystemData every time it is called; any guard against repeated
            /// collection has to come from the SystemDataCollected flag that the constructor
            /// clears.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void EnsureSystemDataCollected()
            {
                CollectSystemData();
            }
            /// <summary>
            /// String != compares by ordinal value and is safe with nulls, so two nulls count as
            /// equal and give false.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool NotEqualText(object e, object o)
            {
                return (string)e != (string)o;
            }
            /// <summary>
            /// ArrayList.Contains uses Equals, so two distinct string instances with the same text
            /// count as a match.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool ListContains(object e, object o)
            {
                return ((System.Collections.ArrayList)e).Contains(o);
            }
            /// <summary>
            /// Encoding.Unicode is UTF-16 little-endian. When EncodeText uses it, "AB" becomes 4
            /// bytes, and GetBytes adds no byte-order mark.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetUnicodeEncoding()
            {
                return System.Text.Encoding.Unicode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LoadAdapterMacAddress()
            {
                return BigIntegerOps.GetAdapterMacAddress();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object EncodeText(object e, object o)
            {
                return ((System.Text.Encoding)e).GetBytes((string)o);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object TransformValue(object e)
            {
                return StringTable.StringLookup.Resolve(e);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LoadCompositeIdentifier()
            {
                return BigIntegerOps.BuildCompositeIdentifier();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LoadPhysicalAddress()
            {
                return BigIntegerOps.AdapterInfoReader.GetPhysicalAddress();
            }
            /// <summary>
            /// Returns the zero-based index at which the item was stored, so the first Add on an
            /// empty list returns 0.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int AddItem(object e, object o)
            {
                return ((System.Collections.ArrayList)e).Add(o);
            }
            /// <summary>
            /// Collection walk: GetManagementInstances or RunManagementQuery produces the
            /// collection, then GetEnumeratorOf, then MoveNextItem. GetCurrentItem should be read
            /// only after MoveNextItem has returned true, and DisposeResource releases the
            /// enumerator or collection at the end.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetManagementInstances(object e)
            {
                return ((System.Management.ManagementClass)e).GetInstances();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetEnumeratorOf(object e)
            {
                return ((System.Management.ManagementObjectCollection)e).GetEnumerator();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetCurrentItem(object e)
            {
                return ((System.Management.ManagementObjectCollection.ManagementObjectEnumerator)e).Current;
            }
            /// <summary>
            /// Reads a named WMI property from the current object; the value can be null when the
            /// property exists but has no value on this machine.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetPropertyValue(object e, object o)
            {
                return ((System.Management.ManagementBaseObject)e)[(string)o];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool MoveNextItem(object e)
            {
                return ((System.Management.ManagementObjectCollection.ManagementObjectEnumerator)e).MoveNext();
            }
            /// <summary>
            /// Works for any IDisposable, including the WMI enumerator, the collection and the
            /// searcher; a non-disposable argument throws InvalidCastException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void DisposeResource(object e)
            {
                ((System.IDisposable)e).Dispose();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LoadIpAddress()
            {
                return BigIntegerOps.GetIpAddress();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LoadFallbackMacAddress()
            {
                return BigIntegerOps.GetFallbackMacAddress();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object LoadMacAddress()
            {
                return BigIntegerOps.GetMacAddress();
            }
            /// <summary>
            /// Runs the searcher's query and returns a ManagementObjectCollection, which is then
            /// walked with GetEnumeratorOf and MoveNextItem.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object RunManagementQuery(object e)
            {
                return ((System.Management.ManagementObjectSearcher)e).Get();
            }

            /// <summary>
            /// Ordinal comparison that is safe with nulls, the counterpart of NotEqualText.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool EqualsText(object e, object o)
            {
                return (string)e == (string)o;
            }

            /// <summary>
            /// Reads the UTF-16 code unit at index o; an index at or past the length throws
            /// IndexOutOfRangeException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static char GetCharAt(object e, int o)
            {
                return ((string)e)[o];
            }

            /// <summary>
            /// Converts a code point to a char: 65 gives 'A'. Values outside 0..65535 throw
            /// OverflowException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static char ToCharValue(int e)
            {
                return System.Convert.ToChar(e);
            }
        }
        internal partial class RsaCipher : System.Security.Cryptography.RSA
        {
            /// <summary>
            /// Shared by all instances. VerifyPaddedHash compares its first 18 bytes with the
            /// recovered block, so it must hold at least 18 bytes before any verification.
            /// </summary>
            private static object ExpectedPrefix;

            /// <summary>
            /// Block length in bytes. Every input to PadAndEncrypt and DecryptRaw must be exactly
            /// this long, and every output is sized to it.
            /// </summary>
            private int KeySizeBytes;

            private object ModulusValue;

            private object PublicExponent;

            /// <summary>
            /// PrimeP through CrtCoefficient hold the optional private components and stay null for
            /// a public-only key. They are only stored and exported; DecryptRaw does not use them.
            /// </summary>
            private object PrimeP;

            private object PrimeQ;

            private object ExponentP;

            private object ExponentQ;

            private object CrtCoefficient;

            private object PrivateExponent;
            /// <summary>
            /// With no size given, KeySizeBytes is 128, which matches a 1024-bit modulus.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RsaCipher()
            {
                EnsureInitialized();
                KeySizeBytes = 128;
            }
            /// <summary>
            /// Converts bits to bytes with integer division: 2048 gives 256, and 1020 gives 127,
            /// because a partial byte is dropped.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RsaCipher(int e)
            {
                EnsureInitialized();
                KeySizeBytes = e / 8;
            }
            /// <summary>
            /// Modulus and Exponent are always wrapped, so both must be present. Each private field
            /// becomes a BigNumber only when its array is non-null; otherwise it is set to null,
            /// which clears any previous key material.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void ImportParameters(System.Security.Cryptography.RSAParameters e)
            {
                ModulusValue = new BigIntegerOps.BigNumber(e.Modulus);
                PublicExponent = new BigIntegerOps.BigNumber(e.Exponent);
                PrimeP = !AreSameReference(e.P, null) ? new BigIntegerOps.BigNumber(e.P) : null;
                PrimeQ = !AreSameReference(e.Q, null) ? new BigIntegerOps.BigNumber(e.Q) : null;
                ExponentP = !AreSameReference(e.DP, null) ? new BigIntegerOps.BigNumber(e.DP) : null;
                ExponentQ = !AreSameReference(e.DQ, null) ? new BigIntegerOps.BigNumber(e.DQ) : null;
                CrtCoefficient = !AreSameReference(e.InverseQ, null) ? new BigIntegerOps.BigNumber(e.InverseQ) : null;
                PrivateExponent = !AreSameReference(e.D, null) ? new BigIntegerOps.BigNumber(e.D) : null;
            }
            /// <summary>
            /// Only Modulus and Exponent are filled unless e is true. When e is true, the six
            /// private fields are converted too, using whatever ImportParameters stored, including
            /// nulls.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override System.Security.Cryptography.RSAParameters ExportParameters(bool e)
            {
                System.Security.Cryptography.RSAParameters o = default(System.Security.Cryptography.RSAParameters);
                o.Modulus = (byte[])ToByteArray(ModulusValue);
                o.Exponent = (byte[])ToByteArray(PublicExponent);
                if (e)
                {
                    o.P = (byte[])ToByteArray(PrimeP);
                    o.Q = (byte[])ToByteArray(PrimeQ);
                    o.DP = (byte[])ToByteArray(ExponentP);
                    o.DQ = (byte[])ToByteArray(ExponentQ);
                    o.InverseQ = (byte[])ToByteArray(CrtCoefficient);
                    o.D = (byte[])ToByteArray(PrivateExponent);
                }
                return o;
            }
            /// <summary>
            /// Public-key operation: the block is read as a BigNumber and raised to PublicExponent
            /// modulo ModulusValue. The result is then sized back to KeySizeBytes by PadToLength.
            /// The three checks run in order: length, then key present, then value below the
            /// modulus. A value equal to or above the modulus is rejected rather than reduced.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public byte[] PadAndEncrypt(byte[] e)
            {
                if (e.Length != KeySizeBytes)
                {
                    throw new System.ArgumentException(StringTable.StringLookup.GetString(2048));
                }
                if (AreSameReference(ModulusValue, null))
                {
                    throw new System.ArgumentException(StringTable.StringLookup.GetString(2120));
                }
                BigIntegerOps.BigNumber o = new BigIntegerOps.BigNumber(e);
                if (IsAtLeast(o, ModulusValue))
                {
                    throw new System.ArgumentException(StringTable.StringLookup.GetString(2146));
                }
                o = (BigIntegerOps.BigNumber)ModularPower(o, PublicExponent, ModulusValue);
                byte[] w = (byte[])ToByteArray(o);
                return PadToLength(w, KeySizeBytes);
            }
            /// <summary>
            /// Private-key counterpart of PadAndEncrypt. It needs PrivateExponent instead of the
            /// modulus check and does a single exponentiation with D, without using the CRT fields.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public byte[] DecryptRaw(byte[] e)
            {
                if (e.Length != KeySizeBytes)
                {
                    throw new System.ArgumentException(StringTable.StringLookup.GetString(2048));
                }
                if (AreSameReference(PrivateExponent, null))
                {
                    throw new System.ArgumentException(StringTable.StringLookup.GetString(2192));
                }
                BigIntegerOps.BigNumber o = new BigIntegerOps.BigNumber(e);
                if (IsAtLeast(o, ModulusValue))
                {
                    throw new System.ArgumentException(StringTable.StringLookup.GetString(2146));
                }
                o = (BigIntegerOps.BigNumber)ModularPower(o, PrivateExponent, ModulusValue);
                byte[] w = (byte[])ToByteArray(o);
                return PadToLength(w, KeySizeBytes);
            }
            /// <summary>
            /// Applies the public key to signature o and checks the recovered block x. The block
            /// must be 0, 1, a run of 255 bytes, a 0 separator, then exactly 34 bytes, where the
            /// byte at offset 13 is 5, the first 18 bytes match ExpectedPrefix and the last 16
            /// match e. Any mismatch returns false, but a missing key or an out-of-range value
            /// still throws from PadAndEncrypt.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool VerifyPaddedHash(byte[] e, byte[] o)
            {
                if (o.Length != KeySizeBytes)
                {
                    return false;
                }
                byte[] x = PadAndEncrypt(o);
                if (x[0] != 0 || x[1] != 1)
                {
                    return false;
                }
                // Worked example for a 128-byte key: y is 128. If the separator is at index 93, z
                // becomes 94 and 128 - 94 is 34, so indices 2..92 must all be 255.
                int y = x.Length;
                int z = 2;
                while (z < y - 1)
                {
                    byte aa = x[z];
                    if (aa == 0)
                    {
                        z++;
                        if (y - z != 34)
                        {
                            return false;
                        }
                        // The byte at offset 13 is checked for 5 and then zeroed before the
                        // 18-byte comparison, so ExpectedPrefix is compared with that position
                        // already cleared. Changing this in x does not touch the caller's o,
                        // because x comes from PadAndEncrypt.
                        if (x[z + 13] != 5)
                        {
                            return false;
                        }
                        x[z + 13] = 0;
                        if (!RangesEqual(x, z, (byte[])ExpectedPrefix, 0, 18))
                        {
                            return false;
                        }
                        // The remaining 16 bytes, starting at z + 18, are compared with the first
                        // 16 bytes of e; 18 + 16 accounts for all 34 bytes after the separator.
                        return RangesEqual(x, z + 18, e, 0, 16);
                    }
                    if (aa != 255)
                    {
                        return false;
                    }
                    z++;
                }
                // Reached when no 0 separator appears before the last byte, so a block made
                // entirely of 255s fails.
                return false;
            }
            /// <summary>
            /// Digests the message e with ComputeDigest and passes the digest, with the signature,
            /// to VerifyPaddedHash. The digest must therefore supply the 16 bytes compared there.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool VerifyEncodedHash(byte[] e, byte[] o)
            {
                byte[] w = (byte[])ComputeDigest(e);
                return VerifyPaddedHash(w, o);
            }
            /// <summary>
            /// The RSA base-class entry points map directly onto the raw operations, so
            /// EncryptValue and DecryptValue carry the same length and range checks and exceptions.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override byte[] EncryptValue(byte[] e)
            {
                return PadAndEncrypt(e);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override byte[] DecryptValue(byte[] e)
            {
                return DecryptRaw(e);
            }
            /// <summary>
            /// Returns a fixed entry from the string table rather than a value computed from the
            /// key.
            /// </summary>
            public override string KeyExchangeAlgorithm
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return StringTable.StringLookup.GetString(2234);
                }
            }
        }
    }
}
#pragma warning restore 1591
