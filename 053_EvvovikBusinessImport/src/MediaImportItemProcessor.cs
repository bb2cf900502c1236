/*
 * Imports media items into patient records. First, each item that has no assigned patient but
 * carries valid patient data gets a patient looked up or created, once per distinct patient data;
 * items whose lookup fails are dropped. Then each remaining item is imported under one progress
 * sequence. A media info is loaded as a tree of media models through its import factory,
 * time-stamped, given fresh GUIDs when copying or when a GUID is already stored, and handed to the
 * high-level importer. Per-file failures are collected in a single ImportResult instead of being
 * thrown.
 */
namespace Evvovik.Business.Import
{
    #region Usings

    using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
    using Evvovik.Business.Import.Contracts;
    using Evvovik.Business.Import.Utils;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Data.MediaManagement.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;
    using Evvovik.Import.Resources.Properties;

    #endregion

    public class MediaImportItemProcessor : IMediaImportItemProcessor
    {
        #region Constructors

        public MediaImportItemProcessor(ILoggerService loggerService, Func<IProgressSequence> progressSequenceFactory, IMediaFactory mediaFactory,
            IPatientManager patientManager, ImportContractsChecker checker, IModelImportFactories modelImportFactories,
            HighLevelImporter highLevelImporter, IMediaBaseDataService mediaBaseDataService)
        {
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

        #region Public Methods

        /// <summary>
        /// Timeout and communication exceptions raised while resolving patients reach the caller;
        /// failures of single files are recorded in the returned result instead.
        /// </summary>
        public IImportResult StoreMediaImportItems(IList<IMediaImportItem> itemsToImport, bool importDuplicates, bool isBackgroundImport)
        {
            _logger.Warn("Starting StoreMediaImportItems");
            // Must run before the progress loop. It assigns patients and removes failed items from
            // itemsToImport, so the progress total and the imported set cover only the remaining
            // items.
            EnsurePatientsOrFilter(itemsToImport);
            var importResult = new ImportResult();
            ProcessItemsWithProgressPublisher(itemsToImport, mediaImportItem => ImportSingleImportItem(importResult, mediaImportItem),
                Resources.ImportProgressShortText, mediaImportItem => string.Format(Resources.ImportProgressText, mediaImportItem.MediaInfo.Filepath));
            return importResult;
        }

        #endregion

        /// <summary>
        /// Replaces the GUID of every loaded model through the internal interface and also gives
        /// each extension medium a new GUID, so the stored copy gets its own identities.
        /// </summary>
        private static void SetNewGuids(IEnumerable<IMediaBaseModel> flatModels, MediaLoadResult loadResults)
        {
            foreach (var model in flatModels)
                ((IMediaBaseModelInternal)model).Guid = Guid.NewGuid();
            foreach (var extensionMediaImportInfo in loadResults.ExtensionMedia)
                extensionMediaImportInfo.NewGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Lets WCF timeout and communication failures reach the caller unchanged, while any other
        /// exception is handed to onNonWcfException and not rethrown.
        /// </summary>
        private static void ExecuteAndShieldSemanticExceptions(Action toExecute, Action<Exception> onNonWcfException)
        {
            try
            {
                toExecute.Invoke();
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                onNonWcfException.Invoke(ex);
            }
        }

        private void EnsurePatientsOrFilter(ICollection<IMediaImportItem> itemsToImport)
        {
            // Items are grouped by their patient data so that GetOrCreatePatient runs once per
            // distinct patient; for example, five items sharing one patient record cause a single
            // call. GroupBy reads the whole filtered source before yielding its first group, so
            // removing items from itemsToImport in the failure handler does not disturb this loop.
            foreach (var currentItems in itemsToImport.Where(UnsetWithValidPatientInfo).GroupBy(item => item.MediaInfo.PatientInfo.Value))
                ExecuteAndShieldSemanticExceptions(() =>
                {
                    var assignedPatient = _modelImportFactories.GetOrCreatePatient(currentItems.Key);
                    foreach (var item in currentItems)
                        item.AssignedPatient = assignedPatient;
                }, ex =>
                {
                    var message = $"GetOrCreatePatient for PatientInfo {currentItems.Key} failed. Ignoring {currentItems.Count()} items.";
                    _logger.Warn(message, ex);
                    // Dropped items are not counted in the progress total, not imported and not
                    // listed in the result.
                    foreach (var item in currentItems)
                        itemsToImport.Remove(item);
                });
        }

        /// <summary>
        /// Selects only items still without a patient whose patient data is present and accepted by
        /// the patient manager; items without patient data stay in the list unassigned.
        /// </summary>
        private bool UnsetWithValidPatientInfo(IMediaImportItem mediaImportItem)
        {
            if (mediaImportItem.AssignedPatient != null)
                return false;
            return mediaImportItem.MediaInfo.PatientInfo.HasValue && _patientManager.IsPatientDataValid(mediaImportItem.MediaInfo.PatientInfo.Value);
        }

        private void ProcessItemsWithProgressPublisher<T>(ICollection<T> items, Action<T> singleItemProcessor, string startText,
            Func<T, string> longDescription)
        {
            using (IProgressSequence progressSequence = _progressSequenceFactory())
            {
                // Progress is a 1-based count out of items.Count and is published before each item
                // is processed. With three items, the values 1, 2 and 3 announce the item about to
                // start.
                progressSequence.PublishStart(startText, 0f, 0f, items.Count);
                long iteration = 0;
                foreach (var item in items)
                {
                    iteration++;
                    progressSequence.PublishProgress(iteration);
                    progressSequence.LongDescription = longDescription(item);
                    singleItemProcessor(item);
                }
            }
        }

        private void ImportSingleImportItem(ImportResult importResult, IMediaImportItem mediaImportItem)
        {
            // Any duplication type other than NoDuplication makes the import store a copy with
            // fresh GUIDs.
            var makeCopy = mediaImportItem.MediaDuplicationType != MediaDuplicationType.NoDuplication;
            IPatientModel patient = mediaImportItem.AssignedPatient;
            // A container's own info is not passed on; each child is imported separately, so one
            // failing child does not stop its siblings.
            IEnumerable<MediaInfo> mediaInfos = mediaImportItem.MediaInfo.IsContainer ? mediaImportItem.MediaInfo.Children : new[] { mediaImportItem.MediaInfo };
            foreach (var mediaInfo in mediaInfos)
                ImportSingleMediaInfo(importResult, mediaInfo, patient, makeCopy);
        }

        private void ImportSingleMediaInfo(ImportResult result, MediaInfo mediaInfo, IPatientModel assignedPatient, bool makeCopy)
        {
            try
            {
                _checker.AssertMemoryIsSufficient(mediaInfo);
                _checker.AssertPatientIsAssigned(mediaInfo, assignedPatient);

                // A null parent makes this media info the root of the loaded tree.
                MediaLoadResult loadResults = LoadRecursive(mediaInfo, null);
                _checker.AuditChangeOfOriginalPatient(loadResults.CreatedMediaBaseModelTree, mediaInfo, assignedPatient);

                var flatMediaModels = loadResults.CreatedMediaBaseModelTree.RootNode.GetSelfAndAllChildrenModels().ToList();
                // Every model in the tree gets the source's creation date, or the current time
                // when that date is missing.
                flatMediaModels.ForEach(item => item.CreationTimeStamp = mediaInfo.CreationDate ?? DateTime.Now);
                // Keyed by the GUIDs as loaded; a duplicate GUID within one tree makes
                // ToDictionary throw, which lands in the catch below. The dictionary is built
                // before SetNewGuids, so its keys stay the original GUIDs even when the models
                // receive new ones.
                var existingModels = flatMediaModels.ToDictionary(key => key.Guid, value => value);

                // The database query is skipped when a copy is wanted anyway. If any loaded GUID
                // already exists, every model and extension medium gets a new GUID, not only the
                // colliding ones.
                if (makeCopy || LastMinuteGuidDuplicateBarrier(existingModels.Keys))
                    SetNewGuids(flatMediaModels, loadResults);
                _highLevelImporter.DoImport(loadResults, assignedPatient, existingModels);

                var selfAndAllChildren = ImportContractsChecker.GetSelfAndAllChildren(mediaInfo).ToArray();
                result.ImportedFiles.AddRange(selfAndAllChildren.Select(info => info.Filepath));
                // Each info, nested children included, is disposed after its path has been
                // recorded.
                foreach (var info in selfAndAllChildren)
                    info.Dispose();
                // Read after SetNewGuids, so these are the GUIDs actually handed to the importer.
                Guid[] guidsOfFilesToDelete = flatMediaModels.Select(media => media.Guid).ToArray();
                result.ImportedMediaGuids.AddRange(guidsOfFilesToDelete);
            }
            catch (Exception ex)
            {
                // Any failure, including a failed assertion, marks this media info's path as not
                // imported and is logged rather than rethrown.
                result.NotImportedFilesDueToImportError.Add(mediaInfo.Filepath);
                _logger.Warn("Generic import error", ex);
            }
        }

        private bool LastMinuteGuidDuplicateBarrier(IEnumerable<Guid> guidsToImport)
        {
            return _mediaBaseDataService.GetByGuids(guidsToImport).Any();
        }

        /// <summary>
        /// Loads one media info through its own import factory, then loads its children with the
        /// newly created tree as their parent, and merges everything. For example, children c1, c2
        /// and c3 give Merge(own, Merge(Merge(c1, c2), c3)).
        /// </summary>
        private MediaLoadResult LoadRecursive(MediaInfo mediaImportItem, IMediaBaseModel parentMediaBaseModel)
        {
            MediaLoadResult importedData = mediaImportItem.ImportFactory(_mediaFactory, _progressSequenceFactory, (INewMediaBaseModel)parentMediaBaseModel);
            // This early return guarantees that the seedless Aggregate below never sees an empty
            // sequence, which would throw.
            if (!mediaImportItem.Children.Any())
                return importedData;
            MediaLoadResult childRecursiveLoads = mediaImportItem.Children.Select(childItem => LoadRecursive(childItem, importedData.CreatedMediaBaseModelTree)).Aggregate(MediaLoadResult.Merge);
            return MediaLoadResult.Merge(importedData, childRecursiveLoads);
        }

        #region Fields

        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IMediaFactory _mediaFactory;
        private readonly IPatientManager _patientManager;
        private readonly ILogger _logger;
        private readonly ImportContractsChecker _checker;
        private readonly IModelImportFactories _modelImportFactories;
        private readonly HighLevelImporter _highLevelImporter;
        private readonly IMediaBaseDataService _mediaBaseDataService;

        #endregion
    }
}
