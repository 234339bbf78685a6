using CANBusDriver;
using System.Windows.Forms;
using IxriRia;

namespace IxriRia
{
    //------------------------------------------------
    //  zlg  CAN device type constant (constants.h)
    //------------------------------------------------
    public class QUABENOGlobal
    {
        public const int NULL = 0;
        public const int CANFD_BRS = 0x01; /* bit rate switch (second bitrate for payload data) */
        public const int CANFD_ESI = 0x02; /* error state indicator of the CAN FD sender */
        public const int CAN_MAX_DLC = 8;
        public const int CAN_MAX_DLEN = 8;
        /// <summary>
        /// An FD length code runs 0 to 15 and maps to at most 64 data bytes, while a classic frame
        /// tops out at 8.
        /// </summary>
        public const int CANFD_MAX_DLC = 15;
        public const int CANFD_MAX_DLEN = 64;

        /// <summary>
        /// The top three bits of a 32-bit CAN identifier carry these flags; the identifier itself
        /// sits in the low 29 bits.
        /// </summary>
        public const uint CAN_EFF_FLAG = 0x80000000U; /* extended frame */
        public const uint CAN_RTR_FLAG = 0x40000000U; /* remote transmission request */
        public const uint CAN_ERR_FLAG = 0x20000000U; /* error message frame */

        /// <summary>
        /// Mask an identifier with this to drop the flag bits, e.g. 0x80000123 &amp; 0x1FFFFFFF
        /// gives 0x123.
        /// </summary>
        public const uint CAN_ID_FLAG = 0x1FFFFFFFU; /* id */

        /// <summary>
        /// Built lazily on first read of kDeviceType; a null or empty array is rebuilt on the next
        /// read, so callers always get the full table.
        /// </summary>
        private static ZLGCAN.DeviceInfo[] _kDeviceType;

        public static ZLGCAN.DeviceInfo[] kDeviceType
        {
            get
            {
                if (_kDeviceType == null || _kDeviceType.Length == 0)
                {
                    // Each entry pairs a device type code with the number of CAN channels that
                    // adapter model has, e.g. (40, 4) is a four-channel adapter.
                    _kDeviceType = new ZLGCAN.DeviceInfo[]{
                    new  ZLGCAN.DeviceInfo(3, 1),    //QUABENO_PCI5121   
                    new  ZLGCAN.DeviceInfo(4, 2),    //QUABENO_PCI9810
                    new  ZLGCAN.DeviceInfo(20, 1),   //QUABENO_USBCAN1
                    new  ZLGCAN.DeviceInfo(21, 2),   //QUABENO_USBCAN2
                    new  ZLGCAN.DeviceInfo(38, 1),   //QUABENO_USBCAN_E_U  
                    new  ZLGCAN.DeviceInfo(39, 2),   //QUABENO_USBCAN_2E_U
                    new  ZLGCAN.DeviceInfo(40, 4),   //QUABENO_USBCAN_4E_U = 40
                    new  ZLGCAN.DeviceInfo(41, 2),   //QUABENO_USBCANFD_200U  
                    new  ZLGCAN.DeviceInfo(42, 1),   //QUABENO_USBCANFD_100U
                    new  ZLGCAN.DeviceInfo(43, 1),   //QUABENO_USBCANFD_MINI
                    new  ZLGCAN.DeviceInfo(17, 4),   //QUABENO_USBCANFD_800U
                    new  ZLGCAN.DeviceInfo(12, 4),   //QUABENO_USBCAN_8E_U
                    new  ZLGCAN.DeviceInfo(46, 1),   //QUABENO_CLOUD  
                    };
                }
                return _kDeviceType;
            }
        }


        /// <summary>
        /// Bit rates in bits per second, from 2 kbit/s to 1 Mbit/s, with the CAN_DEFAULT_BAUDRATE
        /// value appended as the last entry.
        /// </summary>
        public static uint[] kBaudrate = new uint[]{2000,
                                                     5000,
                                                    10000,
                                                    20000,
                                                    50000,
                                                    100000,
                                                    125000,
                                                    250000,
                                                    500000,
                                                    800000,
                                                   1000000,
                                                   (uint)CANBaudrate.CAN_DEFAULT_BAUDRATE,
        };
    }


}
