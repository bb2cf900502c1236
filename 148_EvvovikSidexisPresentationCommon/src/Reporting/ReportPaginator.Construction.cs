namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    using System;

    internal abstract partial class ReportPaginator
    {
        /// <summary>
        /// Paginates <paramref name="reportDocument"/>, scaling header, footer and content with
        /// <paramref name="scalingStrategy"/>; the page visual (margins, header, content, footer)
        /// is built at once from the document's template.
        /// </summary>
        protected ReportPaginator(ReportDocument reportDocument, ReportScaling scalingStrategy)
        {
            _reportDocument = reportDocument ?? throw new ArgumentNullException(nameof(reportDocument));
            _scalingStrategy = scalingStrategy ?? throw new ArgumentNullException(nameof(scalingStrategy));
            BuildVisual();
        }
    }
}
