using System;
using System.Windows;

namespace Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements
{
    /// <summary>
    /// Header or footer of a report: its reference height (<see cref="FrameworkElement.Height"/>) and
    /// font sizes, which the report scaling adapts to the paper size, and the factory that builds
    /// the visual shown on each page.
    /// </summary>
    public abstract class HeaderFooterBase : FrameworkElement
    {
        /// <summary>
        /// Builds a new visual of the header or footer; called once per page.
        /// </summary>
        public Func<FrameworkElement> CreateInstance { get; set; }

        /// <summary>Font size of the normal text.</summary>
        public double FontSize { get; set; }

        /// <summary>Font size of the headline.</summary>
        public double HeadlineFontSize { get; set; }

        /// <summary>Font size of the first row of the site (practice) info.</summary>
        public double FontSizeSiteInfoRow0 { get; set; }

        /// <summary>Font size of the second row of the site (practice) info.</summary>
        public double FontSizeSiteInfoRow1 { get; set; }

        /// <summary>Font size of the third row of the site (practice) info.</summary>
        public double FontSizeSiteInfoRow2 { get; set; }

        /// <summary>Font size of the fourth row of the site (practice) info.</summary>
        public double FontSizeSiteInfoRow3 { get; set; }
    }
}
