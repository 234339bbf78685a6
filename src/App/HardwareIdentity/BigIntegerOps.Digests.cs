using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        /// <summary>
        /// The MD5 digest (16 bytes) of the given bytes. ComposeByteDigest and the fragments of
        /// ColorCodec.CollectSystemData (through StringLookup.Resolve) both take it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] ComputeDigest(object bytes) =>
            MD5.Create().ComputeHash((byte[])bytes);

        /// <summary>
        /// The digest of a key text, taken of its Unicode bytes as the fragments are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ProcessValue(object text) =>
            ComputeDigest(ColorCodec.EncodeText(ColorCodec.GetUnicodeEncoding(), text));

        /// <summary>
        /// Reverses the bytes in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReverseBytes(object bytes) =>
            Array.Reverse((byte[])bytes);

        /// <summary>
        /// The protection runtime's start-up hook, run before the digests are taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Prepare(bool startup) =>
            Bootstrap.Initializer.Prepare();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BytesToString(object bytes) =>
            new string(Array.ConvertAll((byte[])bytes, ByteToChar));

        /// <summary>
        /// The machine's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadMachineIdentifier() =>
            Environment.MachineName;

        /// <summary>
        /// The bytes of a document saved as text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SaveReportToBytes(object report)
        {
            MemoryStream stream = new MemoryStream();
            DisplayResources.SaveReport(report, new StreamWriter(stream));
            return stream.ToArray();
        }
    }
}
