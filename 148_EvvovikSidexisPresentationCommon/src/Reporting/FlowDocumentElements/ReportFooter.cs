namespace Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements
{
    /// <summary>
    /// Footer shown at the bottom of every report page.
    /// </summary>
    public class ReportFooter : HeaderFooterBase
    {
    }
}
