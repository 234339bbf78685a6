using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.IO;
using System;
using System.Resources;
namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadFirstNonEmptyWmiValue() =>
            QueryFirstNonEmptyWmiValue();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadWmiValueFallback() =>
            QueryWmiValueFallback();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadWmiValueAlternate() =>
            QueryWmiValueAlternate();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SliceString(object text, int start, int length) =>
            ((string)text).Substring(start, length);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte ParseByteText(object text) =>
            Convert.ToByte((string)text);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte IntToByte(int value) =>
            Convert.ToByte(value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long position) =>
            ((Stream)stream).Position = position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunFirstTransform(object instance, object stream, bool flag) =>
            ((BigIntegerOps)instance).DecryptPayload((MemoryStream)stream, flag);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseIntText(object text) =>
            Convert.ToInt32((string)text);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunSecondTransform(object instance, object stream, bool flag) =>
            ((BigIntegerOps)instance).DecryptStream((MemoryStream)stream, flag);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatBytesAsText(object value) =>
            BytesToText(value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunThirdTransform(object instance, object stream, object key, bool flag) =>
            ((BigIntegerOps)instance).EncryptStream((MemoryStream)stream, (byte[])key, flag);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object HashSha256Base64(object value) =>
            ComputeSha256Base64(value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBase64(object text) =>
            Convert.FromBase64String((string)text);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunFourthTransform(object instance, object stream, object key, bool flag) =>
            ((BigIntegerOps)instance).DecryptWithKey((MemoryStream)stream, (byte[])key, flag);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object first, object second) =>
            string.Concat(first, second);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char ByteToChar(byte value) =>
            Convert.ToChar(value);

        internal partial class ColorCodec
        {
            internal static object CachedResult;

            internal static bool IsPrimed;

            internal static bool HasHeader;

            internal static bool IsLoaded;

            internal static bool IsCancelled;

            private static object FirstKeyPart;

            private static object ThirdKeyPart;

            private static object SecondKeyParts;

            private static object FourthKeyPart;

            private static bool SystemDataCollected;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string LoadLabel() =>
                StringTable.StringLookup.GetString(1822);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string BuildKeyFromBytes(bool first, bool second, bool third, bool fourth)
            {
                // The four flags pass through unchanged to the blob builder, so the hardware
                // sources that feed the key follow from these flags alone.
                string key = (string)GetSelectorText(first, second, third, fourth);
                byte[] trailingBytes = (byte[])ComputeTextDigest(key);
                // EnsureCrcTable is called after the trailing bytes are computed but before the
                // leading bytes. Keep this order if either step relies on state that EnsureCrcTable
                // sets up.
                EnsureCrcTable();
                byte[] leadingBytes = (byte[])ComputeCrc32(key);
                // The blob text has been used by both byte steps and is not needed again, so the
                // variable is reused to build the key text.
                key = "";
                // Leading bytes come first in the text even though they are computed second.
                // Swapping the two loops would change every key already issued.
                for (int i = 0; i < leadingBytes.Length; i++)
                    key = (string)ConcatStrings(key,
                        leadingBytes[i].ToString(StringTable.StringLookup.GetString(1162)));
                for (int i = 0; i < trailingBytes.Length; i++)
                    key = (string)ConcatStrings(key,
                        trailingBytes[i].ToString(StringTable.StringLookup.GetString(1162)));
                // The byte text must hold at least twenty characters, or Substring throws
                // ArgumentOutOfRangeException. With a two-character format, ten bytes in total are
                // enough.
                key = (string)SubstringOf(key, 0, 20);
                // Slots 1, 3, 5 and 7 hold the separator and the even slots hold the
                // four-character groups. For example, twenty characters ABCD…T become ABCD, EFGH,
                // IJKL, MNOP and QRST with a separator between each.
                string[] groups = new string[9];
                groups[0] = (string)SubstringOf(key, 0, 4);
                groups[1] = StringTable.StringLookup.GetString(1156);
                groups[2] = (string)SubstringOf(key, 4, 4);
                groups[3] = StringTable.StringLookup.GetString(1156);
                groups[4] = (string)SubstringOf(key, 8, 4);
                groups[5] = StringTable.StringLookup.GetString(1156);
                groups[6] = (string)SubstringOf(key, 12, 4);
                groups[7] = StringTable.StringLookup.GetString(1156);
                groups[8] = (string)SubstringOf(key, 16, 4);
                return (string)ConcatArray(groups);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string BuildKeyAlternate(bool first, bool second, bool third, bool fourth)
            {
                // This follows the same layout as BuildKeyFromBytes and differs only in where the
                // text comes from. A change to grouping or length must be made in all three
                // builders, or keys from different paths will no longer match.
                string key = (string)GetFilterText(first, second, third, fourth);
                byte[] trailingBytes = (byte[])ComputeTextDigest(key);
                EnsureCrcTable();
                byte[] leadingBytes = (byte[])ComputeCrc32(key);
                key = "";
                for (int i = 0; i < leadingBytes.Length; i++)
                    key = (string)ConcatStrings(key,
                        leadingBytes[i].ToString(StringTable.StringLookup.GetString(1162)));
                for (int i = 0; i < trailingBytes.Length; i++)
                    key = (string)ConcatStrings(key,
                        trailingBytes[i].ToString(StringTable.StringLookup.GetString(1162)));
                key = (string)SubstringOf(key, 0, 20);
                string[] groups = new string[9];
                groups[0] = (string)SubstringOf(key, 0, 4);
                groups[1] = StringTable.StringLookup.GetString(1156);
                groups[2] = (string)SubstringOf(key, 4, 4);
                groups[3] = StringTable.StringLookup.GetString(1156);
                groups[4] = (string)SubstringOf(key, 8, 4);
                groups[5] = StringTable.StringLookup.GetString(1156);
                groups[6] = (string)SubstringOf(key, 12, 4);
                groups[7] = StringTable.StringLookup.GetString(1156);
                groups[8] = (string)SubstringOf(key, 16, 4);
                return (string)ConcatArray(groups);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string BuildKeyWithHeader(bool first, bool second, bool third, bool fourth)
            {
                // This is the third copy of the same layout and shares the same twenty-character
                // minimum.
                string key = (string)GetFirstToken(first, second, third, fourth);
                byte[] trailingBytes = (byte[])ComputeTextDigest(key);
                EnsureCrcTable();
                byte[] leadingBytes = (byte[])ComputeCrc32(key);
                key = "";
                for (int i = 0; i < leadingBytes.Length; i++)
                    key = (string)ConcatStrings(key,
                        leadingBytes[i].ToString(StringTable.StringLookup.GetString(1162)));
                for (int i = 0; i < trailingBytes.Length; i++)
                    key = (string)ConcatStrings(key,
                        trailingBytes[i].ToString(StringTable.StringLookup.GetString(1162)));
                key = (string)SubstringOf(key, 0, 20);
                string[] groups = new string[9];
                groups[0] = (string)SubstringOf(key, 0, 4);
                groups[1] = StringTable.StringLookup.GetString(1156);
                groups[2] = (string)SubstringOf(key, 4, 4);
                groups[3] = StringTable.StringLookup.GetString(1156);
                groups[4] = (string)SubstringOf(key, 8, 4);
                groups[5] = StringTable.StringLookup.GetString(1156);
                groups[6] = (string)SubstringOf(key, 12, 4);
                groups[7] = StringTable.StringLookup.GetString(1156);
                groups[8] = (string)SubstringOf(key, 16, 4);
                return (string)ConcatArray(groups);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string ResolveToken(bool first, bool second, bool third, bool fourth) =>
                (string)GetByteDigest(first, second, third, fourth);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string ResolveAlias(bool first, bool second, bool third, bool fourth) =>
                (string)GetByteDigestAlt(first, second, third, fourth);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string ResolveFallback(bool first, bool second, bool third, bool fourth) =>
                (string)GetSecondToken(first, second, third, fourth);

            [MethodImpl(MethodImplOptions.NoInlining)]
            private ColorCodec()
            {
                // Hooks are set up before the instance is registered, so anything that reacts to
                // registration finds them already in place.
                InitializeHooks();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string ToHexString(Color color) =>
                (string)ConcatThree(
                color.R.ToString(StringTable.StringLookup.GetString(
                    1798)), color.G.ToString(StringTable.StringLookup.GetString(
                    1798)), color.B.ToString(StringTable.StringLookup.GetString(1798)));

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static Color ParseColor(object text) =>
                MakeColor(
            ParseByte(SubstringOf(text, 0, 3)),
            ParseByte(SubstringOf(text, 3, 3)),
            ParseByte(SubstringOf(text, 6, 3)));

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static void DrawIcon(object icon, object graphics) =>
                DrawIconAt(graphics, icon, 0, 0);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ValidateKeyParts(object key, bool checkFirst, bool checkSecond, bool checkThird, bool checkFourth)
            {
                if (key == null)
                    return false;
                // The key is upper-cased and its separators are removed before comparison, so
                // lower-case input and input with or without dashes are both accepted.
                string text = (string)TrimText(
                    ReplaceText(ToUpperText(key),
                    StringTable.StringLookup.GetString(1156), ""));
                // Only sixteen characters are checked, which covers the first four groups. A fifth
                // group may be present or missing and is never compared.
                if (GetTextLength(text) < 16)
                    return false;
                // EnsureSystemDataCollected runs before the comparisons, after the cheap null and
                // length checks. The expected parts FirstKeyPart, ThirdKeyPart, SecondKeyParts and
                // FourthKeyPart are all read after this call.
                EnsureSystemDataCollected();
                // The first and third groups must equal one fixed value each. The second and
                // fourth groups only need to appear in a list. Each check is skipped when its flag
                // is false, so with all four flags false any key of sixteen or more characters
                // passes.
                if (checkFirst && NotEqualText(SubstringOf(text, 0, 4), FirstKeyPart))
                    return false;
                if (checkSecond && !ListContains(SecondKeyParts, SubstringOf(text, 4, 4)))
                    return false;
                if (checkThird && NotEqualText(SubstringOf(text, 8, 4), ThirdKeyPart))
                    return false;
                if (checkFourth && !ListContains(FourthKeyPart, SubstringOf(text, 12, 4)))
                    return false;
                return true;
            }
        }
    }
}
