using System;
using IxriRia;

namespace CANBusDriver
{
    /// <summary>
    /// Base of the CAN drivers: the channel settings a driver reads when it connects, the
    /// received and sent frame events, and the operations every driver implements.
    /// </summary>
    public abstract class CANDriver
    {
        public ushort ChannelId { get; set; }

        public CANBaudrate BaudRate { get; set; } = CANBaudrate.CAN_DEFAULT_BAUDRATE;

        /// <summary>
        /// Data phase rate of a CAN FD channel.
        /// </summary>
        public CANDataBaudrate DataBitRateFd { get; set; } = CANDataBaudrate.Dbit_1Mbps;

        public bool IsFD { get; set; }

        public uint DeviceIndex { get; set; }

        public QUABENO_Device_Type QuabeNoDeviceType { get; set; }

        public QuabenoNetConfig QuabenoNetConfig { get; set; }

        public bool Connected { get; set; }

        public event Action<CANFrame> CANReceived;

        public event Action<CANFrame> CANSent;

        protected void fireCANReceived(CANFrame frame)
        {
            CANReceived?.Invoke(frame);
        }

        protected void fireCANSent(CANFrame frame)
        {
            CANSent?.Invoke(frame);
        }

        public abstract CANStatus Connect(bool B_TRACE = false);

        public abstract CANStatus DisConnect();

        public abstract CANStatus Write(CANFrame msg);

        public abstract CANStatus Reset();

        public abstract CANStatus GetCanStatus();
    }
}
