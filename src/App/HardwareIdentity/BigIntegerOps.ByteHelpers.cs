using System.Runtime.CompilerServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        internal static class ByteHelpers
        {
            private static uint[] crcTable;

            /// <summary>
            /// Builds the CRC-32 table (reflected polynomial 0xEDB88320) on the first call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void UpdateWithPolynomial()
            {
                if (crcTable != null)
                    return;
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }

            /// <summary>
            /// The CRC-32 of the Unicode bytes of a key text, as four bytes, most significant
            /// first. UpdateWithPolynomial must have run.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object TransformBytes(object text)
            {
                byte[] data = (byte[])ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), text);
                uint crc = 0xFFFFFFFFu;
                for (int i = 0; i < data.Length; i++)
                    crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
                crc ^= 0xFFFFFFFFu;
                return new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc };
            }
        }
    }
}
