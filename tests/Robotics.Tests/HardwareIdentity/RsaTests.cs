using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using App.HardwareIdentity;
using Xunit;

namespace Robotics.Tests
{
    public class RsaTests
    {
        /// <summary>
        /// One shared 1024-bit key, so every block and signature in these tests is 128 bytes.
        /// </summary>
        private static readonly RSACryptoServiceProvider Framework = new RSACryptoServiceProvider(1024);
        private static readonly RSAParameters Key = Framework.ExportParameters(true);

        // BigIntegerHelpers is private to BigIntegerOps and nothing internal reaches it.
        private static object Helper(string name, params object[] arguments)
        {
            MethodInfo method = typeof(BigIntegerOps).GetNestedType("BigIntegerHelpers", BindingFlags.NonPublic).GetMethod(name);
            try
            {
                return method.Invoke(null, arguments);
            }
            catch (TargetInvocationException exception)
            {
                // Rethrows the inner exception so Assert.Throws sees the helper's own exception
                // type rather than TargetInvocationException.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                // Never reached, because Throw always throws, but the compiler still requires the
                // method to end in a throw or return.
                throw;
            }
        }

        private static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        private static uint[] Words(object number)
        {
            BigIntegerOps.BigNumber value = (BigIntegerOps.BigNumber)number;
            // Data can hold more words than Length, so only the significant words are compared.
            return value.Data.Take((int)value.Length).ToArray();
        }

        private static byte[] Trim(byte[] bytes)
        {
            // The cipher exports values without leading zero bytes, so framework values are
            // trimmed before comparing. Null stays null.
            return bytes?.SkipWhile(b => b == 0).ToArray();
        }

        // 00 01 FF..FF 00, the MD5 DigestInfo prefix, the hash: the block a PKCS#1 v1.5 MD5 signature encrypts.
        private static byte[] SignatureBlock(byte[] data)
        {
            // 18 prefix bytes and a 16-byte hash give 34 bytes, so the zero separator sits at
            // index 93 and indices 2 to 92 are 0xFF.
            byte[] digestInfo = Hex("3020300C06082A864886F70D020505000410").Concat(MD5.Create().ComputeHash(data)).ToArray();
            byte[] block = Enumerable.Repeat((byte)0xFF, 128).ToArray();
            block[0] = 0;
            block[1] = 1;
            block[128 - digestInfo.Length - 1] = 0;
            digestInfo.CopyTo(block, 128 - digestInfo.Length);
            return block;
        }

        [Theory]
        [InlineData(0xFFFFFFFFu, new uint[] { 0xFFFFFFFEu, 1u })]
        [InlineData(0x7FFFFFFFu, new uint[] { 0xFFFFFFFEu })]
        public void MultiplyByWordCarriesIntoNewWord(uint word, uint[] expected)
        {
            // 0xFFFFFFFF * 2 = 0x1_FFFFFFFE needs a second word, low word first. 0x7FFFFFFF * 2 =
            // 0xFFFFFFFE still fits in one word.
            Assert.Equal(expected, Words(Helper("MultiplyByWord", (BigIntegerOps.BigNumber)word, 2u)));
        }

        [Theory]
        [InlineData("30", "24", "0C")]
        [InlineData("060000000000000000", "040000000000000000", "020000000000000000")]
        [InlineData("0100000000", "0300000006", "02")]
        public void BinaryGcdFindsGreatestCommonDivisor(string first, string second, string gcd)
        {
            // Hex strings are read big-endian. In the last case gcd(2^32, 3*2^32 + 6) = gcd(2^32,
            // 6) = 2.
            object result = Helper("BinaryGcd", new BigIntegerOps.BigNumber(Hex(first)), new BigIntegerOps.BigNumber(Hex(second)));
            Assert.Equal(Words(new BigIntegerOps.BigNumber(Hex(gcd))), Words(result));
        }

        [Theory]
        [InlineData(3u, 7u, 5u)]
        [InlineData(6u, 9u, 0u)]
        public void ModInverseCoreGivesInverseOrZero(uint value, uint modulus, uint inverse)
        {
            // 3 * 5 = 15, which is 1 mod 7. 6 and 9 share the factor 3, so there is no inverse and
            // the result is 0.
            Assert.Equal(inverse, Helper("ModInverseCore", (BigIntegerOps.BigNumber)value, modulus));
        }

        [Fact]
        public void ModularInverseInvertsOverMultiWordModulus()
        {
            // InverseQ is q^-1 mod p, so inverting Q modulo P must reproduce it.
            object inverse = Helper("ModularInverse", new BigIntegerOps.BigNumber(Key.Q), new BigIntegerOps.BigNumber(Key.P));
            Assert.Equal(Words(new BigIntegerOps.BigNumber(Key.InverseQ)), Words(inverse));

            // 3 * 2^64 shares the factor 3 with 6, so no inverse exists.
            BigIntegerOps.BigNumber shared = new BigIntegerOps.BigNumber(Hex("030000000000000000"));
            ArithmeticException error = Assert.Throws<ArithmeticException>(() => Helper("ModularInverse", (BigIntegerOps.BigNumber)6u, shared));
            Assert.Equal("#2516", error.Message);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ImportExportRoundTripsFrameworkKey(bool includePrivate)
        {
            BigIntegerOps.RsaCipher cipher = new BigIntegerOps.RsaCipher();
            cipher.ImportParameters(Framework.ExportParameters(includePrivate));
            RSAParameters exported = cipher.ExportParameters(includePrivate);
            Assert.Equal(Key.Modulus, exported.Modulus);
            Assert.Equal(Trim(Key.Exponent), exported.Exponent);
            // A public-only export leaves every private field null.
            Assert.Equal(includePrivate ? Trim(Key.D) : null, exported.D);
            Assert.Equal(includePrivate ? Trim(Key.P) : null, exported.P);
            Assert.Equal(includePrivate ? Trim(Key.Q) : null, exported.Q);
            Assert.Equal(includePrivate ? Trim(Key.DP) : null, exported.DP);
            Assert.Equal(includePrivate ? Trim(Key.DQ) : null, exported.DQ);
            Assert.Equal(includePrivate ? Trim(Key.InverseQ) : null, exported.InverseQ);
        }

        [Fact]
        public void EncryptThenDecryptGivesInputBackAndMatchesFramework()
        {
            BigIntegerOps.RsaCipher cipher = new BigIntegerOps.RsaCipher();
            cipher.ImportParameters(Key);
            byte[] data = Encoding.ASCII.GetBytes("payload");
            byte[] block = SignatureBlock(data);

            // The block starts 00 01, so it stays below the modulus, whose first byte is at least
            // 0x80.
            byte[] encrypted = cipher.EncryptValue(block);
            Assert.Equal(block, cipher.DecryptValue(encrypted));
            // The framework's signature is the raw private-key operation on the same block.
            byte[] signature = Framework.SignData(data, "MD5");
            Assert.Equal(signature, cipher.DecryptValue(block));
            Assert.Equal(block, cipher.EncryptValue(signature));
        }

        [Theory]
        [InlineData("wrong length", "#2048")]
        [InlineData("no modulus", "#2120")]
        [InlineData("no private exponent", "#2192")]
        [InlineData("not below modulus", "#2146")]
        public void BadInputThrowsArgumentException(string fault, string message)
        {
            BigIntegerOps.RsaCipher cipher = new BigIntegerOps.RsaCipher();
            if (fault != "no modulus")
            {
                cipher.ImportParameters(Framework.ExportParameters(fault != "no private exponent"));
            }
            Func<byte[], byte[]> run = fault == "no private exponent" ? (Func<byte[], byte[]>)cipher.DecryptValue : cipher.EncryptValue;
            // 127 bytes is one short of the modulus size. The modulus itself is equal to, not
            // below, the modulus.
            byte[] input = fault == "wrong length" ? new byte[127] : fault == "not below modulus" ? Key.Modulus : new byte[128];
            Assert.Equal(message, Assert.Throws<ArgumentException>(() => run(input)).Message);
        }

        [Theory]
        [InlineData(-1, -1, true)]
        [InlineData(3, -1, false)]
        [InlineData(-1, 127, false)]
        public void VerifyEncodedHashChecksFrameworkMd5Signature(int changedDataByte, int changedSignatureByte, bool accepted)
        {
            byte[] data = Encoding.ASCII.GetBytes("licence data");
            byte[] signature = Framework.SignData(data, "MD5");
            BigIntegerOps.RsaCipher cipher = new BigIntegerOps.RsaCipher();
            // Verification needs only the public key.
            cipher.ImportParameters(Framework.ExportParameters(false));
            if (changedDataByte >= 0)
            {
                data[changedDataByte] ^= 1;
            }
            if (changedSignatureByte >= 0)
            {
                signature[changedSignatureByte] ^= 1;
            }
            Assert.Equal(accepted, cipher.VerifyEncodedHash(data, signature));
        }
    }
}
