/*
 * Creates a report from data, header-footer data, type and style identifiers and a layout, and
 * delivers it through a ProcessingToken.
 */
using VelnoLin.Tools.Callbacks;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportService
    {
        void CreateReport(object reportData, object headerFooterData, object reportTypeID, object styleID, ReportLayout layout, ProcessingToken<ReportResult> token);
    }
}
