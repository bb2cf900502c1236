/*
 * Exposes the available SidicomPrinter entries as an enumerable.
 */
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public interface ISidicomPrintService
    {
        IEnumerable<SidicomPrinter> AvailablePrinters { get; }
    }
}
