namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        // Caches of the identity readers (BigIntegerOps.IdentityValues.cs and
        // BigIntegerOps.NetworkValues.cs). Each value is read once per process; its flag says
        // whether it has been read.
        private static bool boardSerialLoaded;
        /// <summary>
        /// Each value is held as an object, so a reader may store a result of any type. Check the
        /// matching flag, not the value, to tell whether a value has been read yet.
        /// </summary>
        private static object cachedBoardSerial = "";

        private static bool cachedWmiValueWithFallbackReady;
        private static object cachedWmiValueWithFallback = "";

        private static bool cachedRegistryDerivedValueReady;
        private static object cachedRegistryDerivedValue = "";

        private static bool cachedCompositeIdReady;
        private static object cachedCompositeId = "";

        private static bool cachedMachineKeyReady;
        private static object cachedMachineKey = "";

        private static bool cachedSecondaryValueReady;
        private static object cachedSecondaryValue = "";

        private static bool cachedTertiaryValueReady;
        private static object cachedTertiaryValue = "";

        private static bool cachedMacAddressReady;
        private static object cachedMacAddress = "";

        private static bool cachedMachineIdentifierReady;
        private static object cachedMachineIdentifier = "";

        private static bool cachedIpAddressReady;
        private static object cachedIpAddress = "";

        private static bool adapterMacCacheReady;
        private static object adapterMacCache = "";

        private static bool cachedFallbackMacAddressReady;
        private static object cachedFallbackMacAddress = "";
    }
}
