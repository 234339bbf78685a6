namespace CANBusDriver
{
    public interface ICANDriverProvider
    {
        string Name { get; }

        int Channel { get; }

        CANDriver GetCANDriver(int channel);

        CANDriver GetCANDriver(int channel, CANBaudrate baudrate, bool isFD);
    }
}
