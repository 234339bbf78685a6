namespace StringTable
{
    internal static partial class StringLookup
    {
        // Not a string: the digest ColorCodec.TransformValue takes of hardware values.
        internal static object Resolve(object bytes)
        {
            return App.HardwareIdentity.BigIntegerOps.ComputeDigest(bytes);
        }
    }
}
