// Stand-in for the protection runtime's start-up hook; nothing protected ships with this source.
namespace Bootstrap
{
    internal static class Initializer
    {
        internal static void Prepare()
        {
        }
    }
}
