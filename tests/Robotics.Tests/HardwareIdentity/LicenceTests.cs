using System;
using System.IO;
using System.Text;
using App.HardwareIdentity;
using StringTable;
using Xunit;

namespace Robotics.Tests
{
    // Licence documents. The hidden bracket and spacer strings are placeholders here, so a
    // document saved by the library is one line that the reader skips; the read-back tests use
    // documents in the reader's own form ("[group]" and "key=value" lines).
    public class LicenceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own directory, deleted
        /// in Dispose.
        /// </summary>
        private readonly string dir;

        public LicenceTests()
        {
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// PrefixText is relative, NameText is absolute, and FirstMarker is not a path.
        /// </summary>
        private string Document => "[DisplayResources]\nPrefixText=a.bin\nFirstMarker=<none>\nNameText=" + Path.Combine(dir, "n.bin") + "\n";

        private static byte[] Encode(string text)
        {
            // Encode and Decode are inverses when given the same flag. The encoded-document test
            // relies on this.
            return new BigIntegerOps().CompressStream(new MemoryStream(Encoding.UTF8.GetBytes(text)), true);
        }

        private static string Decode(byte[] bytes)
        {
            return Encoding.UTF8.GetString(new BigIntegerOps().DecryptStream(new MemoryStream(bytes), true));
        }

        private static BigIntegerOps.ElementGroup Group(BigIntegerOps.ChunkReader reader)
        {
            return ((BigIntegerOps.ElementGroupCollection)BigIntegerOps.GetGroups(reader))["DisplayResources"];
        }

        private string Envelope(byte[] signature)
        {
            // The group and both keys come from string-table entries 12018, 12066 and 12096. The
            // value under 12066 is the encoded Document, and the value under 12096 is the
            // signature.
            return "[" + StringLookup.GetString(12018) + "]\n"
                + StringLookup.GetString(12066) + "=" + Convert.ToBase64String(Encode(Document)) + "\n"
                + StringLookup.GetString(12096) + "=" + Convert.ToBase64String(signature) + "\n";
        }

        [Fact]
        public void PlainDocumentIsWrittenRelativeAndReadBackAbsolute()
        {
            string doc = Path.Combine(dir, "plain.lic");
            var resources = new BigIntegerOps.DisplayResources();
            resources.PrefixText = Path.Combine(dir, "a.bin");
            resources.FifthMarker = " " + Path.Combine(dir, "e.bin") + " ";
            // Paths are written relative to the document's directory.
            resources.WriteDocument(doc, false);
            string text = File.ReadAllText(doc);
            Assert.Contains("a.bin", text);
            Assert.DoesNotContain(dir, text);
            // The object keeps its absolute entries; the fifth marker comes back trimmed.
            Assert.Equal(Path.Combine(dir, "a.bin"), resources.PrefixText);
            Assert.Equal(Path.Combine(dir, "e.bin"), resources.FifthMarker);

            File.WriteAllText(doc, Document);
            var loaded = new BigIntegerOps.DisplayResources();
            loaded.ApplyPathReplacements(doc);
            // The read-back path uses a literal backslash, so this expects Windows separators.
            Assert.Equal(dir + "\\a.bin", loaded.PrefixText);
            Assert.Equal("<none>", loaded.FirstMarker);
            Assert.Equal(Path.Combine(dir, "n.bin"), loaded.NameText);
            // A key missing from the document reads as "".
            Assert.Equal("", loaded.TagText);
        }

        [Fact]
        public void EncodedDocumentIsWrittenAndReadBack()
        {
            var resources = new BigIntegerOps.DisplayResources();
            resources.PrefixText = Path.Combine(dir, "a.bin");
            resources.WriteDocument(Path.Combine(dir, "encoded.lic"), true);
            resources.WriteDocument(Path.Combine(dir, "plain.lic"), false);
            Assert.Equal(File.ReadAllText(Path.Combine(dir, "plain.lic")), Decode(File.ReadAllBytes(Path.Combine(dir, "encoded.lic"))));

            string file = Path.Combine(dir, "handmade.lic");
            byte[] bytes = Encode(Document);
            File.WriteAllBytes(file, bytes);
            var loaded = new BigIntegerOps.DisplayResources();
            loaded.ReadPayload(file);
            Assert.Equal(dir + "\\a.bin", loaded.PrefixText);
            Assert.Equal("<none>", loaded.FirstMarker);
            // Without a file path nothing resolves the relative entry, so PrefixText stays
            // "a.bin".
            loaded.DecompressBuffer(bytes);
            Assert.Equal("a.bin", loaded.PrefixText);
            Assert.Equal("a.bin", Group(loaded.ReadFileReader(file)).GetValue("PrefixText"));
            Assert.Equal("<none>", Group(loaded.CreateReader(bytes)).GetValue("FirstMarker"));
        }

        [Fact]
        public void UnsignedPayloadIsDecodedAndValidated()
        {
            var resources = new BigIntegerOps.DisplayResources();
            resources.LoadedAsSigned = true;
            // Unsigned loading clears LoadedAsSigned and, with no file path, keeps PrefixText
            // relative.
            resources.ProcessPayload(Encode(Document), false, new BigIntegerOps.DisplayResources());
            Assert.Equal("a.bin", resources.PrefixText);
            Assert.Equal(Path.Combine(dir, "n.bin"), resources.NameText);
            Assert.False(resources.LoadedAsSigned);
        }

        [Theory]
        [InlineData("ProcessPayload")]
        [InlineData("ProcessSafely")]
        [InlineData("LoadFile")]
        public void SignedPayloadIsRefusedWithoutKey(string method)
        {
            var owner = new BigIntegerOps.DisplayResources();
            var resources = new BigIntegerOps.DisplayResources();
            BigIntegerOps.Builder holder = resources.Fallback;
            // A zero-filled 16-byte signature.
            byte[] payload = Encode(Envelope(new byte[16]));
            string file = Path.Combine(dir, "signed.lic");
            File.WriteAllBytes(file, payload);
            if (method == "ProcessPayload") resources.ProcessPayload(payload, true, owner);
            if (method == "ProcessSafely") resources.ProcessSafely(payload, true, owner);
            if (method == "LoadFile") resources.LoadFile(file, true, owner);
            // Refusal replaces Fallback with a new Builder.
            Assert.NotSame(holder, resources.Fallback);
            Assert.True(resources.LoadedAsSigned);
            // The refused content is not read.
            Assert.Equal("", resources.PrefixText);
        }

        [Fact]
        public void KeySizedSignatureFindsNoKeyAndMissingFileResetsHolder()
        {
            var resources = new BigIntegerOps.DisplayResources();
            byte[] payload = Encode(Envelope(new byte[128]));
            // A 128-byte signature makes ProcessPayload throw ArgumentException. ProcessSafely
            // catches it, replaces Fallback and leaves LoadedAsSigned false.
            Assert.Throws<ArgumentException>(() => resources.ProcessPayload(payload, true, resources));
            BigIntegerOps.Builder holder = resources.Fallback;
            resources.ProcessSafely(payload, true, resources);
            Assert.NotSame(holder, resources.Fallback);
            Assert.False(resources.LoadedAsSigned);
            holder = resources.Fallback;
            // A missing file does not throw, but Fallback is still replaced.
            resources.LoadFile(Path.Combine(dir, "missing.lic"), true, resources);
            Assert.NotSame(holder, resources.Fallback);
        }
    }
}
