/*
 * Imports media items for their patients and collects the outcome in one ImportResult.
 * StoreMediaImportItems first settles patients: items with no assigned patient but valid patient
 * info get one from GetOrCreatePatient, items whose lookup fails are dropped from the caller's
 * list, and deleted assigned patients are undeleted. Each remaining item is then imported under a
 * progress sequence. Container items are split into their children, and each media info is loaded
 * recursively into a model tree, given fresh Guids when needed, and passed to the high-level
 * importer. A failure in one media info is logged and recorded in the result, while timeout and
 * communication errors during patient resolution propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Business.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Import
{
    public class MediaImportItemProcessor : IMediaImportItemProcessor
    {
        #region Fields and constructor

        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IMediaFactory _mediaFactory;
        private readonly IPatientManager _patientManager;
        private readonly ILogger _logger;
        private readonly ImportContractsChecker _checker;
        private readonly IModelImportFactories _modelImportFactories;
        private readonly HighLevelImporter _highLevelImporter;
        private readonly IMediaBaseDataService _mediaBaseDataService;

        public MediaImportItemProcessor(ILoggerService loggerService, Func<IProgressSequence> progressSequenceFactory, IMediaFactory mediaFactory,
                                        IPatientManager patientManager, ImportContractsChecker checker, IModelImportFactories modelImportFactories,
                                        HighLevelImporter highLevelImporter, IMediaBaseDataService mediaBaseDataService)
        {
            // The logger is keyed by the runtime type, so a subclass logs under its own name.
            _logger = loggerService.GetLogger(GetType());
            _progressSequenceFactory = progressSequenceFactory;
            _mediaFactory = mediaFactory;
            _patientManager = patientManager;
            _checker = checker;
            _modelImportFactories = modelImportFactories;
            _highLevelImporter = highLevelImporter;
            _mediaBaseDataService = mediaBaseDataService;
        }

        #endregion

        #region IMediaImportItemProcessor implementation

        public IImportResult StoreMediaImportItems(IList<IMediaImportItem> itemsToImport, bool importDuplicates, bool createPreview = true)
        {
            _logger.Info("Starting StoreMediaImportItems");
            // Patient creation runs before the undelete pass, so a deleted patient returned by
            // GetOrCreatePatient is also undeleted.
            EnsureNewPatientsOrFilter(itemsToImport);
            UndeleteExistingPatients(itemsToImport);
            var importResult = new ImportResult();

            // Items are processed in list order. Errors inside one media info are caught in
            // ImportSingleMediaInfo, so the loop keeps going after a failed file.
            ProcessItemsWithProgressPublisher(itemsToImport, mediaImportItem => ImportSingleImportItem(importResult, mediaImportItem, createPreview), Resources.ImportProgressShortText, mediaImportItem => string.Format(Resources.ImportProgressText, mediaImportItem.MediaInfo.Filepath));
            return importResult;
        }

        private void UndeleteExistingPatients(IList<IMediaImportItem> itemsToImport)
        {
            // Grouping means UndeletePatient is called once per distinct deleted patient. The
            // null-key group, items without a patient, is skipped. Each item in the group is then
            // pointed at the model returned by the undelete.
            foreach (var group in itemsToImport.GroupBy(item => item.AssignedPatient))
            {
                var patient = group.Key;
                if (patient != null && patient.IsDeleted)
                {
                    patient = _patientManager.UndeletePatient(patient);
                    foreach (var item in group)
                    {
                        item.AssignedPatient = patient;
                    }
                }
            }
        }

        /// <summary>
        /// Every model in the loaded tree and every extension media entry gets a new Guid. The
        /// importModelsByGuid dictionary built earlier keeps the loaded Guids as keys, but its
        /// values are these same model objects.
        /// </summary>
        private static void SetNewGuids(IEnumerable<IMediaBaseModel> flatModels, MediaLoadResult loadResults)
        {
            foreach (var flatModel in flatModels)
            {
                ((IMediaBaseModelInternal)flatModel).Guid = Guid.NewGuid();
            }
            foreach (var extensionMediaInfo in loadResults.ExtensionMedia)
            {
                extensionMediaInfo.NewGuid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Timeout and communication exceptions are rethrown and end the whole import. Any other
        /// exception goes to the handler, and the caller continues with the next group.
        /// </summary>
        private static void ExecuteAndShieldSemanticExceptions(Action toExecute, Action<Exception> onNonWcfException)
        {
            try
            {
                toExecute();
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception e)
            {
                onNonWcfException(e);
            }
        }

        #endregion

        #region Helper methods

        private void EnsureNewPatientsOrFilter(ICollection<IMediaImportItem> itemsToImport)
        {
            // GroupBy reads the whole source before it yields the first group, so removing items
            // from itemsToImport in the failure handler does not disturb this enumeration.
            foreach (var currentItems in itemsToImport
                .Where(UnsetWithValidPatientInfo)
                .GroupBy(item => item.MediaInfo.PatientInfo.Value))
            {
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    var requestedPatient = _modelImportFactories.GetOrCreatePatient(currentItems.Key);
                    foreach (var item in currentItems)
                    {
                        item.AssignedPatient = requestedPatient;
                    }
                },
                (ex) =>
                {
                    // The message reports how many items of this patient-info group are dropped
                    // from the import.
                    var msg = string.Format("GetOrCreatePatient for PatientInfo {0} failed. Ignoring {1} items.", currentItems.Key, currentItems.Count());
                    _logger.Warn(msg, ex);
                    foreach (var item in currentItems)
                    {
                        itemsToImport.Remove(item);
                    }
                });
            }
        }


        /// <summary>
        /// Only items that have no patient yet and carry non-null patient info that passes IsValid
        /// qualify. All other items keep their current assignment.
        /// </summary>
        private bool UnsetWithValidPatientInfo(IMediaImportItem mediaImportItem)
        {
            if (mediaImportItem.AssignedPatient != null)
            {
                return false;
            }
            var patientInfo = mediaImportItem.MediaInfo.PatientInfo;
            return patientInfo == null ? false : patientInfo.Value.IsValid();
        }

        private void ProcessItemsWithProgressPublisher<T>(ICollection<T> items, Action<T> singleItemProcessor, string startText, Func<T, string> longDescription)
        {
            // Disposing the sequence in the using block ends it even when an item processor
            // throws.
            using (var progress = _progressSequenceFactory())
            {
                // The range is 0 to items.Count. The counter is published before each item runs,
                // so the first item reports 1 and the last reports Count.
                progress.PublishStart(startText, 0, 0, items.Count);
                long counter = 0;
                foreach (var item in items)
                {
                    counter++;
                    progress.PublishProgress(counter);
                    progress.LongDescription = longDescription(item);
                    singleItemProcessor(item);
                }
            }
        }

        private void ImportSingleImportItem(ImportResult importResult, IMediaImportItem mediaImportItem, bool createPreview)
        {
            // Every duplication type except Overwrite imports as a copy with fresh Guids. With
            // Overwrite, the loaded Guids are kept unless the database already holds one of them.
            bool makeCopy = mediaImportItem.MediaDuplicationType != MediaDuplicationType.Overwrite;

            var mediaInfo     = mediaImportItem.MediaInfo;
            var assignedPatient = mediaImportItem.AssignedPatient;
            // For a container, only its children are imported, each as a separate media info with
            // its own error handling. The container itself is not imported.
            var mediaInfoList = mediaInfo.IsContainer ? (IEnumerable<MediaInfo>)mediaInfo.Children : new[] { mediaImportItem.MediaInfo };
            foreach (var info in mediaInfoList)
            {
                ImportSingleMediaInfo(importResult, info, assignedPatient, makeCopy, createPreview);
            }
        }

        private void ImportSingleMediaInfo(ImportResult result, MediaInfo mediaInfo, IPatientModel assignedPatient, bool makeCopy, bool createPreview)
        {
            List<IMediaBaseModel> newModelsFlat;
            try
            {
                // These checks throw on failure, and the catch below records the file as not
                // imported.
                _checker.AssertMemoryIsSufficient(mediaInfo);
                _checker.AssertPatientIsAssigned(mediaInfo, assignedPatient);

                var mediaLoadResult = LoadRecursive(mediaInfo, null);
                _checker.AuditChangeOfOriginalPatient(mediaLoadResult.CreatedMediaBaseModelTree, mediaInfo, assignedPatient);

                newModelsFlat = mediaLoadResult.CreatedMediaBaseModelTree.RootNode.GetSelfAndAllChildrenModels().ToList();
                // If the media has no creation date, every model in the tree gets the same current
                // time.
                newModelsFlat.ForEach(item => item.CreationTimeStamp = mediaInfo.CreationDate ?? DateTime.Now);

                // ToDictionary throws if two models in the tree share a Guid, and that file then
                // counts as an import error.
                var importModelsByGuid = newModelsFlat.ToDictionary(key => key.Guid, value => value);
                // Because of the short-circuit, the database query runs only when makeCopy is
                // false.
                if (makeCopy || LastMinuteGuidDuplicateBarrier(importModelsByGuid.Keys))
                {
                    SetNewGuids(newModelsFlat, mediaLoadResult);
                }
                _highLevelImporter.DoImport(mediaLoadResult, assignedPatient, importModelsByGuid, createPreview);

                // The file paths of this info and all its children are added to the result, and
                // then each info is disposed.
                var toImportAndAncestors = ImportContractsChecker.GetSelfAndAllChildren(mediaInfo).ToArray();

                result.ImportedFiles.AddRange(toImportAndAncestors.Select(info => info.Filepath));
                foreach (var info in toImportAndAncestors)
                {
                    info.Dispose();
                }

                // The Guids are read after SetNewGuids, so the result holds the Guids the models
                // were imported with.
                result.ImportedMedia.AddRange(newModelsFlat);

                var guidsToImport = newModelsFlat.Select(media => media.Guid).ToArray();


                result.ImportedMediaGuids.AddRange(guidsToImport);
            }
            catch (Exception ex)
            {
                // Only this media info's path is recorded. Earlier steps may already have changed
                // state before the exception.
                result.NotImportedFilesDueToImportError.Add(mediaInfo.Filepath);
                _logger.Warn("Generic import error", ex);
            }
        }

        /// <summary>
        /// Returns true if any of the given Guids already exists in stored media, which forces new
        /// Guids even in Overwrite mode.
        /// </summary>
        private bool LastMinuteGuidDuplicateBarrier(IEnumerable<Guid> guidsToImport)
        {
            var mediaBaseDtos = _mediaBaseDataService.GetByGuids(guidsToImport);
            return mediaBaseDtos.Any();
        }

        private MediaLoadResult LoadRecursive(MediaInfo mediaImportItem, IMediaBaseModel parentMediaBaseModel)
        {
            // Each info's ImportFactory builds its own load result under the given parent model,
            // which is null for the root.
            var importedData = mediaImportItem.ImportFactory(_mediaFactory, _progressSequenceFactory, (INewMediaBaseModel)parentMediaBaseModel);
            if (!mediaImportItem.Children.Any())
            {
                return importedData;
            }
            // Children are loaded with this node's tree as parent and merged left to right. For
            // children A and B, the result is Merge(self, Merge(A, B)). Aggregate has no seed, but
            // this line only runs when there is at least one child.
            var childData = mediaImportItem.Children.Select(childItem => LoadRecursive(childItem, importedData.CreatedMediaBaseModelTree)).Aggregate(MediaLoadResult.Merge);
            return MediaLoadResult.Merge(importedData, childData);
        }

        #endregion
    }
}
