namespace CANBusDriver
{
    /// <summary>
    /// Nominal (arbitration) rates; each value is the rate in bit/s.
    /// </summary>
    public enum CANBaudrate : uint
    {
        CANBaudrate_5K = 5000,
        CANBaudrate_10K = 10000,
        CANBaudrate_20K = 20000,
        CANBaudrate_50K = 50000,
        CANBaudrate_100K = 100000,
        CANBaudrate_125K = 125000,
        CANBaudrate_250K = 250000,
        CANBaudrate_500K = 500000,
        CANBaudrate_800K = 800000,
        CANBaudrate_1000K = 1000000,
        CAN_DEFAULT_BAUDRATE = CANBaudrate_500K,
    }

    /// <summary>
    /// CAN FD data phase rates; each value is the rate in bit/s, and the names are those of
    /// ZLGCAN.kDbitTiming, which the driver parses them as.
    /// </summary>
    public enum CANDataBaudrate : uint
    {
        Dbit_1Mbps = 1000000,
        Dbit_2Mbps = 2000000,
        Dbit_4Mbps = 4000000,
        Dbit_5Mbps = 5000000,
    }
}
