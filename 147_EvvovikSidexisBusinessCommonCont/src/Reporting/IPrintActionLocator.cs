/*
 * Exposes the available IPrintAction instances as an enumerable.
 */
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IPrintActionLocator
    {
        IEnumerable<IPrintAction> PrintActions { get; }
    }
}
