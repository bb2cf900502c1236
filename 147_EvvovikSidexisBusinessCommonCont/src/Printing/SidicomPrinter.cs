/*
 * Read-only description of a printer: its name, page resolution, current paper size, supported
 * paper sizes and page orientation, all set at construction. SupportedPaperSizes keeps the
 * sequence it was given, so a lazy sequence is enumerated again on every use.
 */
using System.Collections.Generic;
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public class SidicomPrinter
    {
        public SidicomPrinter(string name, Size pageResolution, PaperSize currentPaperSize, IEnumerable<PaperSize> supportedPaperSizes, SidicomPrinterPageOrientation pageOrientation)
        {
            Name = name;
            PageResolution = pageResolution;
            CurrentPaperSize = currentPaperSize;
            SupportedPaperSizes = supportedPaperSizes;
            PageOrientation = pageOrientation;
        }

        public string Name { get; }
        public Size PageResolution { get; }
        public PaperSize CurrentPaperSize { get; }
        public IEnumerable<PaperSize> SupportedPaperSizes { get; }
        public SidicomPrinterPageOrientation PageOrientation { get; }
    }
}
