// Stand-in for the protected build's encrypted string table, which this source does not hold.
// No string is decoded here: every id answers the placeholder "#" + id.
namespace StringTable
{
    internal static class StringLookup
    {
        internal static string GetString(int id)
        {
            return "#" + id;
        }

        internal static string Get(int id)
        {
            return GetString(id);
        }

        // Not a string: the digest ColorCodec.TransformValue takes of hardware values (MD5).
        internal static object Resolve(object bytes)
        {
            return App.HardwareIdentity.BigIntegerOps.ComputeDigest(bytes);
        }
    }
}
