/*
 * Runs one channel of a CAN adapter through native QUABENO_ calls and exposes it as a CANDriver.
 * Connect opens the device and writes per-channel settings through the IProperty table: network
 * addresses, FD standard or bit rate. It then builds an init struct in GetInitConfig, initialises
 * and starts the channel, and hands the channel handle to a receive thread. That thread's events
 * feed the two AddData overloads, which turn native frames into CANFrame objects and raise
 * fireCANReceived. Write goes the other way, packing a CANFrame into a native transmit struct.
 * Write and Reset use channel_handle_, which is nonzero only after QUABENO_InitCAN succeeded
 * inside Connect.
 */
using ProcessDevice.CANBusDriver;
using System;
using System.Runtime.InteropServices;
using IxriRia;
using ZLGCAN;

namespace CANBusDriver
{
    /// <summary>
    /// Adapter-specific CANDriver. Device type, index, channel, bit rates and network settings come
    /// from the base class, and the native handles below are filled in by Connect.
    /// </summary>
    public class IxriRia : CANDriver
    {
        /// <summary>
        /// Handle returned by QUABENO_OpenDevice. Each failure path in Connect closes it and sets
        /// it back to 0, so m_bOpen turns false.
        /// </summary>
        nint device_handle_;
        /// <summary>
        /// Channel handle from QUABENO_InitCAN. It is passed to StartCAN, Transmit, TransmitFD,
        /// ResetCAN and the receive thread. DisConnect leaves it as it is.
        /// </summary>
        nint channel_handle_;

        /// <summary>
        /// The device counts as open whenever the handle from QUABENO_OpenDevice is nonzero;
        /// DisConnect and a failed Connect clear the handle.
        /// </summary>
        bool m_bOpen { get { return device_handle_ != 0; } }

        /// <summary>
        /// Property table read from the device in Connect. Every set* helper writes through it, so
        /// those helpers must only run after Connect has filled it for a non-cloud device.
        /// </summary>
        IProperty property_;

        /// <summary>
        /// True for the two network device types. Both Connect and GetInitConfig assign it from the
        /// same pair of types.
        /// </summary>
        bool m_bNetDevice = false;

        /// <summary>
        /// Cloud devices skip the whole property step in Connect and get an all-default init
        /// struct.
        /// </summary>
        bool m_bCloud { get { return QuabeNoDeviceType == QUABENO_Device_Type.QUABENO_CLOUD; } }

        /// <summary>
        /// Created on the first successful Connect and reused afterwards. Its two events are wired
        /// to the AddData overloads.
        /// </summary>
        ZLGCAN.recvdatathread recv_data_thread_;

        /// <summary>
        /// Set to true just before the receive thread is started. Nothing in this class sets it
        /// back to false.
        /// </summary>
        bool m_bStart = false;

        /// <summary>
        /// Builds the struct passed to QUABENO_InitCAN. Cloud and network devices get a default
        /// struct. FD-capable types get can_type 1 with arbitration and data timings parsed from
        /// enum names. Every other type gets can_type 0 with a fixed timing pair per classic rate.
        /// </summary>
        private QUABENO_CHANNEL_INIT_CONFIG GetInitConfig()
        {
            QUABENO_CHANNEL_INIT_CONFIG config = new QUABENO_CHANNEL_INIT_CONFIG();

            QUABENO_Device_Type dtype = QuabeNoDeviceType;
            // Reassigned here so the early return below also works when Connect's assignment was
            // skipped, as it is for cloud devices.
            m_bNetDevice = dtype == QUABENO_Device_Type.QUABENO_USBCANFD_800U || dtype == QUABENO_Device_Type.QUABENO_USBCAN_8E_U;

            bool fd_type_low = (dtype == QUABENO_Device_Type.QUABENO_USBCAN_E_U) || (dtype == QUABENO_Device_Type.QUABENO_USBCAN_2E_U) || (dtype == QUABENO_Device_Type.QUABENO_USBCAN_4E_U);
            bool fd_type_high = (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_100U) || (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_200U) || (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_MINI);
            // IsFD is set here as a side effect; Connect sets it from the same types before it
            // reads it, so both lists must stay in step.
            IsFD = fd_type_high | fd_type_low;

            // For these devices the bit rate is either not set at all or set through properties,
            // so the returned struct keeps its default zero fields.
            if (m_bCloud || m_bNetDevice)
            {
                return config;
            }

            config.canfd.mode = 0;

            if (IsFD)
            {
                // The FD path fills only the canfd member; the classic can fields keep their
                // defaults.
                config.can_type = 1;

                kAbitTiming ab = kAbitTiming.Abit_500Kbps;
                kDbitTiming db = kDbitTiming.Dbit_1Mbps;
                CANBaudrate baud = BaudRate;

                // The arbitration name is built from the rate, e.g. CANBaudrate_500K gives Abit_500Kbps
                // and CANBaudrate_1000K Abit_1Mbps. If either name fails to parse (a rate kAbitTiming
                // lacks, such as 20K), TryParse leaves the out value at the enum default
                // rather than the 500K/1M defaults set above, and only a log line is written.
                if (!Enum.TryParse<kAbitTiming>("Abit_" + ((uint)baud >= 1000000 ? (uint)baud / 1000000 + "M" : (uint)baud / 1000 + "K") + "bps", out ab)
                    || !Enum.TryParse<kDbitTiming>(DataBitRateFd.ToString(), out db))
                {
                    SmartFrameWork.Console.WriteLine(string.Format("error baudrate，base baudrate:{0}", baud));
                }

                config.canfd.abit_timing = (uint)ab;
                config.canfd.dbit_timing = (uint)db;
                return config;
            }

            config.can_type = 0;

            // Each classic rate maps to a fixed timing0/timing1 pair that is written as is. Any
            // rate not listed falls to the default pair, which equals the 500K pair.
            switch (BaudRate)
            {
                case CANBaudrate.CANBaudrate_1000K:
                    {
                        config.can.timing0 = 0;
                        config.can.timing1 = 20;
                        break;
                    }
                case CANBaudrate.CANBaudrate_800K:
                    {
                        config.can.timing0 = 0;
                        config.can.timing1 = 22;
                        break;
                    }
                case CANBaudrate.CANBaudrate_500K:
                    {
                        config.can.timing0 = 0;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_250K:
                    {
                        config.can.timing0 = 1;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_125K:
                    {
                        config.can.timing0 = 3;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_100K:
                    {
                        config.can.timing0 = 4;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_50K:
                    {
                        config.can.timing0 = 9;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_20K:
                    {
                        config.can.timing0 = 24;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_10K:
                    {
                        config.can.timing0 = 49;
                        config.can.timing1 = 28;
                        break;
                    }
                case CANBaudrate.CANBaudrate_5K:
                    {
                        config.can.timing0 = 191;
                        config.can.timing1 = 255;
                        break;
                    }
                default:
                    {
                        config.can.timing0 = 0;
                        config.can.timing1 = 28;
                        break;
                    }
            }

            // These three fields are written the same way for every classic rate.
            config.can.filter = 0;
            config.can.acc_code = 0;
            config.can.acc_mask = 0xFFFFFFFF;

            return config;
        }

        /// <summary>
        /// Writes "1" or "0" to the channel's resistance property; with ChannelId 0 the path is
        /// "0/initenal_resistance". Returns true only when SetValue returns 1. Connect calls it
        /// only for the three FD device types and ignores the result.
        /// </summary>
        private bool setResistanceEnable(bool enable = true)
        {
            Int32 iRet;
            string strPath;
            string strValue;

            strPath = ChannelId + "/initenal_resistance";
            if (enable)
            {
                strValue = "1";
            }
            else
            {
                strValue = "0";
            }
            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when any bit of CAN_EFF_FLAG is set in the raw id, because Convert.ToBoolean treats
        /// any nonzero uint as true.
        /// </summary>
        private bool IsEFF(uint id)
        {
            return Convert.ToBoolean(id & QUABENOGlobal.CAN_EFF_FLAG);
        }
        private bool IsRTR(uint id)
        {
            return Convert.ToBoolean(id & QUABENOGlobal.CAN_RTR_FLAG);
        }
     
        /// <summary>
        /// Strips the flag bits from a raw received id by masking with CAN_ID_FLAG, so CANFrame.Id
        /// holds only the identifier.
        /// </summary>
        private uint GetId(uint id)
        {
            return (id & QUABENOGlobal.CAN_ID_FLAG);
        }

        /// <summary>
        /// Writes the FD standard number as text to "&lt;ChannelId&gt;/canfd_standard". Connect
        /// always passes 0, and only for the three FD device types.
        /// </summary>
        private bool setCANFDStandard(int canfd_standard)
        {
            int iRet;
            string strPath;
            string strValue;

            strPath = ChannelId + "/canfd_standard";
            strValue = canfd_standard.ToString();
            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns the BaudRate enum into bits per second and writes it as decimal text to
        /// "&lt;ChannelId&gt;/baud_rate". For example, CANBaudrate_125K writes "125000". Unlisted
        /// rates write "500000". Connect calls this only for types that are neither network nor
        /// FD-capable, and it ignores the result.
        /// </summary>
        private bool setBaudrate()
        {
            UInt32 baud = 500000;
            Int32 iRet;
            string strPath;
            string strValue;

            switch (BaudRate)
            {
                case CANBaudrate.CANBaudrate_5K:
                    {
                        baud = 5000;
                        break;
                    }
                case CANBaudrate.CANBaudrate_10K:
                    {
                        baud = 10000;
                        break;
                    }
                case CANBaudrate.CANBaudrate_20K:
                    {
                        baud = 20000;
                        break;
                    }
                case CANBaudrate.CANBaudrate_50K:
                    {
                        baud = 50000;
                        break;

                    }
                case CANBaudrate.CANBaudrate_100K:
                    {
                        baud = 100000;
                        break;

                    }
                case CANBaudrate.CANBaudrate_125K:
                    {
                        baud = 125000;
                        break;

                    }
                case CANBaudrate.CANBaudrate_250K:
                    {
                        baud = 250000;
                        break;
                    }
                case CANBaudrate.CANBaudrate_500K:
                    {
                        baud = 500000;
                        break; 

                    }
                case CANBaudrate.CANBaudrate_800K:
                    {
                        baud = 800000;
                        break;

                    }
                case CANBaudrate.CANBaudrate_1000K:
                    {
                        baud = 1000000;
                        break;

                    }
                default:
                    {
                        baud = 500000;
                        break;
                    }
            }

            strPath = ChannelId + "/baud_rate";
            strValue = baud.ToString();
            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
      
        /// <summary>
        /// Handler for classic frames from the receive thread. Each of the first len entries
        /// becomes a CANFrame carrying the masked id, data, DLC and timestamp, with message-type
        /// flags taken from the raw id's bits. One catch surrounds the whole loop, so an exception
        /// from a handler, or a len larger than the array, logs once and drops the rest of the
        /// batch.
        /// </summary>
        private void AddData(QUABENO_Receive_Data[] data, uint len)
        {
            try
            {
                for (uint i = 0; i < len; i++)
                {
                    QUABENO_Receive_Data rcan_data = data[i];

                    uint id = data[i].frame.can_id;

                    CANFrame canmsg = new CANFrame();

                    canmsg.Id = GetId(id);

                    canmsg.Data = rcan_data.frame.data;
                    canmsg.DLC = rcan_data.frame.can_dlc;

                    canmsg.Time = rcan_data.timestamp;

                    // The extended and remote flags come from the raw id, before GetId masks them
                    // away.
                    canmsg.MSGTYPE = IsEFF(id) ? CANMessageType.EXTENDED :
                        CANMessageType.MESSAGE_TYPE_STANDARD;

                    if (IsRTR(id))
                    {
                        canmsg.MSGTYPE |= CANMessageType.REMOTE_FRAME;
                    }

                    fireCANReceived(canmsg);
                }
            }
            catch (Exception ex)
            {
                SmartFrameWork.Console.WriteLine("触发发送接收事件时出错：" + ex.Message);
            }
        }

        /// <summary>
        /// FD counterpart of the classic handler. It sets Length instead of DLC and always adds
        /// FDF, so a subscriber can tell FD frames from classic ones by that flag.
        /// </summary>
        private void AddData(QUABENO_ReceiveFD_Data[] data, uint len)
        {
            try
            {
                for (uint i = 0; i < len; i++)
                {
                    QUABENO_ReceiveFD_Data rcan_data = data[i];

                    uint id = data[i].frame.can_id;

                    CANFrame canmsg = new CANFrame();

                    canmsg.Id = GetId(id);

                    canmsg.Data = rcan_data.frame.data;

                    canmsg.Length = rcan_data.frame.len;

                    canmsg.Time = rcan_data.timestamp;

                    canmsg.MSGTYPE = IsEFF(id) ? CANMessageType.EXTENDED :
                        CANMessageType.MESSAGE_TYPE_STANDARD;

                    if (IsRTR(id))
                    {
                        canmsg.MSGTYPE |= CANMessageType.REMOTE_FRAME;
                    }

                    canmsg.MSGTYPE |= CANMessageType.FDF;

                    fireCANReceived(canmsg);
                }
            }
            catch (Exception ex)
            {
                SmartFrameWork.Console.WriteLine("触发发送接收事件时出错：" + ex.Message);
            }
        }

        /// <summary>
        /// Writes the TCP work mode: "1" when the configured mode is Server, otherwise "0". It is
        /// only reached for the TCP device type, through setNetCANConfig.
        /// </summary>
        private bool setNetMode()
        {
            Int32 iRet;
            string strPath;
            string strValue;

            strPath = ChannelId + "/work_mode";
            if (QuabenoNetConfig.QuabenoNetMode == QuabenoNetMode.Server)
            {
                strValue = "1";
            }
            else
            {
                strValue = "0";
            }

            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

   
        /// <summary>
        /// Writes the local port string from QuabenoNetConfig unchanged to
        /// "&lt;ChannelId&gt;/local_port". The result is ignored by setNetCANConfig.
        /// </summary>
        private bool setLocalPort()
        {
            Int32 iRet;
            string strPath;
            string strValue;

            strPath = ChannelId + "/local_port";
            strValue = QuabenoNetConfig.Local_port;


            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the remote IP string from QuabenoNetConfig unchanged to
        /// "&lt;ChannelId&gt;/remote_ip".
        /// </summary>
        private bool setRemoteAddr()
        {
            Int32 iRet;
            string strPath;
            string strValue;

            strPath = ChannelId + "/remote_ip";
            strValue = QuabenoNetConfig.Remote_IP;

            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Writes the remote port string from QuabenoNetConfig unchanged to
        /// "&lt;ChannelId&gt;/remote_port".
        /// </summary>
        private bool setRemotePort()
        {
            Int32 iRet;
            string strPath;
            string strValue;

            strPath = ChannelId + "/remote_port";
            strValue = QuabenoNetConfig.Remote_port;


            iRet = property_.SetValue(strPath, strValue);
            if (1 == iRet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Chooses which network properties to write. For the 8E_U type, local port, remote IP and
        /// remote port are always written. For the 800U TCP type, work mode is written first, then
        /// only the local port when acting as server, or only the remote address and port when
        /// acting as client.
        /// </summary>
        private void setNetCANConfig()
        {
            bool is_tcp = (QuabeNoDeviceType == QUABENO_Device_Type.QUABENO_USBCANFD_800U);

            if (!is_tcp)
            {
                setLocalPort();
                setRemoteAddr();
                setRemotePort();
                return;
            }

            setNetMode();

            bool server = QuabenoNetConfig.QuabenoNetMode == QuabenoNetMode.Server;
            if(server)
            {
                setLocalPort();
                return;
            }
            setRemoteAddr();
            setRemotePort();
        }

        /// <summary>
        /// Packs the flags above the identifier: extended goes to bit 31, remote to bit 30, error
        /// to bit 29. The id is ORed in without masking. For example, id 0x1ABCDE with eff true and
        /// rtr and err 0 gives 0x801ABCDE. A nonzero rtr or err counts as 1.
        /// </summary>
        private uint MakeCanId(uint id, bool eff, int rtr, int  err)
        {
            uint _eff = (uint)(eff ? 1 : 0);
            uint _rtr = (uint)(Convert.ToBoolean(rtr) ? 1 : 0);
            uint _err = (uint)(Convert.ToBoolean(err) ? 1 : 0);

            return id |
                   (_eff << 31) |
                   (_rtr << 30) |
                   (_err << 29);
        }
        /// <summary>
        /// Opens the device and readies one channel. The error codes differ by step: ERROR_RESOURCE
        /// for the open, ERROR_UNKNOWN for the property table or the start, and ERROR_BUSPASSIVE
        /// for channel init. Every failure after the open closes the device and zeroes
        /// device_handle_. Property writes are not checked, so a rejected setting does not stop the
        /// connect.
        /// </summary>
        public override CANStatus Connect(bool B_TRACE = false)
        {
            // The final argument to QUABENO_OpenDevice is passed as 0.
            device_handle_ = ZLGCAN.Method.QUABENO_OpenDevice((uint)QuabeNoDeviceType, DeviceIndex, 0);

            if (device_handle_ == 0)
            {
                SmartFrameWork.Console.WriteLine("Open Device Fail!");
                return CANStatus.ERROR_RESOURCE;
            }

            QUABENO_Device_Type dtype = QuabeNoDeviceType;

            bool bFdDevice = (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_100U) || (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_200U) || (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_MINI);

            // IsFD is set from the same device types as in GetInitConfig, before the baud rate
            // decision below reads it.
            IsFD = bFdDevice || (dtype == QUABENO_Device_Type.QUABENO_USBCAN_E_U) || (dtype == QUABENO_Device_Type.QUABENO_USBCAN_2E_U) || (dtype == QUABENO_Device_Type.QUABENO_USBCAN_4E_U);

            if (!m_bCloud)
            {
                IntPtr pProperty = ZLGCAN.Method.GetIProperty(device_handle_);

                if (pProperty == IntPtr.Zero)
                {
                    SmartFrameWork.Console.WriteLine("Get IProperty Fail!");
                    ZLGCAN.Method.QUABENO_CloseDevice(device_handle_);
                    device_handle_ = 0;
                    return CANStatus.ERROR_UNKNOWN;
                }

                // The native pointer is copied into a managed IProperty struct; the set* helpers
                // call SetValue through this copy.
                property_ = (ZLGCAN.IProperty)Marshal.PtrToStructure(pProperty, typeof(ZLGCAN.IProperty));

                m_bNetDevice = (dtype == QUABENO_Device_Type.QUABENO_USBCANFD_800U) || (dtype == QUABENO_Device_Type.QUABENO_USBCAN_8E_U);

                if (m_bNetDevice)
                {
                    setNetCANConfig();
                }
                else
                {
                    // The E_U, 2E_U and 4E_U types count as FD in IsFD but are not in bFdDevice.
                    // For them, neither the FD standard nor the bit-rate property is written here,
                    // and their rates come only from the init struct.
                    if (bFdDevice)
                    {
                        setCANFDStandard(0);
                    }

                    if (!IsFD)
                    {
                        setBaudrate();
                    }
                }
            }

            QUABENO_CHANNEL_INIT_CONFIG config = GetInitConfig();
            // The struct is copied into unmanaged memory because QUABENO_InitCAN takes a pointer.
            IntPtr pConfig = Marshal.AllocHGlobal(Marshal.SizeOf<QUABENO_CHANNEL_INIT_CONFIG>(config));
            Marshal.StructureToPtr(config, pConfig, true);

            channel_handle_ = ZLGCAN.Method.QUABENO_InitCAN(device_handle_, ChannelId, pConfig);

            // The config buffer is freed right after QUABENO_InitCAN, so the library must not hold on
            // to pConfig.
            Marshal.FreeHGlobal(pConfig);

            if (channel_handle_ == 0)
            {
                SmartFrameWork.Console.WriteLine("Init CAN Fail!");
                ZLGCAN.Method.QUABENO_CloseDevice(device_handle_);
                device_handle_ = 0;
                return CANStatus.ERROR_BUSPASSIVE;
            }

            if (bFdDevice)
            {
                setResistanceEnable(true);
            }

            // A start failure closes the device but keeps channel_handle_ holding the value from
            // InitCAN.
            if (ZLGCAN.Method.QUABENO_StartCAN(channel_handle_) != 1)
            {
                SmartFrameWork.Console.WriteLine("start can fail!");
                ZLGCAN.Method.QUABENO_CloseDevice(device_handle_);
                device_handle_ = 0;
                return CANStatus.ERROR_UNKNOWN;
            }

            m_bStart = true;

            // A receive thread from an earlier Connect is kept, gets the new channel handle and
            // starts again, so the AddData handlers are attached once.
            if (recv_data_thread_ == null)
            {
                recv_data_thread_ = new ZLGCAN.recvdatathread();

                recv_data_thread_.setChannelHandle(channel_handle_);
                recv_data_thread_.setStart(m_bStart);


                recv_data_thread_.RecvCANData += new ZLGCAN.recvdatathread.RecvCANDataEventHandler(AddData);


                recv_data_thread_.RecvFDData += new ZLGCAN.recvdatathread.RecvFDDataEventHandler(AddData);
            }
            else
            {
                recv_data_thread_.setChannelHandle(channel_handle_);
                recv_data_thread_.setStart(m_bStart);
            }

            // Connected is set only on this path, after the channel has started and the receive
            // thread has been pointed at it.
            Connected = true;

            return CANStatus.ERROR_OK;
        }

        /// <summary>
        /// Closes the device when the handle is nonzero, stops the receive thread and ends any
        /// cloud server session. It returns ERROR_OK in every case, so calling it twice or before
        /// Connect is harmless here.
        /// </summary>
        public override CANStatus DisConnect()
        {
            if (m_bOpen)
            {
                ZLGCAN.Method.QUABENO_CloseDevice(device_handle_);
                device_handle_ = 0;
            }

            // The receive thread stops with the channel; the next Connect starts it again.
            recv_data_thread_?.setStart(false);

            if (ZLGCAN.Method.ZCLOUD_IsConnected())
            {
                ZLGCAN.Method.ZCLOUD_DisconnectServer();
            }

            Connected = false;

            return CANStatus.ERROR_OK;
        }

        /// <summary>
        /// Copies input_data into transData, stopping at whichever is shorter, the input or maxLen.
        /// For example, a 3-byte input into an 8-byte buffer fills indexes 0 to 2 and leaves the
        /// rest zero. A null input throws, and Write's catch turns that into ERROR_UNKNOWN.
        /// </summary>
        private int SplitData(byte[] input_data, ref byte[] transData, int maxLen)
        {
            for (int i = 0; i < maxLen; i++)
            {
                if (i < input_data.Length)
                {
                    transData[i] = input_data[i];
                    continue;
                }
                break;
            }
            return input_data.Length;
        }
        /// <summary>
        /// Sends one frame. FDF in MSGTYPE selects the FD path and the FD transmit call; otherwise
        /// the classic path is used. The frame is copied into unmanaged memory, sent as a count of
        /// 1, and the buffer is freed. Any exception makes the result ERROR_UNKNOWN.
        /// </summary>
        public override CANStatus Write(CANFrame msg)
        {
            CANStatus status_ = CANStatus.ERROR_OK;

            uint ret;

            QUABENO_Transmit_Data can_data = new QUABENO_Transmit_Data();
            QUABENO_TransmitFD_Data canfd_data = new QUABENO_TransmitFD_Data();
            IntPtr pSendCAN = IntPtr.Zero;
            IntPtr pSendCANFD = IntPtr.Zero;

            try
            {
                // FD-ness comes only from the message flags, not from the device type or IsFD.
                bool bFd = (msg.MSGTYPE & CANMessageType.FDF) != 0;

                // A frame is sent as extended when its MSGTYPE says so or bit 31 of msg.Id is set.
                bool bEff = IsEFF(msg.Id) || (msg.MSGTYPE & CANMessageType.EXTENDED) != 0;

                if (!bFd)
                {
                    // The struct is reset to default so transmit_type and any other unset fields
                    // go out as zero.
                    can_data = default;

                    // A classic frame is sent as remote when its MSGTYPE says so; the error flag is
                    // always sent as 0.
                    can_data.frame.can_id = MakeCanId(msg.Id, bEff, (msg.MSGTYPE & CANMessageType.REMOTE_FRAME) != 0 ? 1 : 0, 0);

                    can_data.frame.data = new Byte[QUABENOGlobal.CAN_MAX_DLEN];

                    can_data.frame.can_dlc = (byte)SplitData(msg.Data, ref can_data.frame.data, QUABENOGlobal.CAN_MAX_DLEN);

                    can_data.transmit_type = 0;

                    pSendCAN = Marshal.AllocHGlobal(Marshal.SizeOf(can_data));
                    Marshal.StructureToPtr(can_data, pSendCAN, true);
                }
                else
                {
                    canfd_data = default;

                    // On the FD path the remote flag is always sent as 0, whatever MSGTYPE says.
                    canfd_data.frame.can_id = MakeCanId(msg.Id, bEff, 0, 0);

                    canfd_data.frame.data = new Byte[QUABENOGlobal.CANFD_MAX_DLEN];

                    canfd_data.frame.len = (byte)SplitData(msg.Data, ref canfd_data.frame.data, QUABENOGlobal.CANFD_MAX_DLEN);

                    canfd_data.frame.len = msg.Length;

                    canfd_data.transmit_type = 0;

                    // flags is set to 1 for every FD frame this method sends.
                    canfd_data.frame.flags = 1;

                    pSendCANFD = Marshal.AllocHGlobal(Marshal.SizeOf(canfd_data));
                    Marshal.StructureToPtr(canfd_data, pSendCANFD, true);
                }

                if (!bFd)
                {
                    // The native call returns how many frames it accepted; anything other than 1
                    // for this single frame counts as failure.
                    ret = ZLGCAN.Method.QUABENO_Transmit(channel_handle_, pSendCAN, 1);
                    if (ret == 1)
                    {
                        status_ = CANStatus.ERROR_OK;
                    }
                    else
                    {
                        status_ = CANStatus.ERROR_UNKNOWN;
                    }

                    Marshal.FreeHGlobal(pSendCAN);
                }
                else
                {
                    ret = ZLGCAN.Method.QUABENO_TransmitFD(channel_handle_, pSendCANFD, 1);
                    if (ret == 1)
                    {
                        status_ = CANStatus.ERROR_OK;
                    }
                    else
                    {
                        status_ = CANStatus.ERROR_UNKNOWN;
                    }

                    Marshal.FreeHGlobal(pSendCANFD);
                }

                // fireCANSent runs whether the transmit returned 1 or not; only an exception skips
                // it.
                fireCANSent(msg);
            }
            catch (Exception)
            {
                status_ = CANStatus.ERROR_UNKNOWN;
            }

            return status_;
        }
        /// <summary>
        /// Resets the open channel through QUABENO_ResetCAN and maps its result to ERROR_OK or
        /// ERROR_UNKNOWN. It does not touch Connected or the receive thread.
        /// </summary>
        public override CANStatus Reset()
        {
            CANStatus status_;
            // bRet is true when the reset failed; QUABENO_ResetCAN returns 1 on success.
            bool bRet = (ZLGCAN.Method.QUABENO_ResetCAN(channel_handle_) != 1);

            if (bRet)
            {
                SmartFrameWork.Console.WriteLine("start can!");

                status_ = CANStatus.ERROR_UNKNOWN;

            }
            else
            {

                status_ = CANStatus.ERROR_OK;
            }

            return status_;
        }

        public override CANStatus GetCanStatus()
        {
            return CANStatus.ERROR_OK;
        }

        /// <summary>
        /// Does no work itself; all setup happens in Connect, which reads the base-class settings
        /// at that time.
        /// </summary>
        public IxriRia()
        {
        }
    }
}
