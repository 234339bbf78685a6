using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using App.HardwareIdentity;
using StringTable;
using Xunit;
using ColorCodec = App.HardwareIdentity.BigIntegerOps.ColorCodec;

namespace Robotics.Tests
{
    // This machine has no WMI instances (stubs/Wmi.cs) and no iphlpapi, so every WMI-backed part
    // reads "" and the machine-name part reads Environment.MachineName. Hidden strings read as
    // their placeholders: the separator is "#1156" and the byte formats "#1162"/"#1798" are
    // custom numeric formats ("#" plus literal digits).
    public class IdentityTests
    {
        /// <summary>
        /// Groups in keys and tokens are split on this string-table entry, not on a fixed
        /// character.
        /// </summary>
        private static readonly string Separator = StringLookup.GetString(1156);

        /// <summary>
        /// Builds a group the way tokens do: two hash bytes, each formatted with entry 1162,
        /// concatenated.
        /// </summary>
        private static string Fragment(byte[] hash, int first, int second) =>
            hash[first].ToString(StringLookup.GetString(1162)) + hash[second].ToString(StringLookup.GetString(1162));

        [Fact]
        public void HardwareReportAndInventoryRunToTheirResultAndSaveTheFile()
        {
            BigIntegerOps ops = new BigIntegerOps();
            byte[] report = ops.BuildHardwareReport();
            // The hardware code is the report's bytes rendered by BytesToText.
            Assert.Equal(BigIntegerOps.BytesToText(report), ops.GetHardwareCode());
            // With no WMI instances the inventory has no groups.
            Assert.Equal(0, BigIntegerOps.CollectInventory().Groups.Count);

            string path = Path.Combine(Path.GetTempPath(), "identity-report-" + Guid.NewGuid() + ".txt");
            try
            {
                BigIntegerOps.SaveReportToFile(path);
                Assert.True(File.Exists(path));
                // The saved file holds the report bytes unchanged.
                Assert.Equal(report, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void KeysAreFiveGroupsOfFourJoinedBySeparatorAndStable()
        {
            // Repeated calls read the same machine values, so the key does not change.
            string key = ColorCodec.ResolveKey();
            Assert.Equal(key, ColorCodec.ResolveKey());
            // ResolveKey reads the same flags as BuildKeyFromBytes(true, true, true, false).
            Assert.Equal(key, ColorCodec.BuildKeyFromBytes(true, true, true, false));
            foreach (string built in new[]
            {
                key,
                ColorCodec.BuildKeyFromBytes(true, true, true, true),
                ColorCodec.BuildKeyAlternate(true, true, true, true),
                ColorCodec.BuildKeyWithHeader(true, true, true, true),
            })
            {
                string[] groups = built.Split(new[] { Separator }, StringSplitOptions.None);
                Assert.Equal(5, groups.Length);
                Assert.All(groups, group => Assert.Equal(4, group.Length));
            }
            Assert.Equal(ColorCodec.BuildKeyWithHeader(false, true, false, true), ColorCodec.BuildKeyWithHeader(false, true, false, true));
        }

        [Fact]
        public void TokensHoldThePartsTheirFlagsSelect()
        {
            string machine = Environment.MachineName;
            // Every sub-part of the composite part reads empty, so the part is just its joining
            // separators.
            string composite = Separator + Separator;
            // With every flag off the token is empty, with no stray separators.
            Assert.Equal("", BigIntegerOps.BuildFirstToken(false, false, false, false));
            // The empty first part adds no separator before the machine name.
            Assert.Equal(machine, BigIntegerOps.BuildFirstToken(true, false, false, true));
            Assert.Equal(composite + Separator + machine, BigIntegerOps.BuildFirstToken(false, false, true, true));
            // The fourth part (GetFallbackMacAddress) is empty here but follows a non-empty text, so its
            // separator is added.
            Assert.Equal(composite + Separator, BigIntegerOps.BuildSecondToken(true, true, true, true));
            Assert.Equal(composite + Separator, ColorCodec.ResolveFallback(true, true, true, true));
            // The registry-derived part is the machine key and secondary value joined by the separator.
            Assert.Equal(Separator + Separator + Separator + machine, BigIntegerOps.BuildSelectorText(true, true, true, true));
            Assert.Equal(Separator, BigIntegerOps.BuildFilterText(false, true, false, false));
            Assert.Equal(machine, BigIntegerOps.BuildFilterText(true, false, false, true));
        }

        [Fact]
        public void ResolveTokenTakesBytesThreeAndElevenOfTheMd5OfEachPart()
        {
            string token = ColorCodec.ResolveToken(true, true, true, true);
            Assert.Equal(token, ColorCodec.ResolveToken(true, true, true, true));
            string[] groups = token.Split(new[] { Separator }, StringSplitOptions.None);
            Assert.Equal(5, groups.Length);
            // Encoding.Unicode is UTF-16 little-endian, and every part is hashed in that encoding.
            byte[] empty = MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(""));
            byte[] composite = MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(Separator + Separator));
            // Groups 0, 1 and 3 come from empty parts and group 2 from the composite part.
            Assert.Equal(Fragment(empty, 3, 11), groups[0]);
            Assert.Equal(Fragment(empty, 3, 11), groups[1]);
            Assert.Equal(Fragment(composite, 3, 11), groups[2]);
            Assert.Equal(Fragment(empty, 3, 11), groups[3]);
            // The fifth group is a check over the first four groups, each followed by a separator.
            // It takes hash bytes 1 and 9 instead of 3 and 11.
            string head = string.Join(Separator, groups.Take(4)) + Separator;
            Assert.Equal(Fragment(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(head)), 1, 9), groups[4]);

            // A skipped first part seeds the text with entry 1170.
            string seeded = ColorCodec.ResolveAlias(false, true, true, true);
            Assert.StartsWith(StringLookup.GetString(1170) + Fragment(empty, 3, 11), seeded);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("ABCD-EFGH-IJK")]
        public void ValidateKeyPartsRefusesNullAndShortKeys(string key)
        {
            // With every flag off only the key's shape can refuse it.
            Assert.False(ColorCodec.ValidateKeyParts(key, false, false, false, false));
        }

        [Fact]
        public void ValidateKeyPartsPassesLongKeyWithoutFlagsAndRefusesOtherGroups()
        {
            // Four four-character groups pass when no flag asks for a machine check.
            Assert.True(ColorCodec.ValidateKeyParts("abcd" + Separator + "efgh" + Separator + "ijkl" + Separator + "mnop", false, false, false, false));
            // The machine's fragments are two bytes formatted with entry 1162; with its
            // placeholder each byte gives at least four characters, so no four-character group
            // can equal a fragment and every flagged check refuses, even the key ResolveToken
            // builds from the same values.
            string token = ColorCodec.ResolveToken(true, true, true, true);
            Assert.False(ColorCodec.ValidateKeyParts(token, true, false, false, false));
            Assert.False(ColorCodec.ValidateKeyParts(token, false, false, true, false));
            Assert.False(ColorCodec.ValidateKeyParts(token, false, false, false, true));
            Assert.False(ColorCodec.ValidateKeyParts("0000" + "1111" + "2222" + "3333", false, true, false, false));
        }

        [Fact]
        public void Sha256FormsDescribeOneDigestOfTheUnicodeInput()
        {
            byte[] expected = SHA256.Create().ComputeHash(Encoding.Unicode.GetBytes("licence text"));
            Assert.Equal(expected, BigIntegerOps.ComputeSha256Bytes("licence text"));
            Assert.Equal(BitConverter.ToString(expected), BigIntegerOps.ComputeSha256Hex("licence text"));
            Assert.Equal(Convert.ToBase64String(expected), BigIntegerOps.ComputeSha256Base64("licence text"));
            // ComputeSha256Digest is not the plain SHA-256 of the Unicode input that the other
            // three forms share.
            Assert.NotEqual(expected, BigIntegerOps.ComputeSha256Digest("licence text"));
        }

        [Fact]
        public void DateCodeEncodesButEntry1814StopsTheDecode()
        {
            string code = BigIntegerOps.EncodeDateCode(new DateTime(2024, 3, 9));
            // The code's length is always a multiple of three, and the code holds digits only.
            Assert.Equal(0, code.Length % 3);
            Assert.True(code.All(char.IsDigit));
            // DecodeDateCode joins the two year bytes formatted with entry 1814; its placeholder
            // appends literal digits, so the joined text overflows Int32.
            Assert.Throws<OverflowException>(() => BigIntegerOps.DecodeDateCode(code));
        }

        [Fact]
        public void EncryptToTextUndoesItselfAndDecryptToTextGivesTheSha256Base64()
        {
            byte[] key = { 1, 2, 3, 4, 5 };
            string cipher = BigIntegerOps.EncryptToText("plain text", key);
            Assert.NotEqual("plain text", cipher);
            // The same key applied twice restores the text and keeps its length, while a different
            // key does not restore it.
            Assert.Equal("plain text".Length, cipher.Length);
            Assert.Equal("plain text", BigIntegerOps.EncryptToText(cipher, key));
            Assert.NotEqual("plain text", BigIntegerOps.EncryptToText(cipher, new byte[] { 9 }));
            // Applied to the cipher, DecryptToText gives the SHA-256 Base64 of the plain text, not
            // the plain text itself.
            Assert.Equal(BigIntegerOps.ComputeSha256Base64("plain text"), BigIntegerOps.DecryptToText(cipher, key));
        }

        [Fact]
        public void DecompressToTextAndBytesToText()
        {
            string format = StringLookup.GetString(1798);
            byte[] data = { 0, 7, 171 };
            // Each byte is formatted with entry 1798 and the results are concatenated with no
            // separator.
            Assert.Equal(((byte)0).ToString(format) + ((byte)7).ToString(format) + ((byte)171).ToString(format), BigIntegerOps.BytesToText(data));

            MemoryStream compressed = new MemoryStream();
            // leaveOpen keeps the MemoryStream readable, and disposing the GZipStream writes its
            // footer before ToArray.
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress, true))
                gzip.Write(data, 0, data.Length);
            Assert.Equal(BigIntegerOps.BytesToText(data), BigIntegerOps.DecompressToText(compressed.ToArray()));
        }

        [Fact]
        public void ParseColorAndToHexString()
        {
            // Three three-digit decimal channels, so "012200255" gives red 12, green 200 and blue
            // 255.
            Color color = ColorCodec.ParseColor("012200255");
            Assert.Equal(Color.FromArgb(12, 200, 255), color);
            string format = StringLookup.GetString(1798);
            Assert.Equal(((byte)12).ToString(format) + ((byte)200).ToString(format) + ((byte)255).ToString(format), ColorCodec.ToHexString(color));
        }

        [Fact]
        public void DrawIconDrawsTheIconOnTheGraphics()
        {
            using (Bitmap bitmap = new Bitmap(48, 48))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    ColorCodec.DrawIcon(SystemIcons.Error, graphics);
                }
                bool drawn = false;
                // Any non-white pixel in the top-left 32×32 area counts as the icon having been
                // drawn.
                for (int x = 0; x < 32 && !drawn; x++)
                    for (int y = 0; y < 32 && !drawn; y++)
                        drawn = bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb();
                Assert.True(drawn);
            }
        }
    }
}
