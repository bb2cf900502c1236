using System.Collections.Generic;
using System.Windows;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>A printer with the page settings the next print job uses.</summary>
    public interface IPrinter
    {
        string Name { get; }

        /// <summary>The paper size of the next job; one of <see cref="SupportedPaperSizes"/>.</summary>
        PaperSize PageSize { get; set; }

        IEnumerable<PaperSize> SupportedPaperSizes { get; }

        /// <summary>The orientation chosen for the next job.</summary>
        PageOrientation PageOrientation { get; set; }

        /// <summary>The orientation the printer driver itself is set to (changed by its properties dialog).</summary>
        PageOrientation NativePageOrientation { get; }

        /// <summary>Resolution in dots per inch, horizontally (X) and vertically (Y).</summary>
        Point PageResolution { get; }

        /// <summary>Writes the final settings, with <paramref name="orientation"/>, into the print ticket before printing.</summary>
        void FinalizePrintTicketForPrinting(PageOrientation orientation);
    }
}
