namespace Evvovik.Api.Common.V2.Internal.Printing
{
    using System;

    using Evvovik.Api.Common.V2.Printing;
    using Evvovik.Sidexis.Business.Common.Contracts.Printing;

    /// <summary>
    /// Contains extension methods to convert <see cref="SidicomPrinterPageOrientation"/> to  <see cref="PageOrientation"/>.
    /// </summary>
    internal static class SidicomPrinterPageOrientationExtensions
    {
        /// <summary>
        /// Converts a <see cref="SidicomPrinterPageOrientation"/> to a <see cref="PageOrientation"/>.
        /// </summary>
        /// <param name="pageOrientation">The <see cref="SidicomPrinterPageOrientation"/> to convert.</param>
        /// <returns>The converted page orientation.</returns>
        /// <exception cref="NotSupportedException">Thrown when the page orientation is not supported.</exception>
        public static PageOrientation ToApiPageOrientation(this SidicomPrinterPageOrientation pageOrientation)
        {
            // The printer orientation has no Custom mapping here; only Portrait and Landscape
            // convert, and everything else throws NotSupportedException.
            switch (pageOrientation)
            {
                case SidicomPrinterPageOrientation.Portrait:
                    return PageOrientation.Portrait;
                case SidicomPrinterPageOrientation.Landscape:
                    return PageOrientation.Landscape;
                default:
                    throw new NotSupportedException(string.Format("The page orientation {0} is not supported.", pageOrientation));
            }
        }
    }
}
