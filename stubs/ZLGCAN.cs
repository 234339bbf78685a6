// Stand-in for the ZLG CAN adapter library (zlgcan) and its C# binding (namespace ZLGCAN).
// No hardware and no network: the adapters of IxriRia.QUABENOGlobal.kDeviceType are simulated in
// memory, all on one bus. A frame sent on a started channel is received, with a timestamp in
// microseconds, by every other started channel; an unknown device type fails to open. Each simulated
// device keeps what it was given: property settings, channel init and start (in order) and the last
// init config. The cloud link comes up when a cloud-type device opens.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZLGCAN
{
    public struct DeviceInfo
    {
        public uint device_type;
        public uint channel_count;

        public DeviceInfo(uint type, uint channels)
        {
            device_type = type;
            channel_count = channels;
        }
    }

    // Timing codes of a CAN FD init config; the simulated adapter takes the rate in bit/s as the code.
    public enum kAbitTiming : uint
    {
        Abit_1Mbps = 1000000,
        Abit_800Kbps = 800000,
        Abit_500Kbps = 500000,
        Abit_250Kbps = 250000,
        Abit_125Kbps = 125000,
        Abit_100Kbps = 100000,
        Abit_50Kbps = 50000,
    }

    public enum kDbitTiming : uint
    {
        Dbit_5Mbps = 5000000,
        Dbit_4Mbps = 4000000,
        Dbit_2Mbps = 2000000,
        Dbit_1Mbps = 1000000,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_CAN_INIT_CONFIG
    {
        public uint acc_code;
        public uint acc_mask;
        public byte filter;
        public byte timing0;
        public byte timing1;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_CANFD_INIT_CONFIG
    {
        public uint abit_timing;
        public uint dbit_timing;
        public byte mode;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_CHANNEL_INIT_CONFIG
    {
        public uint can_type;
        public QUABENO_CAN_INIT_CONFIG can;
        public QUABENO_CANFD_INIT_CONFIG canfd;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct can_frame
    {
        public uint can_id;
        public byte can_dlc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct canfd_frame
    {
        public uint can_id;
        public byte len;
        public byte flags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_Transmit_Data
    {
        public can_frame frame;
        public uint transmit_type;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_TransmitFD_Data
    {
        public canfd_frame frame;
        public uint transmit_type;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_Receive_Data
    {
        public can_frame frame;
        public ulong timestamp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QUABENO_ReceiveFD_Data
    {
        public canfd_frame frame;
        public ulong timestamp;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int SetValueFunc([MarshalAs(UnmanagedType.LPStr)] string path, [MarshalAs(UnmanagedType.LPStr)] string value);

    [StructLayout(LayoutKind.Sequential)]
    public struct IProperty
    {
        public SetValueFunc SetValue;
    }

    /// <summary>
    /// One simulated adapter (device type and index) and what it was given, e.g. "0/baud_rate=500000",
    /// "0/init", "0/start".
    /// </summary>
    public class Device
    {
        static readonly string[] keys_ = { "baud_rate", "canfd_standard", "initenal_resistance", "work_mode", "local_port", "remote_ip", "remote_port" };

        internal readonly uint type;
        internal readonly uint channel_count;
        internal SetValueFunc set_value;
        internal IntPtr property = IntPtr.Zero;

        public readonly List<string> Given = new List<string>();

        public QUABENO_CHANNEL_INIT_CONFIG LastInitConfig;

        internal Device(uint type, uint channel_count)
        {
            this.type = type;
            this.channel_count = channel_count;
        }

        // Accepts "<channel>/<key>" for the keys the adapter knows; 1 on success.
        internal int SetValue(string path, string value)
        {
            if (Array.IndexOf(keys_, path.Substring(path.IndexOf('/') + 1)) < 0)
            {
                return 0;
            }
            lock (Method.bus_)
            {
                Given.Add(path + "=" + value);
            }
            return 1;
        }
    }

    public static class Method
    {
        const uint CLOUD = 46;

        class Channel
        {
            public nint device_handle;
            public Device device;
            public uint index;
            public bool started;
            public readonly Queue<QUABENO_Receive_Data> can = new Queue<QUABENO_Receive_Data>();
            public readonly Queue<QUABENO_ReceiveFD_Data> fd = new Queue<QUABENO_ReceiveFD_Data>();
        }

        internal static readonly object bus_ = new object();
        static readonly Stopwatch clock_ = Stopwatch.StartNew();
        static readonly Dictionary<ulong, Device> devices_ = new Dictionary<ulong, Device>();
        static readonly Dictionary<nint, Device> opened_ = new Dictionary<nint, Device>();
        static readonly Dictionary<nint, Channel> channels_ = new Dictionary<nint, Channel>();
        static long next_handle_;
        static bool cloud_connected_;

        /// <summary>
        /// The simulated adapter of this type and index, or null if it was never opened.
        /// </summary>
        public static Device GetDevice(uint device_type, uint device_index)
        {
            lock (bus_)
            {
                Device device;
                devices_.TryGetValue(((ulong)device_type << 32) | device_index, out device);
                return device;
            }
        }

        public static nint QUABENO_OpenDevice(uint device_type, uint device_index, uint reserved)
        {
            lock (bus_)
            {
                uint channels = 0;
                foreach (DeviceInfo info in global::IxriRia.QUABENOGlobal.kDeviceType)
                {
                    if (info.device_type == device_type)
                    {
                        channels = info.channel_count;
                    }
                }
                if (channels == 0)
                {
                    return 0;
                }
                ulong key = ((ulong)device_type << 32) | device_index;
                Device device;
                if (!devices_.TryGetValue(key, out device))
                {
                    device = new Device(device_type, channels);
                    devices_.Add(key, device);
                }
                if (device_type == CLOUD)
                {
                    cloud_connected_ = true;
                }
                nint handle = (nint)(++next_handle_);
                opened_.Add(handle, device);
                return handle;
            }
        }

        // The property interface is an IProperty in unmanaged memory; cloud devices have none.
        public static IntPtr GetIProperty(nint device_handle)
        {
            lock (bus_)
            {
                Device device;
                if (!opened_.TryGetValue(device_handle, out device) || device.type == CLOUD)
                {
                    return IntPtr.Zero;
                }
                if (device.property == IntPtr.Zero)
                {
                    device.set_value = device.SetValue;
                    device.property = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IProperty)));
                    Marshal.StructureToPtr(new IProperty { SetValue = device.set_value }, device.property, false);
                }
                return device.property;
            }
        }

        public static nint QUABENO_InitCAN(nint device_handle, uint can_index, IntPtr pInitConfig)
        {
            lock (bus_)
            {
                Device device;
                if (!opened_.TryGetValue(device_handle, out device) || can_index >= device.channel_count)
                {
                    return 0;
                }
                device.LastInitConfig = (QUABENO_CHANNEL_INIT_CONFIG)Marshal.PtrToStructure(pInitConfig, typeof(QUABENO_CHANNEL_INIT_CONFIG));
                device.Given.Add(can_index + "/init");
                nint handle = (nint)(++next_handle_);
                channels_.Add(handle, new Channel { device_handle = device_handle, device = device, index = can_index });
                return handle;
            }
        }

        public static uint QUABENO_StartCAN(nint channel_handle)
        {
            lock (bus_)
            {
                Channel channel;
                if (!channels_.TryGetValue(channel_handle, out channel))
                {
                    return 0;
                }
                channel.started = true;
                channel.device.Given.Add(channel.index + "/start");
                return 1;
            }
        }

        // Stops the channel and drops what it had received; it takes a new start to run again.
        public static uint QUABENO_ResetCAN(nint channel_handle)
        {
            lock (bus_)
            {
                Channel channel;
                if (!channels_.TryGetValue(channel_handle, out channel))
                {
                    return 0;
                }
                channel.started = false;
                channel.can.Clear();
                channel.fd.Clear();
                return 1;
            }
        }

        public static uint QUABENO_CloseDevice(nint device_handle)
        {
            lock (bus_)
            {
                if (!opened_.Remove(device_handle))
                {
                    return 0;
                }
                foreach (nint handle in new List<nint>(channels_.Keys))
                {
                    if (channels_[handle].device_handle == device_handle)
                    {
                        channels_.Remove(handle);
                    }
                }
                return 1;
            }
        }

        public static uint QUABENO_Transmit(nint channel_handle, IntPtr pTransmit, uint len)
        {
            return Send<QUABENO_Transmit_Data>(channel_handle, pTransmit, len, (sent, time, to) =>
                to.can.Enqueue(new QUABENO_Receive_Data { frame = sent.frame, timestamp = time }));
        }

        public static uint QUABENO_TransmitFD(nint channel_handle, IntPtr pTransmit, uint len)
        {
            return Send<QUABENO_TransmitFD_Data>(channel_handle, pTransmit, len, (sent, time, to) =>
                to.fd.Enqueue(new QUABENO_ReceiveFD_Data { frame = sent.frame, timestamp = time }));
        }

        // Reads len frames from pTransmit and queues each on every other started channel; returns the
        // number sent, 0 when the channel is not started.
        static uint Send<T>(nint channel_handle, IntPtr pTransmit, uint len, Action<T, ulong, Channel> deliver)
        {
            lock (bus_)
            {
                Channel channel;
                if (!channels_.TryGetValue(channel_handle, out channel) || !channel.started)
                {
                    return 0;
                }
                int size = Marshal.SizeOf(typeof(T));
                for (int i = 0; i < len; i++)
                {
                    T sent = (T)Marshal.PtrToStructure(pTransmit + i * size, typeof(T));
                    ulong time = (ulong)(clock_.Elapsed.Ticks / 10);
                    foreach (Channel to in channels_.Values)
                    {
                        if (to != channel && to.started)
                        {
                            deliver(sent, time, to);
                        }
                    }
                }
                return len;
            }
        }

        // type 0 counts received CAN frames, 1 CAN FD frames.
        public static uint QUABENO_GetReceiveNum(nint channel_handle, byte type)
        {
            lock (bus_)
            {
                Channel channel;
                if (!channels_.TryGetValue(channel_handle, out channel))
                {
                    return 0;
                }
                return (uint)(type == 0 ? channel.can.Count : channel.fd.Count);
            }
        }

        public static uint QUABENO_Receive(nint channel_handle, IntPtr pReceive, uint len)
        {
            return Take(channel_handle, pReceive, len, channel => channel.can);
        }

        public static uint QUABENO_ReceiveFD(nint channel_handle, IntPtr pReceive, uint len)
        {
            return Take(channel_handle, pReceive, len, channel => channel.fd);
        }

        // Writes at most len received frames to pReceive; returns how many.
        static uint Take<T>(nint channel_handle, IntPtr pReceive, uint len, Func<Channel, Queue<T>> queue_of)
        {
            lock (bus_)
            {
                Channel channel;
                if (!channels_.TryGetValue(channel_handle, out channel))
                {
                    return 0;
                }
                Queue<T> queue = queue_of(channel);
                int size = Marshal.SizeOf(typeof(T));
                uint count = 0;
                while (count < len && queue.Count > 0)
                {
                    Marshal.StructureToPtr(queue.Dequeue(), pReceive + (int)count * size, false);
                    count++;
                }
                return count;
            }
        }

        public static bool ZCLOUD_IsConnected()
        {
            lock (bus_)
            {
                return cloud_connected_;
            }
        }

        public static uint ZCLOUD_DisconnectServer()
        {
            lock (bus_)
            {
                cloud_connected_ = false;
                return 1;
            }
        }
    }

    /// <summary>
    /// Background thread that polls one channel and raises RecvCANData / RecvFDData with each batch
    /// it reads; the channel handle may be changed while it runs.
    /// </summary>
    public class recvdatathread
    {
        public delegate void RecvCANDataEventHandler(QUABENO_Receive_Data[] data, uint len);

        public delegate void RecvFDDataEventHandler(QUABENO_ReceiveFD_Data[] data, uint len);

        public event RecvCANDataEventHandler RecvCANData;

        public event RecvFDDataEventHandler RecvFDData;

        volatile IntPtr channel_handle_;
        volatile bool start_;
        Thread thread_;

        public void setChannelHandle(nint channel_handle)
        {
            channel_handle_ = channel_handle;
        }

        public void setStart(bool start)
        {
            start_ = start;
            if (start && (thread_ == null || !thread_.IsAlive))
            {
                thread_ = new Thread(Run);
                thread_.IsBackground = true;
                thread_.Start();
            }
        }

        void Run()
        {
            while (start_)
            {
                nint channel = channel_handle_;
                RecvCANDataEventHandler can = RecvCANData;
                if (can != null && Method.QUABENO_GetReceiveNum(channel, 0) > 0)
                {
                    QUABENO_Receive_Data[] data = Read<QUABENO_Receive_Data>(Method.QUABENO_GetReceiveNum(channel, 0), (p, n) => Method.QUABENO_Receive(channel, p, n));
                    can(data, (uint)data.Length);
                }
                RecvFDDataEventHandler fd = RecvFDData;
                if (fd != null && Method.QUABENO_GetReceiveNum(channel, 1) > 0)
                {
                    QUABENO_ReceiveFD_Data[] data = Read<QUABENO_ReceiveFD_Data>(Method.QUABENO_GetReceiveNum(channel, 1), (p, n) => Method.QUABENO_ReceiveFD(channel, p, n));
                    fd(data, (uint)data.Length);
                }
                Thread.Sleep(5);
            }
        }

        static T[] Read<T>(uint count, Func<IntPtr, uint, uint> receive)
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size * (int)count);
            try
            {
                T[] data = new T[receive(buffer, count)];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (T)Marshal.PtrToStructure(buffer + i * size, typeof(T));
                }
                return data;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
