namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    using System.Collections.Generic;
    using Evvovik.Sidexis.Business.Common.Reporting;

    internal sealed partial class SingleImagePaginator
    {
        /// <summary>
        /// The pages are laid out on first demand (page count or page), from the document's data
        /// context at that time.
        /// </summary>
        public SingleImagePaginator(ReportDocument reportDocument, ReportScaling scalingStrategy)
            : base(reportDocument, scalingStrategy)
        {
            _pages = new List<ImageReportInfoItem>();
            _pageCount = -1;
        }
    }
}
