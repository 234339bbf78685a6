using System;
using System.Windows.Forms;
using ProgressBarApp;

namespace Demo
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "dialog":
                    {
                        // dialog "Caption" "Some text": shows the message box until OK is clicked.
                        MessageBoxForm form = new MessageBoxForm();
                        form.Snag_Caption = args.Length > 1 ? args[1] : "";
                        form.MessageBoxText = args.Length > 2 ? args[2] : "";
                        Application.Run(form);
                        return 0;
                    }
                default:
                    Console.WriteLine("usage: Demo.exe can|dialog|identity [arguments]");
                    return 1;
            }
        }
    }
}
