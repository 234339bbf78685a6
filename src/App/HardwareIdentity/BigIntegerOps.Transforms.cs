using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        // The stream transforms. Each flag tells whether the whole buffer is read from its start
        // (true, as every caller passes) or from the stream's current position.

        /// <summary>
        /// XORs the bytes with a keystream made of the SHA-256 digests of the key followed by a
        /// block counter. Running it again with the same key gives the input back, so encryption
        /// and decryption call it alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] EncryptStream(MemoryStream stream, byte[] key, bool fromStart)
        {
            byte[] data = ReadRest(stream, fromStart);
            byte[] block = new byte[key.Length + 4];
            key.CopyTo(block, 0);
            SHA256 sha = SHA256.Create();
            byte[] pad = null;
            for (int i = 0; i < data.Length; i++)
            {
                if (i % 32 == 0)
                {
                    int counter = i / 32;
                    block[key.Length] = (byte)counter;
                    block[key.Length + 1] = (byte)(counter >> 8);
                    block[key.Length + 2] = (byte)(counter >> 16);
                    block[key.Length + 3] = (byte)(counter >> 24);
                    pad = sha.ComputeHash(block);
                }
                data[i] ^= pad[i % 32];
            }
            return data;
        }

        /// <summary>
        /// The decrypt twin of EncryptStream: the same keystream undoes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DecryptWithKey(MemoryStream stream, byte[] key, bool fromStart) =>
            EncryptStream(stream, key, fromStart);

        /// <summary>
        /// Inflates raw Deflate data: the bytes of a date code (see EncodeDateBytes).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DecryptPayload(MemoryStream stream, bool fromStart) =>
            ReadAll(new DeflateStream(new MemoryStream(ReadRest(stream, fromStart)), CompressionMode.Decompress));

        /// <summary>
        /// Decompresses GZip data: licence documents and compressed text (see CompressStream).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] DecryptStream(MemoryStream stream, bool fromStart) =>
            ReadAll(new GZipStream(new MemoryStream(ReadRest(stream, fromStart)), CompressionMode.Decompress));

        /// <summary>
        /// The encoder DecryptStream undoes: GZip compression.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] CompressStream(MemoryStream stream, bool fromStart)
        {
            byte[] data = ReadRest(stream, fromStart);
            MemoryStream output = new MemoryStream();
            using (GZipStream compressor = new GZipStream(output, CompressionMode.Compress, true))
                compressor.Write(data, 0, data.Length);
            return output.ToArray();
        }

        /// <summary>
        /// The inverse of DecodeDateCode's reading: the bytes are deflated (what DecryptPayload
        /// inflates) and each deflated byte is written as three decimal digits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeDateBytes(object bytes)
        {
            byte[] data = (byte[])bytes;
            MemoryStream output = new MemoryStream();
            using (DeflateStream deflater = new DeflateStream(output, CompressionMode.Compress, true))
                deflater.Write(data, 0, data.Length);
            StringBuilder text = new StringBuilder();
            foreach (byte value in output.ToArray())
                text.Append(value.ToString("D3"));
            return text.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ReadRest(MemoryStream stream, bool fromStart)
        {
            if (fromStart)
                SetStreamPosition(stream, 0L);
            MemoryStream rest = new MemoryStream();
            stream.CopyTo(rest);
            return rest.ToArray();
        }

        // Reads a decompressing stream to its end and closes it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] ReadAll(Stream source)
        {
            MemoryStream output = new MemoryStream();
            using (source)
                source.CopyTo(output);
            return output.ToArray();
        }
    }
}
