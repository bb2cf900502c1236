/*
 * Declares printing a sequence of BitmapSource pages on a given IPrinter.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public interface IBitmapPrinter
    {
        void Print(IEnumerable<BitmapSource> pages, IPrinter printer);
    }
}
