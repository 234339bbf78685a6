using ProcessDevice.CANBusDriver;

namespace CANBusDriver
{
    /// <summary>
    /// One frame as the drivers send and receive it. DLC is set on classic frames and Length on
    /// FD frames; Time is the adapter's receive timestamp.
    /// </summary>
    public class CANFrame
    {
        public uint Id { get; set; }

        public byte[] Data { get; set; }

        public byte DLC { get; set; }

        public byte Length { get; set; }

        public ulong Time { get; set; }

        public CANMessageType MSGTYPE { get; set; }
    }
}
