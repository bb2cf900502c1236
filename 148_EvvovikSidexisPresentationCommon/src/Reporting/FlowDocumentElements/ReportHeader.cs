namespace Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements
{
    /// <summary>
    /// Header shown at the top of every report page.
    /// </summary>
    public class ReportHeader : HeaderFooterBase
    {
    }
}
