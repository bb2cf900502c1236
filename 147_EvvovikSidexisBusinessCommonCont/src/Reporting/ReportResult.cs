/*
 * Wraps the DocumentPaginator of a built report; the reference is set only at construction.
 */
using System.Windows.Documents;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public class ReportResult
    {
        public ReportResult(DocumentPaginator document)
        {
            Document = document;
        }

        public DocumentPaginator Document { get; private set; }
    }
}
