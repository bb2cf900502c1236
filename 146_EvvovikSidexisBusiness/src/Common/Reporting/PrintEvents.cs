using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  /// <summary>
  /// Groups the events raised by the reporting workflow.
  /// </summary>
  public class PrintEvents
  {
    /// <summary>
    /// Called after a printing was successfully created.
    /// </summary>
    /// <remarks>
    /// Parameter: <see cref="PreviewPrintWorkflowResult"/> : Object with all the data that is necessary to display a print preview.
    /// </remarks>
    public class PrintPreviewEvent : OwsCompositePresentationEvent<PreviewPrintWorkflowResult>
    { }

  }
}
