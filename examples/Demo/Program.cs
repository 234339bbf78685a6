using System;
using System.Collections.Concurrent;
using System.Linq;
using CANBusDriver;
using IxriRia;
using System.Windows.Forms;
using ProgressBarApp;

namespace Demo
{
    internal static class Program
    {
        /// <summary>
        /// Application.Run in the dialog case needs the single-threaded apartment that WinForms
        /// expects.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // With no arguments the empty string falls through to the usage text and exit code 1.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "can":
                    {
                        // can 123#0102 80000456#AA: sends each frame on channel 0 of one (simulated)
                        // USBCAN2 adapter and prints what its channel 1 receives.
                        IxriRiaProvider provider = new IxriRiaProvider();
                        CANDriver sender = provider.GetCANDriver(0, CANBaudrate.CANBaudrate_500K, false);
                        CANDriver receiver = provider.GetCANDriver(1, CANBaudrate.CANBaudrate_500K, false);
                        BlockingCollection<CANFrame> received = new BlockingCollection<CANFrame>();
                        // Subscribed before Connect, so frames that arrive as soon as channel 1
                        // opens are queued rather than missed.
                        receiver.CANReceived += received.Add;
                        foreach (CANDriver driver in new[] { sender, receiver })
                        {
                            driver.QuabeNoDeviceType = QUABENO_Device_Type.QUABENO_USBCAN2;
                            if (driver.Connect() != CANStatus.ERROR_OK)
                            {
                                Console.WriteLine("connect failed");
                                return 1;
                            }
                        }
                        // Each frame waits for its echo before the next one is sent, so a lost
                        // frame costs only the 2-second timeout.
                        foreach (string text in args.Skip(1))
                        {
                            // "<hex id>#<hex bytes>", bit 31 of the id marks an extended frame; at most 8 bytes.
                            string[] parts = text.Split('#');
                            string hex = parts.Length > 1 ? parts[1] : "";
                            CANFrame frame = new CANFrame();
                            // Text that is not hex throws FormatException, and an id above 32 bits
                            // throws OverflowException.
                            frame.Id = Convert.ToUInt32(parts[0], 16);
                            // Two hex digits make one byte, so an odd trailing digit is ignored.
                            // An argument with no '#' sends a frame with no data bytes.
                            frame.Data = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
                            sender.Write(frame);
                            CANFrame got;
                            // Only the first DLC bytes of Data are printed, whatever the array
                            // length.
                            if (received.TryTake(out got, 2000))
                                Console.WriteLine("received {0:X}#{1} {2} at {3}", got.Id, BitConverter.ToString(got.Data, 0, got.DLC).Replace("-", ""), got.MSGTYPE, got.Time);
                            else
                                Console.WriteLine("nothing received for " + text);
                        }
                        sender.DisConnect();
                        receiver.DisConnect();
                        return 0;
                    }
                case "dialog":
                    {
                        // dialog "Caption" "Some text": shows the message box until OK is clicked.
                        MessageBoxForm form = new MessageBoxForm();
                        form.Snag_Caption = args.Length > 1 ? args[1] : "";
                        form.MessageBoxText = args.Length > 2 ? args[2] : "";
                        Application.Run(form);
                        return 0;
                    }
                case "identity":
                    {
                        // identity: prints this machine's hardware code, key and token (no WMI on Linux: the code is empty).
                        App.HardwareIdentity.BigIntegerOps ops = new App.HardwareIdentity.BigIntegerOps();
                        Console.WriteLine("hardware code: " + ops.GetHardwareCode());
                        Console.WriteLine("key: " + App.HardwareIdentity.BigIntegerOps.ColorCodec.ResolveKey());
                        Console.WriteLine("token: " + App.HardwareIdentity.BigIntegerOps.ColorCodec.ResolveToken(true, true, true, true));
                        return 0;
                    }
                default:
                    Console.WriteLine("usage: Demo.exe can|dialog|identity [arguments]");
                    return 1;
            }
        }
    }
}
