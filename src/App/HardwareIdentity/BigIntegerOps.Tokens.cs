/*
 * Builds machine-identity strings from up to four hardware or network readings, each chosen by one
 * boolean flag. BuildFirstToken and BuildSecondToken join the raw readings in a fixed order and
 * put lookup entry 1156 between parts once the text is non-empty. ComposeByteDigest and
 * ComposeByteDigestAlt instead pass each reading through ComputeDigest and keep two formatted
 * bytes per part, so the readings themselves never appear in the output. Within each pair the two
 * methods differ only in the reading behind the fourth flag, and both digest methods call
 * Prepare(true) before taking any digest.
 */
using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        /// <summary>
        /// Parts are added in a fixed order: adapter MAC, first WMI serial value, composite
        /// identifier, machine identifier. The separator goes in only when the text so far is
        /// non-empty, so flags (false, true, true, false) give serial + separator + composite. An
        /// empty first reading simply drops out, because the next part sees length 0. An empty
        /// middle reading still receives its separator, so A, an empty serial and C give A,
        /// separator, separator, C.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildFirstToken(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            // Starting from the empty string means the first enabled part, whichever flag it
            // belongs to, gets no separator in front of it.
            string result = "";

            if (useFirst)
            {
                result = GetAdapterMacAddress();
            }
            if (useSecond)
            {
                if (ColorCodec.GetTextLength(result) > 0)
                {
                    result = (string)ConcatObjects(result, StringTable.StringLookup.Get(1156));
                }
                result = (string)ConcatObjects(result, GetFirstWmiSerialValue());
            }
            if (useThird)
            {
                if (ColorCodec.GetTextLength(result) > 0)
                {
                    result = (string)ConcatObjects(result, StringTable.StringLookup.Get(1156));
                }
                result = (string)ConcatObjects(result, BuildCompositeIdentifier());
            }
            if (useFourth)
            {
                if (ColorCodec.GetTextLength(result) > 0)
                {
                    result = (string)ConcatObjects(result, StringTable.StringLookup.Get(1156));
                }
                result = (string)ConcatObjects(result, GetMachineIdentifier());
            }
            return result;
        }

        /// <summary>
        /// Matches BuildFirstToken, except that the fourth flag reads GetFallbackMacAddress instead
        /// of GetMachineIdentifier. Both methods must keep the same order and separator rule, or
        /// tokens built by one will not line up with the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildSecondToken(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            string result = "";

            if (useFirst)
            {
                result = GetAdapterMacAddress();
            }
            if (useSecond)
            {
                if (ColorCodec.GetTextLength(result) > 0)
                {
                    result = (string)ConcatObjects(result, StringTable.StringLookup.Get(1156));
                }
                result = (string)ConcatObjects(result, GetFirstWmiSerialValue());
            }
            if (useThird)
            {
                if (ColorCodec.GetTextLength(result) > 0)
                {
                    result = (string)ConcatObjects(result, StringTable.StringLookup.Get(1156));
                }
                result = (string)ConcatObjects(result, BuildCompositeIdentifier());
            }
            if (useFourth)
            {
                if (ColorCodec.GetTextLength(result) > 0)
                {
                    result = (string)ConcatObjects(result, StringTable.StringLookup.Get(1156));
                }
                result = (string)ConcatObjects(result, GetFallbackMacAddress());
            }
            return result;
        }

        /// <summary>
        /// The result always has one segment per flag, followed by a two-byte suffix. An enabled
        /// part digests its own reading and keeps bytes 3 and 11, each formatted with lookup entry
        /// 1162, then adds separator entry 1156. A disabled part digests the text built so far and
        /// keeps a pair of bytes chosen for that position, so its segment depends on every earlier
        /// segment. Indices reach 15, so ComputeDigest must return at least 16 bytes or the
        /// indexing throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ComposeByteDigest(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            string result = "";
            byte[] hash;

            // Runs once, before any digest in this method is computed.
            Prepare(true);

            if (useFirst)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), GetAdapterMacAddress()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                // A disabled first part has no text to hash yet, so its segment is the fixed entry
                // 1170, and unlike every other segment no separator follows it.
                result = StringTable.StringLookup.Get(1170);
            }

            if (useSecond)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), GetFirstWmiSerialValue()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                // Hashing the accumulated text ties this segment to the first one. With all flags
                // false, this digests entry 1170 alone and appends bytes 15 and 7, then the
                // separator.
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
                result = (string)ConcatObjects(result, hash[15].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[7].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }

            if (useThird)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), BuildCompositeIdentifier()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
                // The same chaining uses bytes 2 and 14, and its input now also includes the
                // second segment and its separator.
                result = (string)ConcatObjects(result, hash[2].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[14].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }

            if (useFourth)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), GetMacAddress()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
                // Bytes 1 and 9 are the same pair the closing suffix takes, but here they come
                // from the digest of the text before this segment.
                result = (string)ConcatObjects(result, hash[1].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[9].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }

            // The closing digest covers the whole string, separators included. Its bytes 1 and 9
            // are appended with no separator, so the result ends in two formatted bytes rather
            // than in entry 1156.
            hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
            result = (string)ConcatObjects(result, hash[1].ToString(StringTable.StringLookup.Get(1162)));
            result = (string)ConcatObjects(result, hash[9].ToString(StringTable.StringLookup.Get(1162)));
            return result;
        }

        /// <summary>
        /// Same construction as ComposeByteDigest, except that an enabled fourth part reads
        /// GetIpAddress instead of GetMacAddress. Any change to indices, order or
        /// separators must be made in both methods to keep their formats the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ComposeByteDigestAlt(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            string result = "";
            byte[] hash;

            // As in ComposeByteDigest, this must run before the first digest below.
            Prepare(true);

            if (useFirst)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), GetAdapterMacAddress()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                // Both digest methods start this way when useFirst is false, so their outputs can
                // first differ only at the fourth segment.
                result = StringTable.StringLookup.Get(1170);
            }

            if (useSecond)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), GetFirstWmiSerialValue()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                // A disabled second part hashes whatever the first segment produced, either two
                // digest bytes plus separator or entry 1170 alone.
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
                result = (string)ConcatObjects(result, hash[15].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[7].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }

            if (useThird)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), BuildCompositeIdentifier()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                // Indices 2 and 14 must stay the same as in ComposeByteDigest, or strings built
                // with the third flag off will no longer compare equal across the two methods.
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
                result = (string)ConcatObjects(result, hash[2].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[14].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }

            if (useFourth)
            {
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), GetIpAddress()));
                result = (string)ConcatObjects(result, hash[3].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[11].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }
            else
            {
                // With useFourth false this method takes exactly the same steps as
                // ComposeByteDigest.
                hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
                result = (string)ConcatObjects(result, hash[1].ToString(StringTable.StringLookup.Get(1162)));
                result = (string)CsvWriter.ConcatThreeObjects(result, hash[9].ToString(StringTable.StringLookup.Get(1162)), StringTable.StringLookup.Get(1156));
            }

            // The suffix is computed last so that it covers the fourth segment, whichever branch
            // produced it. Moving it earlier would change every result.
            hash = ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), result));
            result = (string)ConcatObjects(result, hash[1].ToString(StringTable.StringLookup.Get(1162)));
            result = (string)ConcatObjects(result, hash[9].ToString(StringTable.StringLookup.Get(1162)));
            return result;
        }
    }
}
