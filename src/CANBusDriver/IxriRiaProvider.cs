using System.Collections.Generic;

using CANBusDriver;
using System.Windows.Forms;


namespace CANBusDriver
{
    public class IxriRiaProvider : ICANDriverProvider
    {
        private Dictionary<int, IxriRia> drivers;

        public IxriRiaProvider()
        {
            this.drivers = new Dictionary<int, IxriRia>();
        }

        public string Name
        {
            get
            {
                return "IXXAT_Provider";
            }
        }

        public int Channel
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Returns the same driver for a channel on every call, creating and caching it on first
        /// request.
        /// </summary>
        public CANDriver GetCANDriver(int channel)
        {
            IxriRia driver;

            if (drivers.ContainsKey(channel))
            {
                return drivers[channel];
            }
            else
            {
                driver = new IxriRia();
                driver.ChannelId = (ushort)channel;
                drivers.Add(channel, driver);
                return driver;
            }
        }

        /// <summary>
        /// Settings are written onto the cached driver, so they also affect anyone already holding
        /// that channel's driver.
        /// </summary>
        public CANDriver GetCANDriver(int channel, CANBusDriver.CANBaudrate baudrate, bool isFD)
        {
            IxriRia driver;

            driver = this.GetCANDriver(channel) as IxriRia;
            driver.BaudRate = baudrate;
            driver.ChannelId = (ushort)channel;
            driver.IsFD = isFD;

            return driver;
        }
    }
}
