using System.Collections.Concurrent;
using System.Linq;
using CANBusDriver;
using IxriRia;
using ProcessDevice.CANBusDriver;
using Xunit;
using ZLGCAN;

namespace Robotics.Tests
{
    // Each test uses its own simulated adapter (type, index), so what the adapter was given is the test's own.
    public class CanDriverTests
    {
        /// <summary>
        /// Fetches the provider's cached driver for the channel and points it at the simulated
        /// adapter (type, index). Type is a plain int cast to QUABENO_Device_Type, so a test can
        /// also pass a value with no member, such as 99.
        /// </summary>
        static CANDriver Open(IxriRiaProvider provider, int channel, int type, uint index, CANBaudrate rate, bool fd)
        {
            CANDriver driver = provider.GetCANDriver(channel, rate, fd);
            driver.QuabeNoDeviceType = (QUABENO_Device_Type)type;
            driver.DeviceIndex = index;
            return driver;
        }

        /// <summary>
        /// Lists the property paths, init and start calls the simulated adapter received, in the
        /// order given. One string assertion therefore checks both what was sent and its order.
        /// </summary>
        static string Given(int type, uint index)
        {
            return string.Join(" ", Method.GetDevice((uint)type, index).Given);
        }

        [Fact]
        public void GetCANDriver_CachesOneDriverPerChannel_AndSetsRateChannelAndFd()
        {
            IxriRiaProvider provider = new IxriRiaProvider();
            CANDriver driver = provider.GetCANDriver(1);

            // The same channel returns the cached instance, and a different channel gets its own.
            Assert.Same(driver, provider.GetCANDriver(1));
            Assert.NotSame(driver, provider.GetCANDriver(2));
            // Asking again with a rate and FD flag still returns the cached instance, but the
            // later arguments replace its rate and FD setting.
            Assert.Same(driver, provider.GetCANDriver(1, CANBaudrate.CANBaudrate_250K, true));
            Assert.Equal(CANBaudrate.CANBaudrate_250K, driver.BaudRate);
            Assert.Equal((ushort)1, driver.ChannelId);
            Assert.True(driver.IsFD);
        }

        [Fact]
        public void Connect_ClassicAdapter_SetsBaudRateInitsWithTimingPairAndStarts()
        {
            CANDriver driver = Open(new IxriRiaProvider(), 0, 21, 1, CANBaudrate.CANBaudrate_500K, false);

            Assert.Equal(CANStatus.ERROR_OK, driver.Connect());
            Assert.True(driver.Connected);
            // The baud rate property goes in before init, and start comes only after init.
            Assert.Equal("0/baud_rate=500000 0/init 0/start", Given(21, 1));
            QUABENO_CHANNEL_INIT_CONFIG config = Method.GetDevice(21, 1).LastInitConfig;
            Assert.Equal(0u, config.can_type);
            // At 500K the classic init config carries the timing pair 0, 28.
            Assert.Equal(new byte[] { 0, 28 }, new[] { config.can.timing0, config.can.timing1 });
            // Classic adapters open with an all-ones acceptance mask, while network adapters get
            // 0.
            Assert.Equal(0xFFFFFFFFu, config.can.acc_mask);
            driver.DisConnect();
        }

        [Theory]
        [InlineData(99, 0, CANStatus.ERROR_RESOURCE)]   // unknown device type: open fails
        [InlineData(21, 2, CANStatus.ERROR_BUSPASSIVE)] // USBCAN2 has channels 0 and 1: init fails
        public void Connect_Fails(int type, int channel, CANStatus expected)
        {
            // Both cases use index 6, but their types differ, so each case still gets its own
            // adapter.
            CANDriver driver = Open(new IxriRiaProvider(), channel, type, 6, CANBaudrate.CANBaudrate_500K, false);

            // The status shows which step failed: a failed open gives ERROR_RESOURCE and a failed
            // init gives ERROR_BUSPASSIVE. Either way the driver stays disconnected.
            Assert.Equal(expected, driver.Connect());
            Assert.False(driver.Connected);
        }

        [Theory]
        [InlineData(41, CANBaudrate.CANBaudrate_1000K, CANDataBaudrate.Dbit_5Mbps, kAbitTiming.Abit_1Mbps, kDbitTiming.Dbit_5Mbps)]
        [InlineData(43, CANBaudrate.CANBaudrate_500K, CANDataBaudrate.Dbit_2Mbps, kAbitTiming.Abit_500Kbps, kDbitTiming.Dbit_2Mbps)]
        public void Connect_FdAdapter_TakesTimingFromRateNames_AndTerminatesAfterInit(int type, CANBaudrate rate, CANDataBaudrate dataRate, kAbitTiming abit, kDbitTiming dbit)
        {
            CANDriver driver = Open(new IxriRiaProvider(), 0, type, 2, rate, true);
            // Set before Connect, because Connect reads the data rate when it builds the init
            // config.
            driver.DataBitRateFd = dataRate;

            Assert.Equal(CANStatus.ERROR_OK, driver.Connect());
            // On FD adapters canfd_standard is set before init and the termination property after
            // init.
            Assert.Equal("0/canfd_standard=0 0/init 0/initenal_resistance=1 0/start", Given(type, 2));
            QUABENO_CHANNEL_INIT_CONFIG config = Method.GetDevice((uint)type, 2).LastInitConfig;
            Assert.Equal(1u, config.can_type);
            // The timing values are the enum members named like the rates. For example, 1000K with
            // Dbit_5Mbps gives Abit_1Mbps and Dbit_5Mbps.
            Assert.Equal((uint)abit, config.canfd.abit_timing);
            Assert.Equal((uint)dbit, config.canfd.dbit_timing);
            driver.DisConnect();
        }

        [Theory]
        [InlineData(17, 3, QuabenoNetMode.Server, "0/work_mode=1 0/local_port=4001")]
        [InlineData(17, 4, QuabenoNetMode.Client, "0/work_mode=0 0/remote_ip=127.0.0.1 0/remote_port=4002")]
        [InlineData(12, 3, QuabenoNetMode.Client, "0/local_port=4001 0/remote_ip=127.0.0.1 0/remote_port=4002")]
        public void Connect_NetworkAdapter_SetsLinkPathsFromNetConfig(int type, uint index, QuabenoNetMode mode, string paths)
        {
            CANDriver driver = Open(new IxriRiaProvider(), 0, type, index, CANBaudrate.CANBaudrate_500K, false);
            driver.QuabenoNetConfig = new QuabenoNetConfig { QuabenoNetMode = mode, Local_port = "4001", Remote_IP = "127.0.0.1", Remote_port = "4002" };

            Assert.Equal(CANStatus.ERROR_OK, driver.Connect());
            // Type 17 sets work_mode first, then only local_port for a server or the remote pair
            // for a client. Type 12 as a client sets local_port and the remote pair.
            Assert.Equal(paths + " 0/init 0/start", Given(type, index));
            Assert.Equal(0u, Method.GetDevice((uint)type, index).LastInitConfig.can.acc_mask);
            driver.DisConnect();
        }

        [Fact]
        public void ConnectAndDisConnect_Cloud_UsesNoPropertiesAndDropsTheCloudLink()
        {
            CANDriver driver = Open(new IxriRiaProvider(), 0, 46, 0, CANBaudrate.CANBaudrate_500K, false);

            Assert.Equal(CANStatus.ERROR_OK, driver.Connect());
            Assert.Equal("0/init 0/start", Given(46, 0));
            // A static call, so it reports the cloud link for the whole process, not only for this
            // driver.
            Assert.True(Method.ZCLOUD_IsConnected());
            Assert.Equal(CANStatus.ERROR_OK, driver.DisConnect());
            Assert.False(Method.ZCLOUD_IsConnected());
            Assert.False(driver.Connected);
        }

        /// <summary>
        /// Bit 31 of a sent id marks an extended frame and bit 30 a remote frame. They are stripped
        /// from the received id and show up in MSGTYPE, so 0x80000456 sent as standard arrives as
        /// 0x456 with EXTENDED.
        /// </summary>
        [Theory]
        [InlineData(21, 0x123u, CANMessageType.MESSAGE_TYPE_STANDARD, 0x123u, CANMessageType.MESSAGE_TYPE_STANDARD)]
        [InlineData(21, 0x80000456u, CANMessageType.MESSAGE_TYPE_STANDARD, 0x456u, CANMessageType.EXTENDED)]
        [InlineData(21, 0x40000789u, CANMessageType.MESSAGE_TYPE_STANDARD, 0x789u, CANMessageType.REMOTE_FRAME)]
        [InlineData(21, 0x1234567u, CANMessageType.EXTENDED | CANMessageType.REMOTE_FRAME, 0x1234567u, CANMessageType.EXTENDED | CANMessageType.REMOTE_FRAME)]
        [InlineData(41, 0x80000ABCu, CANMessageType.FDF, 0xABCu, CANMessageType.EXTENDED | CANMessageType.FDF)]
        [InlineData(41, 0x1234567u, CANMessageType.EXTENDED | CANMessageType.FDF, 0x1234567u, CANMessageType.EXTENDED | CANMessageType.FDF)]
        public void Write_OtherStartedChannelReceivesTheFrame(int type, uint id, CANMessageType sentType, uint receivedId, CANMessageType receivedType)
        {
            // Both channels open in FD mode exactly when the sent frame is FD.
            bool fd = (sentType & CANMessageType.FDF) != 0;
            IxriRiaProvider provider = new IxriRiaProvider();
            // Channels 0 and 1 of the same simulated adapter (type, index 10): a frame written on
            // one started channel reaches the other.
            CANDriver sender = Open(provider, 0, type, 10, CANBaudrate.CANBaudrate_500K, fd);
            CANDriver receiver = Open(provider, 1, type, 10, CANBaudrate.CANBaudrate_500K, fd);
            BlockingCollection<CANFrame> received = new BlockingCollection<CANFrame>();
            BlockingCollection<CANFrame> sent = new BlockingCollection<CANFrame>();
            // Handlers are attached before Connect so no frame can arrive unobserved.
            receiver.CANReceived += received.Add;
            sender.CANSent += sent.Add;
            // The receiver is started first, so it is listening before the sender writes.
            Assert.Equal(CANStatus.ERROR_OK, receiver.Connect());
            Assert.Equal(CANStatus.ERROR_OK, sender.Connect());
            byte[] data = Enumerable.Range(1, fd ? 12 : 3).Select(i => (byte)i).ToArray();
            // Length is 12 in both cases. The classic frame still arrives with DLC 3, the length
            // of its data, while the FD frame arrives with Length 12.
            CANFrame frame = new CANFrame { Id = id, Data = data, Length = 12, MSGTYPE = sentType };

            Assert.Equal(CANStatus.ERROR_OK, sender.Write(frame));
            // CANSent is raised with the very instance that was written.
            Assert.Same(frame, sent.Take());
            // Reception can be raised from another thread, so the test waits up to 5000 ms instead
            // of reading at once.
            Assert.True(received.TryTake(out CANFrame got, 5000));
            Assert.Equal(receivedId, got.Id);
            Assert.Equal(receivedType, got.MSGTYPE);
            // The received Data may be longer than what was sent, so only the sent bytes are
            // compared.
            Assert.Equal(data, got.Data.Take(data.Length));
            Assert.Equal(data.Length, fd ? got.Length : got.DLC);
            Assert.True(got.Time > 0);
            sender.DisConnect();
            receiver.DisConnect();
        }

        [Fact]
        public void ResetStatusAndDisConnect()
        {
            CANDriver driver = Open(new IxriRiaProvider(), 0, 21, 5, CANBaudrate.CANBaudrate_250K, false);
            Assert.Equal(CANStatus.ERROR_OK, driver.Connect());

            Assert.Equal(CANStatus.ERROR_OK, driver.Reset());
            Assert.Equal(CANStatus.ERROR_OK, driver.GetCanStatus());
            Assert.Equal(CANStatus.ERROR_OK, driver.DisConnect());
            Assert.False(driver.Connected);
            // The channel went with the device: reset and send now fail.
            Assert.Equal(CANStatus.ERROR_UNKNOWN, driver.Reset());
            Assert.Equal(CANStatus.ERROR_UNKNOWN, driver.Write(new CANFrame { Id = 1, Data = new byte[1] }));
        }
    }
}
