namespace Evvovik.Api.Common.V2.Internal.Printing
{
    using System;

    using Evvovik.Api.Common.V2.Printing;

    using VelnoLin.Presentation.Printing.Contracts;
    using PageOrientation = Evvovik.Api.Common.V2.Printing.PageOrientation;

    /// <summary>
    /// Contains extension methods for converting api <see cref="PageOrientation"/> to ows <see cref="VelnoLin.Presentation.Printing.Contracts.PageOrientation"/> and vice versa.
    /// </summary>
    internal static class PageOrientationExtensions
    {
        /// <summary>
        /// Converts ows <see cref="VelnoLin.Presentation.Printing.Contracts.PageOrientation"/> to api <see cref="PageOrientation"/>.
        /// </summary>
        /// <param name="owsPageOrientation">The ows <see cref="VelnoLin.Presentation.Printing.Contracts.PageOrientation"/> to convert.</param>
        /// <returns>The converted page orientation.</returns>
        public static PageOrientation ToApiPageOrientation(this VelnoLin.Presentation.Printing.Contracts.PageOrientation owsPageOrientation)
        {
            // The three orientations map one to one; any other value throws rather than falling
            // back.
            switch (owsPageOrientation)
            {
                case VelnoLin.Presentation.Printing.Contracts.PageOrientation.Portrait:
                    return PageOrientation.Portrait;
                case VelnoLin.Presentation.Printing.Contracts.PageOrientation.Landscape:
                    return PageOrientation.Landscape;
                case VelnoLin.Presentation.Printing.Contracts.PageOrientation.Auto:
                    return PageOrientation.Auto;
                default:
                    // Covers values outside the named members, since an enum can hold any value of
                    // its underlying type.
                    throw new NotSupportedException(string.Format("The page orientation {0} is not supported.", owsPageOrientation));
            }
        }

        /// <summary>
        /// Converts api <see cref="PageOrientation"/> to ows <see cref="VelnoLin.Presentation.Printing.Contracts.PageOrientation"/>.
        /// </summary>
        /// <param name="apiPageOrientation">The api <see cref="PageOrientation"/> to convert.</param>
        /// <returns>The converted page orientation.</returns>
        /// <exception cref="NotSupportedException">Thrown when the page orientation is not supported.</exception>
        public static VelnoLin.Presentation.Printing.Contracts.PageOrientation ToOwsPageOrientation(this PageOrientation apiPageOrientation)
        {
            // Inverse of ToApiPageOrientation, so converting there and back returns the same value
            // for the three members.
            switch (apiPageOrientation)
            {
                case PageOrientation.Portrait:
                    return VelnoLin.Presentation.Printing.Contracts.PageOrientation.Portrait;
                case PageOrientation.Landscape:
                    return VelnoLin.Presentation.Printing.Contracts.PageOrientation.Landscape;
                case PageOrientation.Auto:
                    return VelnoLin.Presentation.Printing.Contracts.PageOrientation.Auto;
                default:
                    throw new NotSupportedException(string.Format("The page orientation {0} is not supported by ows.", apiPageOrientation));
            }
        }
    }
}
