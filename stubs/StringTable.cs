// Stand-in for the protected build's encrypted string table, which this source does not hold.
// No string is decoded here: every id answers the placeholder "#" + id.
namespace StringTable
{
    internal static partial class StringLookup
    {
        internal static string GetString(int id)
        {
            return "#" + id;
        }

        internal static string Get(int id)
        {
            return GetString(id);
        }

        internal static string iAGT7PZUW(int id)
        {
            return GetString(id);
        }

    }
}
