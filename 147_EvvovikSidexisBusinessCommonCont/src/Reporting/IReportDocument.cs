/*
 * A disposable report template with a layout format, write-only header-footer and data inputs, and
 * a reference paper height.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportDocument : IDisposable
    {
        ReportLayoutFormats LayoutFormat { get; set; }
        object HeaderFooterData { set; }
        object DataContext { set; }
        bool DisableHeaderFooter { set; }

        double ReferencePaperHeight { get;  }
    }
}
