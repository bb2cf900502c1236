namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.PatientManagement.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Gathering is separate from storage, so items can be reviewed, for example for patient
    /// assignment or duplicates, before they are queued.
    /// </summary>
    public interface IImportWorker
    {
        /// <summary>
        /// Look for all importable content. Group packages from images and patients where necessary.
        /// </summary>
        /// <param name="streamProviders">Provide all files to be processed.</param>
        /// <param name="combinePackages">false can be set, if we want to import images only (no patient related symbols)</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A new list of MediaImportItems which can be stored with <see cref="QueueForStorage"/> or <see cref="QueueForGatherAndStorage"/> later.</returns>
        List<IMediaImportItem> GatherAllImportItems(
            IList<IStreamProvider> streamProviders,
            bool combinePackages,
            CancellationToken cancellationToken);

        /// <summary>
        /// Import from file list. This includes deletion of original files.
        /// 
        /// Skip gathering <see cref="MediaImportItem"/> by using <see cref="GatherAllImportItems"/> before.
        /// </summary>
        /// <param name="mediaImportItems"></param>
        /// <param name="deleteFilesAfterImport">Original files may be deleted.</param>
        /// <param name="importDuplicates">Duplicated importItems can be imported again</param>
        /// <param name="finishedCallback">Execute what is necessary after import</param>
        void QueueForStorage(
            IList<IMediaImportItem> mediaImportItems,
            bool deleteFilesAfterImport,
            bool importDuplicates,
            Action<IImportResult> finishedCallback);

        /// <summary>
        /// Import from directory content. This includes deletion of original files.
        /// 
        /// Import with wrap and go feature.
        /// </summary>
        /// <param name="files">Directory content.</param>
        /// <param name="patientModel">A patient to assign, that overrides any assignments given in previous files.</param>
        /// <param name="deleteFilesAfterImport">Catch acquisition images.</param>
        /// <param name="wrapAndGoHack"></param>
        /// <param name="importDuplicates">Duplicated importItems can be imported again</param>
        /// <param name="finishedCallback">Notify don'e</param>
        void QueueForGatherAndStorage(
            IEnumerable<string> files,
            IPatientModel patientModel,
            bool deleteFilesAfterImport,
            bool wrapAndGoHack,
            bool importDuplicates,
            Action<IImportResult> finishedCallback);

        /// <summary>
        /// Stores a single media synchronously. A duplicate is reported as a result value, not as
        /// an exception.
        /// </summary>
        StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel);
    }
}
