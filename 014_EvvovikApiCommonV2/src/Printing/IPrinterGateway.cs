using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Printing
{
    /// <summary>
    /// Provides access to the available printers.
    /// </summary>
    public interface IPrinterGateway
    {
        /// <summary>
        /// Retrieves the available printers.
        /// </summary>
        /// <returns>A collection of <see cref="Printer"/>s.</returns>
        IEnumerable<Printer> GetAvailablePrinters();

        /// <summary>
        /// Prints the passed pages on the passed printer.
        /// </summary>
        /// <param name="pages">The pages to print.</param>
        /// <param name="printer">The <see cref="Printer"/>.</param>
        void Print(IEnumerable<BitmapSource> pages, Printer printer);
    }

    /// <summary>
    /// The orientation of a page.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// Auto = 0 is the default value of this enum, so an orientation that was never set means
        /// automatic.
        /// </summary>
        Auto = 0,
        Portrait = 1,
        Landscape = 2
    }

    /// <summary>
    /// The type of a printer.
    /// </summary>
    public enum PrinterType
    {
        /// <summary>
        /// Paper = 0 is the default value of this enum, so a printer type that was never set reads
        /// as a paper printer.
        /// </summary>
        Paper = 0,
        DICOM = 1
    }
}
