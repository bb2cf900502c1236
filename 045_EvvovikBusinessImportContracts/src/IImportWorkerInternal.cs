using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// The internal import worker of the Evvovik.Import
    /// <para>Its responsibility is to provide the functionality 
    /// to start the actual import of files that have already 
    /// been evaluated by the provided stream providers</para>
    /// </summary>
    public interface IImportWorkerInternal : Evvovik.Sidexis.Business.Common.Contracts.Import.IImportWorker
    {
        /// <summary>
        /// Internal method to queue a file import by user input or front-driven dialogs
        /// </summary>
        /// <param name="mediaImportItems"><see cref="List{T}"/> of <see cref="IMediaImportItem"/> to import</param>
        /// <param name="deleteFilesAfterImport">Specify if the files should be deleted after successful import</param>
        /// <param name="importDuplicates">Specifies of duplicated should be imported or skipped</param>
        /// <param name="finishedCallback">Finished Callback method defined in a frontend</param>
        void QueueForStorage(IList<IMediaImportItem> mediaImportItems, bool deleteFilesAfterImport, bool importDuplicates,
          System.Action<IImportResult> finishedCallback);
        /// <summary>
        /// Gathers all import items using the provided stream providers
        /// in a queue and returns it
        /// </summary>
        /// <returns><see cref="List{T}"/> of <see cref="IMediaImportItem"/></returns>
        List<IMediaImportItem> GatherAllImportItems(IList<IStreamProvider> streamProviders,
            bool combinePackages, CancellationToken cancellationToken);
    }
}
