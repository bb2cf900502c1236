/*
 * Holds, read-only after construction, a report builder, the paginated document it produced and
 * two callbacks. A preview consumer can show the document, ask for a re-render with new
 * ReportBuildSettings, or request a printable document. Instances are the payload of
 * PrintPreviewEvent.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using System;
using System.Windows.Documents;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  /// <summary>
  /// Describes the result of a report workflow.
  /// </summary>
  public sealed class PreviewPrintWorkflowResult
  {
    private readonly IReportBuilder _builder;
    private readonly DocumentPaginator _document;
    private readonly Action<IReportBuilder, ReportBuildSettings> _reRenderRequest;
    /// <summary>
    /// The third parameter is a continuation that receives the finished DocumentPaginator, so the
    /// printable document comes back through a callback.
    /// </summary>
    private readonly Action<IReportBuilder, ReportBuildSettings, Action<DocumentPaginator>> _createPrintableDocument;

    #region Constructor

    /// <summary>
    /// No argument is checked for null; each is stored as given and returned unchanged by its
    /// property.
    /// </summary>
    public PreviewPrintWorkflowResult(IReportBuilder builder, DocumentPaginator document, Action<IReportBuilder, ReportBuildSettings> reRenderRequest, Action<IReportBuilder, ReportBuildSettings, Action<DocumentPaginator>> createPrintableDocument)
    {
      _builder = builder;
      _document = document;
      _reRenderRequest = reRenderRequest;
      _createPrintableDocument = createPrintableDocument;
    }

    #endregion Constructor

    #region Properties

    public IReportBuilder Builder
    {
      get
      {
        return _builder;
      }
    }

    public DocumentPaginator Document
    {
      get
      {
        return _document;
      }
    }

    public Action<IReportBuilder, ReportBuildSettings> ReRenderRequest
    {
      get
      {
        return _reRenderRequest;
      }
    }

    public Action<IReportBuilder, ReportBuildSettings, Action<DocumentPaginator>> CreatePrintableDocument
    {
      get
      {
        return _createPrintableDocument;
      }
    }

    #endregion Properties
  }
}
