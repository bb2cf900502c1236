/*
 * Stores a loaded import tree and the data that belongs to it for one assigned patient. DoImport
 * sets the patient on the tree root and checks free disk space against the summed size of all
 * models. It then write-locks every model and, inside that scope, imports orders, saves the tree
 * with the media still incomplete, imports chunks, acquisition info patches, viewsets, findings
 * and extension media, resets raster mirroring and can build previews. Once the locks are released
 * it refreshes the metadata of each saved medium, marks it ActiveAndComplete and updates it. The
 * dictionary keyed by old GUIDs goes to every safe importer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Import;
using Evvovik.MediaImExport.GenericImExport.Import;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    public sealed class HighLevelImporter
    {
        private readonly IMediaSaver _mediaSaver;
        private readonly ISafeModelImporters _safeModelImporters;
        private readonly IChunkService _chunkService;
        private readonly ILocker _locker;
        private readonly MetadataImporter _metadataImporter;
        private readonly IPatientManager _patientManager;

        private ILogger _logger;

        public HighLevelImporter(
            IMediaSaver mediaSaver,
            ISafeModelImporters safeModelImporters,
            IChunkService chunkService,
            ILocker locker,
            MetadataImporter metadataImporter,
            IPatientManager patientManager,
            ILoggerService loggerService)
        {
            _mediaSaver = mediaSaver;
            _safeModelImporters = safeModelImporters;
            _chunkService = chunkService;
            _locker = locker;
            _metadataImporter = metadataImporter;
            _patientManager = patientManager;

            _logger = loggerService.GetLogger(typeof(HighLevelImporter));
        }

        /// <summary>
        /// When createPreview is false, no previews are built in the locked phase, so the later
        /// RefreshMetadata calls find none cached by this import.
        /// </summary>
        public void DoImport(MediaLoadResult loadResults, IPatientModel assignedPatient, Dictionary<Guid, IMediaBaseModel> mbmsByOldGuid, bool createPreview = true)
        {
            // Builds one lock request per model at the given level and hands them all to a single
            // Acquire call; disposing the returned container releases the locks.
            ILockContainer LockAll(List<IMediaBaseModel> media, LockLevel lockLevel)
            {
                return _locker.Acquire(media.Select(medium => MediaLockRequest(medium, lockLevel)));
            }

            var importItemRoot = loadResults.CreatedMediaBaseModelTree.RootNode;

            _logger.Info($"Starting storage for import tree with root GUID {importItemRoot.Guid}");

            // Must come before LockAll, because MediaLockRequest reads the patient GUID from each
            // model's root node.
            importItemRoot.SetPatient(assignedPatient);

            var mediaAndFindingsModelsToBeImported = importItemRoot.GetSelfAndAllChildrenModels().ToList();

            // Runs before any lock is taken or anything is written, so an import that is too large
            // fails with nothing stored.
            AssertDiskspaceIsSufficient(mediaAndFindingsModelsToBeImported, importItemRoot.Name);

            var affectedMediaBaseModels = new List<IMediaBaseModel>();

            using (LockAll(mediaAndFindingsModelsToBeImported, LockLevel.Write))
            {
                // Extended orders, when there are any, replace the plain orders; the two kinds are
                // never both imported.
                if (loadResults.ExtendedOrders.Any())
                {
                    _safeModelImporters.ImportExtendedOrdersSafe(loadResults.ExtendedOrders, mbmsByOldGuid);
                }
                else
                {
                    _safeModelImporters.ImportOrdersSafe(loadResults.Orders, mbmsByOldGuid);
                }

                // Media stay incomplete here and are switched to ActiveAndComplete only after the
                // lock scope ends. The returned list drives both preview creation and the final
                // completion loop.
                affectedMediaBaseModels = _mediaSaver.SaveTreeOnly(importItemRoot, keepMediaStateIncomplete: true);

                // These importers run only after the tree has been saved, and each receives the
                // same dictionary keyed by old GUIDs.
                _safeModelImporters.ImportChunksSafe(loadResults.RelevantChunks, mbmsByOldGuid, loadResults.ExtensionMedia);
                _safeModelImporters.ImportAcquisitionInfoPatchesSafe(loadResults.AcqisitionInfoPatches, mbmsByOldGuid);
                _safeModelImporters.ImportViewsetsSafe(loadResults.Viewsets, mbmsByOldGuid);
                _safeModelImporters.ImportFindingsSafe(loadResults.Findings, mbmsByOldGuid);
                _safeModelImporters.ImportExtensionMediaSafe(loadResults.ExtensionMedia, mbmsByOldGuid);

                // Reset Rasterimage mirroring, since this is something they need to know w/o parent image mirroring
                foreach (var rasterImageModel in mediaAndFindingsModelsToBeImported.OfType<IRasterImageModel>())
                {
                    _metadataImporter.ResetRasterImageMirroring(rasterImageModel.Guid);
                }

                if (createPreview)
                {
                    _logger.Warn($"Starting creation of preview images for imported media");

                    // These generated previews are cached in the media models
                    foreach (var mediaBaseModel in affectedMediaBaseModels)
                    {
                        mediaBaseModel.CreateOrRefreshPreviewImage();
                    }

                    _logger.Info($"Preview creation finished");
                }
            }

            // This needs to be done after the MediaBase import in order to get access to cached preview images
            // It also needs to be done outside of the LOCK scope, because parent metadata may not be present if "parent" media has not been recognized yet
            foreach (var mediaBaseModel in affectedMediaBaseModels)
            {
                mediaBaseModel.RefreshMetadata();

                ((IMediaBaseModelInternal)mediaBaseModel).State = VelnoLin.Data.Dto.Media.MediaState.ActiveAndComplete;

                // Persists the refreshed metadata together with the ActiveAndComplete state set
                // just above.
                mediaBaseModel.Update();
            }

            _logger.Info($"Ending storage for import tree with root GUID {importItemRoot.Guid}");
        }

        private void AssertDiskspaceIsSufficient(List<IMediaBaseModel> flatModels, string rootName)
        {
            // Sums CalculatedMemorySize as ulong from 0. Example: models of 100, 200 and 300 bytes
            // need 600; an empty list needs 0 and always passes.
            var memoryNeeded = flatModels.Aggregate((ulong)0, (sum, mediaBaseModel) => sum + mediaBaseModel.CalculatedMemorySize);
            var memoryAvailable = _chunkService.GetAvailableSpaceInPData();

            // Equality passes: 600 bytes needed with 600 available lets the import go on.
            if (memoryNeeded <= memoryAvailable)
            {
                return;
            }

            throw new System.Exception($"Not enough memory to store all {memoryNeeded} bytes of media data to disk from import item root {rootName}");
        }

        internal static LockRequest MediaLockRequest(IMediaBaseModel medium, LockLevel lockLevel)
        {
            // Each Otl lock covers the medium's GUID and carries the GUID of the patient on its
            // root node, so that root must already have a patient.
            return new LockRequest(medium.Guid, lockLevel, LockType.Otl, medium.RootNode.Patient.Guid);
        }
    }
}
