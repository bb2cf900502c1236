/*
 * Page orientation given as a ReportLayoutFormats value, page size and a header/footer switch; all
 * three are set only by the constructor, since the private setters are never called elsewhere.
 */
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public class ReportLayout
    {
        public ReportLayout(ReportLayoutFormats pageOrientation, Size pageSize, bool disableHeaderFooter)
        {
            PageOrientation = pageOrientation;
            PageSize = pageSize;
            DisableHeaderFooter = disableHeaderFooter;
        }

        public ReportLayoutFormats PageOrientation { get; private set; }

        public Size PageSize { get; private set; }

        public bool DisableHeaderFooter { get; private set; }
    }
}
