using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.HardwareIdentity
{
    internal sealed partial class BigIntegerOps
    {
        internal partial class AdapterInfoReader
        {
            /// <summary>
            /// IP_ADDR_STRING of iphlpapi: one entry of an address list.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            internal struct AddressString
            {
                /// <summary>
                /// Field order and SizeConst values must match the native layout exactly.
                /// PtrToStructure copies by position, so one wrong size misreads every later field.
                /// </summary>
                public IntPtr Next;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
                public string IpAddress;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
                public string IpMask;

                public uint Context;
            }

            /// <summary>
            /// IP_ADAPTER_INFO of iphlpapi: one record of the list GetAdaptersInfo fills.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            internal struct AdapterInfo
            {
                /// <summary>
                /// Points to the next record in the same buffer, or is zero on the last one. The
                /// list is walked by passing each Next back to PtrToStructure.
                /// </summary>
                public IntPtr Next;

                public uint ComboIndex;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string AdapterName;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
                public string Description;

                public uint AddressLength;

                /// <summary>
                /// Only the first AddressLength bytes hold the hardware address.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
                public byte[] Address;

                public uint Index;

                public uint Type;

                public uint DhcpEnabled;

                public IntPtr CurrentIpAddress;

                public AddressString IpAddressList;

                public AddressString GatewayList;

                public AddressString DhcpServer;

                /// <summary>
                /// Marshalled as a 4-byte Win32 BOOL, not a 1-byte bool, to keep the offsets of the
                /// fields after it right.
                /// </summary>
                [MarshalAs(UnmanagedType.Bool)]
                public bool HaveWins;

                public AddressString PrimaryWinsServer;

                public AddressString SecondaryWinsServer;

                public long LeaseObtained;

                public long LeaseExpires;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetStructSize(Type type) =>
                Marshal.SizeOf(type);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Type GetTypeFromHandle(RuntimeTypeHandle handle) =>
                Type.GetTypeFromHandle(handle);

            /// <summary>
            /// This memory is unmanaged and must be released with FreeHGlobal.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static IntPtr AllocHGlobal(IntPtr size) =>
                Marshal.AllocHGlobal(size);

            /// <summary>
            /// The returned pointer may differ from buffer. After a successful call, only the
            /// returned pointer may be used or freed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static IntPtr ReAllocHGlobal(IntPtr buffer, IntPtr size) =>
                Marshal.ReAllocHGlobal(buffer, size);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object PtrToStructure(IntPtr buffer, Type type) =>
                Marshal.PtrToStructure(buffer, type);

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void FreeHGlobal(IntPtr buffer) =>
                Marshal.FreeHGlobal(buffer);
        }
    }
}
