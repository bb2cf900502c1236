/*
 * Builds a report from settings and a style object, and reports either the ReportResult or an
 * Exception through callbacks.
 */
using System;
using VelnoLin.Tools.Callbacks;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportBuilder
    {
        void BuildReport(ReportBuildSettings settings, object styleID, Action<ReportResult> onReportCreated, Action<Exception> onReportCreationFailed);
    }
}
