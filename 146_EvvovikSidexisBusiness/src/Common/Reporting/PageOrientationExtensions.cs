using System.Collections.Generic;
using VelnoLin.Presentation.Printing.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// Extension methods for enum values of type <see cref="VelnoLin.Presentation.Printing.Contracts.PageOrientation"/>.
    /// </summary>
    public static class PageOrientationExtensions
    {
        private static IDictionary<PageOrientation, ReportLayoutFormats> _configuration;

        /// <summary>
        /// Converts a <see cref="VelnoLin.Presentation.Printing.Contracts.PageOrientation"/> value to the value of
        /// type <see cref="ReportLayoutFormats"/>
        /// </summary>
        /// <param name="pageOrientation">hint for layout orientation</param>
        /// <returns>layout format</returns>
        public static ReportLayoutFormats ToReportLayoutFormat(this PageOrientation pageOrientation)
        {
            // An orientation missing from the table maps to the enum value 0 instead of throwing
            // an exception.
            return !_configuration.ContainsKey(pageOrientation) ? 0 : _configuration[pageOrientation];
        }

        static PageOrientationExtensions()
        {
            // Built once by the static constructor. Every orientation added to PageOrientation
            // needs an entry here, or it falls back to the value 0.
            _configuration = new Dictionary<PageOrientation, ReportLayoutFormats>
            {
                { PageOrientation.Variable , ReportLayoutFormats.Default},
                { PageOrientation.Landscape, ReportLayoutFormats.Landscape},
                { PageOrientation.Portrait, ReportLayoutFormats.Portrait}
            };
        }
    }
}
