using System.Collections.Generic;
using System.Windows;

namespace Evvovik.Api.Common.V2.Printing
{
    /// <summary>
    /// Defines a printer with all capabilities that are supported by the printer.
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// Initializes an instance of the <see cref="Printer"/> class.
        /// </summary>
        /// <param name="name">The printer name.</param>
        /// <param name="printResolution">The printer resolution with X and Y components (in dpi).</param>
        /// <param name="currentPaperSize">The paper size that is currently used for the printer.</param>
        /// <param name="supportedPaperSizes">The paper sizes that are supported by this printer.</param>
        /// <param name="pageOrientation">The page orientation that is currently used for the printer.</param>
        /// <param name="printerType">See <see cref="PrinterType"/>.</param>
        /// <returns>An instance of the <see cref="Printer"/> class.</returns>
        public Printer(string name, Size printResolution, PaperSize currentPaperSize, IEnumerable<PaperSize> supportedPaperSizes,
                       PageOrientation pageOrientation, PrinterType printerType)
        {
            // No argument is checked; a null supportedPaperSizes leaves SupportedPaperSizes null.
            Name = name;
            PrintResolution = printResolution;
            // The current paper size need not appear in supportedPaperSizes; nothing here enforces
            // it.
            CurrentPaperSize = currentPaperSize;
            // The sequence is kept by reference, not copied, so a lazy query is enumerated again
            // on every read.
            SupportedPaperSizes = supportedPaperSizes;
            PageOrientation = pageOrientation;
            PrinterType = printerType;
        }

        /// <summary>
        /// Gets the printer name.
        /// </summary>
        /// <value>
        /// The printer name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the printer resolution with X and Y components (in dpi).
        /// </summary>
        /// <value>
        /// The printer resolution with X and Y components (in dpi).
        /// </value>
        public Size PrintResolution { get; }

        /// <summary>
        /// Gets or sets the paper size that is currently used for the printer.
        /// </summary>
        /// <value>
        /// The current paper size.
        /// </value>
        public PaperSize CurrentPaperSize { get; set; }

        /// <summary>
        /// Gets the paper sizes that are supported by this printer.
        /// </summary>
        /// <value>
        /// The paper sizes that is supported by this printer.
        /// </value>
        public IEnumerable<PaperSize> SupportedPaperSizes { get; }

        /// <summary>
        /// Gets or sets the page orientation that is currently used for the printer.
        /// </summary>
        /// <value>
        /// The currents page orientation.
        /// </value>
        public PageOrientation PageOrientation { get; set; }

        /// <summary>
        /// Gets the printer type printer. See <see cref="PrinterType"/>.
        /// </summary>
        /// <value>
        /// The printer supported by the printer. See <see cref="PrinterType"/>.
        /// </value>
        public PrinterType PrinterType { get; }
    }
}
