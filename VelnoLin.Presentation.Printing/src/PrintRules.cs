using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using VelnoLin.Presentation.Printing.Contracts;

namespace VelnoLin.Presentation.Printing
{
    /// <summary>
    /// The choices the print service makes about printers and pages, kept apart from the print system so that
    /// they hold without a spooler. Sizes are in device independent units (1/96 inch).
    /// </summary>
    internal static class PrintRules
    {
        /// <summary>The resolution the pages are laid out in when a printer reports none.</summary>
        internal const double DeviceIndependentDpi = 96.0;

        /// <summary>
        /// The printer named <paramref name="defaultPrinterName"/> (printer names are compared without case, as the
        /// print system does), or null when the machine has no default printer or it is not among <paramref name="printers"/>.
        /// </summary>
        internal static IPrinter SelectDefaultPrinter(IEnumerable<IPrinter> printers, string defaultPrinterName)
        {
            if (string.IsNullOrEmpty(defaultPrinterName))
            {
                return null;
            }

            return printers.FirstOrDefault(printer => string.Equals(printer.Name, defaultPrinterName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The instance of <paramref name="supportedPaperSizes"/> equal to <paramref name="requested"/>. A printer hands out
        /// its own instances only, because the settings view finds the selected paper size among the supported ones by
        /// reference.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="requested"/> is null.</exception>
        /// <exception cref="ArgumentException">The printer does not support <paramref name="requested"/>.</exception>
        internal static PaperSize FindSupportedPaperSize(IEnumerable<PaperSize> supportedPaperSizes, PaperSize requested)
        {
            if (requested == null)
            {
                throw new ArgumentNullException(nameof(requested));
            }

            var supported = supportedPaperSizes.FirstOrDefault(paperSize => paperSize.Equals(requested));
            if (supported == null)
            {
                throw new ArgumentException($"The paper size '{requested.Name}' is not supported by the printer.", nameof(requested));
            }

            return supported;
        }

        /// <summary>
        /// The paper size a printer starts with: the supported size equal to the one of the printer's ticket, else the
        /// first supported size of the same name, else the first supported size; null when the printer reports none.
        /// </summary>
        internal static PaperSize SelectInitialPaperSize(IReadOnlyList<PaperSize> supportedPaperSizes, PaperSize ticketPaperSize)
        {
            if (ticketPaperSize != null)
            {
                var match = supportedPaperSizes.FirstOrDefault(paperSize => paperSize.Equals(ticketPaperSize))
                            ?? supportedPaperSizes.FirstOrDefault(paperSize => paperSize.Name == ticketPaperSize.Name);
                if (match != null)
                {
                    return match;
                }
            }

            return supportedPaperSizes.FirstOrDefault();
        }

        /// <summary>
        /// The name of a paper size: the print system's name of the media, or, for media it has no name for, the size in
        /// whole millimetres ("210 x 297 mm").
        /// </summary>
        internal static string PaperSizeName(string mediaSizeName, double width, double height)
        {
            if (!string.IsNullOrEmpty(mediaSizeName))
            {
                return mediaSizeName;
            }

            return string.Format(CultureInfo.InvariantCulture, "{0} x {1} mm", ToMillimetres(width), ToMillimetres(height));
        }

        /// <summary>
        /// The part of a <paramref name="paperSize"/> sheet the printer prints on. The print system reports the imageable
        /// area for the paper of the ticket only (<paramref name="referenceImageableArea"/> on a
        /// <paramref name="referencePaperSize"/> sheet); its margins are taken to hold for every paper of the printer.
        /// Without a reported area or sheet the whole sheet is printable.
        /// </summary>
        internal static Size PrintableArea(Size paperSize, Size referencePaperSize, Rect? referenceImageableArea)
        {
            if (referenceImageableArea == null || referenceImageableArea.Value.IsEmpty || referencePaperSize.IsEmpty)
            {
                return paperSize;
            }

            var area = referenceImageableArea.Value;
            var left = Math.Max(0, area.X);
            var top = Math.Max(0, area.Y);
            var right = Math.Max(0, referencePaperSize.Width - area.Right);
            var bottom = Math.Max(0, referencePaperSize.Height - area.Bottom);
            return new Size(Math.Max(0, paperSize.Width - left - right), Math.Max(0, paperSize.Height - top - bottom));
        }

        /// <summary>
        /// The resolution in dots per inch a printer prints with: the one of its ticket, an axis the ticket leaves open
        /// taking the other axis' value; without any, the finest the printer supports (by its coarser axis); without
        /// that, <see cref="DeviceIndependentDpi"/>.
        /// </summary>
        internal static Point PageResolution(int? ticketX, int? ticketY, IEnumerable<Point> supportedResolutions)
        {
            var x = ticketX ?? ticketY;
            var y = ticketY ?? ticketX;
            if (x.HasValue && y.HasValue && x.Value > 0 && y.Value > 0)
            {
                return new Point(x.Value, y.Value);
            }

            var finest = supportedResolutions
                .Where(resolution => resolution.X > 0 && resolution.Y > 0)
                .OrderByDescending(resolution => Math.Min(resolution.X, resolution.Y))
                .Select(resolution => (Point?)resolution)
                .FirstOrDefault();
            return finest ?? new Point(DeviceIndependentDpi, DeviceIndependentDpi);
        }

        private static long ToMillimetres(double deviceIndependentUnits)
        {
            return (long)Math.Round(deviceIndependentUnits / DeviceIndependentDpi * 25.4, MidpointRounding.AwayFromZero);
        }
    }
}
