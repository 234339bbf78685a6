namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        // Caches of the identity readers (App.HardwareIdentity.cs and BigIntegerOps.3.cs). Each value
        // is read once per process; its flag says whether it has been read.
        private static bool boardSerialLoaded;
        private static object cachedBoardSerial = "";

        private static bool cachedPayloadReady;
        private static object cachedPayload = "";

        private static bool cachedChecksumReady;
        private static object cachedChecksum = "";

        private static bool cachedMarkerReady;
        private static object cachedCompositeId = "";

        private static bool cachedOffsetReady;
        private static object jEXdlPritr = "";

        private static bool MF5deksTWV;
        private static object cachedSecondaryValue = "";

        private static bool cachedBlockReady;
        private static object cachedBlock = "";

        private static bool cachedBufferReady;
        private static object cachedBuffer = "";

        private static bool cachedStreamReady;
        private static object cachedStream = "";

        private static bool cachedHeaderReady;
        private static object cachedHeader = "";

        private static bool adapterMacCacheReady;
        private static object adapterMacCache = "";

        private static bool cachedDigestReady;
        private static object cachedDigest = "";
    }
}
