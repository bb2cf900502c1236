using System;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using VelnoLin.Presentation.Printing.Contracts;

namespace VelnoLin.Presentation.Printing
{
    /// <summary>
    /// Shows the printer driver's document properties dialog for a printer of the print system, starting from the
    /// driver ticket the printer holds; a confirmed dialog's settings become the printer's driver ticket.
    /// </summary>
    internal sealed class PrinterPropertiesDialogAdapter : IPrinterPropertiesDialogAdapter
    {
        private const int IdOk = 1;
        private const int IdCancel = 2;
        private const int DmOutBuffer = 2;
        private const int DmInPrompt = 4;
        private const int DmInBuffer = 8;

        public bool? ShowDialog(IPrinter printer)
        {
            if (!(printer is QueuePrinter queuePrinter))
            {
                return null;
            }

            var printerName = queuePrinter.Queue.FullName;
            using (var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion))
            {
                var devModeIn = converter.ConvertPrintTicketToDevMode(queuePrinter.DriverTicket, BaseDevModeType.UserDefault);
                if (!OpenPrinter(printerName, out var printerHandle, IntPtr.Zero))
                {
                    return null;
                }

                var owner = Application.Current?.MainWindow == null ? IntPtr.Zero : new WindowInteropHelper(Application.Current.MainWindow).Handle;
                var input = Marshal.AllocHGlobal(devModeIn.Length);
                var output = IntPtr.Zero;
                try
                {
                    var size = DocumentProperties(owner, printerHandle, printerName, IntPtr.Zero, IntPtr.Zero, 0);
                    if (size <= 0)
                    {
                        return null;
                    }

                    Marshal.Copy(devModeIn, 0, input, devModeIn.Length);
                    output = Marshal.AllocHGlobal(size);
                    var result = DocumentProperties(owner, printerHandle, printerName, output, input, DmInBuffer | DmInPrompt | DmOutBuffer);
                    if (result == IdCancel)
                    {
                        return false;
                    }

                    if (result != IdOk)
                    {
                        return null;
                    }

                    var devModeOut = new byte[size];
                    Marshal.Copy(output, devModeOut, 0, size);
                    queuePrinter.ApplyDriverTicket(converter.ConvertDevModeToPrintTicket(devModeOut));
                    return true;
                }
                finally
                {
                    Marshal.FreeHGlobal(input);
                    if (output != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(output);
                    }

                    ClosePrinter(printerHandle);
                }
            }
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printerHandle, IntPtr defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printerHandle);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int DocumentProperties(IntPtr owner, IntPtr printerHandle, string deviceName, IntPtr devModeOutput, IntPtr devModeInput, int mode);
    }
}
