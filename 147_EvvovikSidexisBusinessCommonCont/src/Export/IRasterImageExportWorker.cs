using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IRasterImageExportWorker
    {
        /// <summary>
        /// Exports the items.
        /// </summary>
        /// <param name="exportPayload">The export payload.</param>
        void ExportItems(RasterImageExportPayload exportPayload);
    }
}
