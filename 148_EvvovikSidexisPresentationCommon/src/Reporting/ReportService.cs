/*
 * Builds a paginated report and returns it through a processing token. The injected template
 * provider supplies a template document for the given report type and style. CreateReport unboxes
 * the report type to pick a single-image or workspace paginator, whose scaling reads the
 * template's reference paper height. It copies the page size, orientation, header/footer data and
 * report data onto the paginator's source document, then reports success with the paginator
 * wrapped in a ReportResult.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools;
using Evvovik.Sidexis.Common;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public sealed class ReportService : IReportService
    {
        #region Methods
        /// <summary>
        /// This is the only source of template documents. It is set once by the constructor and
        /// read on each CreateReport call.
        /// </summary>
        private readonly IReportTemplateProvider _templateProvider;


        public ReportService(IReportTemplateProvider templateProvider)
        {
            _templateProvider = templateProvider;
        }
        public void CreateReport(object reportData, object headerFooterData, object reportTypeID, object styleID, ReportLayout layout, ProcessingToken<ReportResult> token)
        {
            // The `as` cast yields null rather than throwing when the provider returns something
            // other than a ReportDocument.
            ReportDocument doc = _templateProvider.GetTemplate(reportTypeID, styleID) as ReportDocument;
            ReportDocument sourceDoc;
            
            // Unboxing needs reportTypeID to be a boxed ReportTypes or its underlying type; any
            // other boxed type throws InvalidCastException.
            switch((ReportTypes)reportTypeID)
            {
                case ReportTypes.SingleImageReport: 
                    #region SingleImageReport

                    // The lambda reads doc.ReferencePaperHeight each time scaling evaluates it,
                    // not once here.
                    SingleImagePaginator singleImagePaginator = new SingleImagePaginator(doc, new ReportScaling(() => doc.ReferencePaperHeight ));
                    singleImagePaginator.PageSize = layout.PageSize;
                    // The layout and data go onto the paginator's Source document, read back
                    // through a cast, rather than onto doc directly.
                    sourceDoc = singleImagePaginator.Source as ReportDocument;
                    sourceDoc.LayoutFormat = layout.PageOrientation;   
                    sourceDoc.HeaderFooterData = headerFooterData;
                    sourceDoc.DataContext = reportData;
                    sourceDoc.DisableHeaderFooter = layout.DisableHeaderFooter;
                    token.OnSuccess(new ReportResult(singleImagePaginator));

                    break;

                #endregion
                case ReportTypes.WorkspaceReport:
                    #region WorkspaceReport

                    WorkspacePaginator workspacePaginator = new WorkspacePaginator(doc, new ReportScaling(() => doc.ReferencePaperHeight ));
                    workspacePaginator.PageSize = layout.PageSize;
                    sourceDoc = workspacePaginator.Source as ReportDocument;
                    sourceDoc.LayoutFormat = layout.PageOrientation;      
                    sourceDoc.HeaderFooterData = headerFooterData;
                    sourceDoc.DataContext = reportData;
                    sourceDoc.DisableHeaderFooter = layout.DisableHeaderFooter;
                    token.OnSuccess(new ReportResult(workspacePaginator));

                    break;

                #endregion
                // Any other report type takes the same steps as WorkspaceReport, using a workspace
                // paginator.
                default:
                    WorkspacePaginator fallbackPaginator = new WorkspacePaginator(doc, new ReportScaling(() => doc.ReferencePaperHeight ));
                    fallbackPaginator.PageSize = layout.PageSize;
                    sourceDoc = fallbackPaginator.Source as ReportDocument;
                    sourceDoc.LayoutFormat = layout.PageOrientation ;   
                    sourceDoc.HeaderFooterData = headerFooterData;
                    sourceDoc.DataContext = reportData;
                    sourceDoc.DisableHeaderFooter = layout.DisableHeaderFooter;
                    token.OnSuccess(new ReportResult(fallbackPaginator));
                    break;
            }

        }
        #endregion

    }
}
