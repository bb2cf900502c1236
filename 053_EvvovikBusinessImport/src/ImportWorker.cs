/*
 * Turns files into media import items, filters out duplicates, stores the rest for a patient and
 * optionally deletes the source files. The two Queue methods build a work closure and a completion
 * closure and hand both to one runner created in the constructor, so callers return at once and
 * results arrive through the callback. Gathering asks each importer in turn about each stream
 * provider, and the first importer that recognises a file decides the items made from it.
 * StoreMTokenMedia does its duplicate check and storage on the calling thread instead. Source
 * files are deleted only when they were self-contained and appear among the result's imported
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Utils;
using Evvovik.Import.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using IImportWorker = Evvovik.Sidexis.Business.Common.Contracts.Import.IImportWorker;

namespace Evvovik.Business.Import
{
    public class ImportWorker : IImportWorkerInternal, IImportWorker
    {
        private readonly IMediaImportItemProcessor _mediaImportItemProcessor;
        private readonly IDuplicateChecker _duplicateChecker;
        private readonly IPatientManager _patientManager;
        private readonly ILogger _logger;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly INotificationSender _notificationSender;
        /// <summary>
        /// Shared by both Queue methods, so every queued gather or store job goes through this one
        /// instance.
        /// </summary>
        private readonly UnstoppableSerialTaskRunner _storeRunner;

        public ImportWorker(ILoggerService loggerService,
                            IMediaImportItemProcessor mediaImportItemProcessor,
                            IDuplicateChecker duplicateChecker,
                            IPatientManager patientManager,
                            IImporterExporterLocator importerExporterLocator,
                            IOwsEventAggregator eventAggregator,
                            INotificationSender notificationSender)
        {
            _notificationSender = notificationSender;
            _logger = loggerService.GetLogger(GetType());
            _mediaImportItemProcessor = mediaImportItemProcessor;
            _duplicateChecker = duplicateChecker;
            _patientManager = patientManager;
            _importerExporterLocator = importerExporterLocator;
            _storeRunner = new UnstoppableSerialTaskRunner(loggerService, eventAggregator);
        }

        /// <summary>
        /// The files sequence is enumerated inside the closure, so it is read only when the runner
        /// executes the job, not when this method is called.
        /// </summary>
        public void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel, bool deleteFilesAfterImport, bool wrapAndGoHack, bool importDuplicates, Action<IImportResult> finishedCallback)
        {
            Func<object, IImportResult> gatherAndStore = state =>
            {
                // The runner's state object is cast to a CancellationToken here; any other state
                // type would throw InvalidCastException.
                CancellationToken token = (CancellationToken)state;
                token.ThrowIfCancellationRequested();

                var streamProviders = files.BuildStreamProviders().ToArray();

                // With combinePackages false, a file holding several media becomes several items
                // that are not self-contained, so DeleteItems never removes that file.
                List<IMediaImportItem> mediaImportItems = GatherAllImportItems(streamProviders, false, token);

                // GatherImportItems yields at least one item per provider, even if only a failure
                // item, so this list is empty only when files was empty.
                if (!mediaImportItems.Any()) //short circuit for empty imports
                {
                    return new ImportResult();
                }

                token.ThrowIfCancellationRequested();

                // Missing patient names and birth date are filled in before the caller's patient
                // is applied below.
                if (wrapAndGoHack)
                {
                    foreach (IMediaImportItem mediaImportItem in mediaImportItems)
                    {
                        EnsureWrapAndGoPatient(mediaImportItem);
                    }
                }

                if (patientModel != null)
                {
                    mediaImportItems.AssignPatient(patientModel);
                }

                // This branch skips the duplicate checker entirely and passes every gathered item
                // to storage, failure items included.
                if (importDuplicates)
                {
                    IImportResult importResult = _mediaImportItemProcessor.StoreMediaImportItems(mediaImportItems, importDuplicates: true, storeDuplicationHash: true);

                    if (deleteFilesAfterImport)
                    {
                        DeleteItems(mediaImportItems, importResult);
                    }

                    return importResult;
                }

                var mediaImportItemArray = mediaImportItems.ToArray();
                // The check sets MediaDuplicationType on each item, which the lookup below reads.
                _duplicateChecker.PerformCompleteCheck(mediaImportItemArray);

                // Keyed true for items with no duplication; indexing a key that has no items
                // yields an empty sequence instead of throwing.
                var itemsByNoDuplication = mediaImportItemArray.ToLookup(item => item.MediaDuplicationType ==
                                                                 MediaDuplicationType.NoDuplication);

                // Deferred until the AddRange below. Example: three items with one flagged as a
                // duplicate gives two stored items and one path in NotImportedDuplicates.
                var notImportedDuplicates = itemsByNoDuplication[false].Select(mediaImportItem => mediaImportItem.MediaInfo.Filepath);

                IImportResult result;
                if (itemsByNoDuplication[true].Any())
                {
                    result = _mediaImportItemProcessor.StoreMediaImportItems(itemsByNoDuplication[true].ToList(), importDuplicates: false, storeDuplicationHash: true);

                    if (deleteFilesAfterImport)
                    {
                        DeleteItems(itemsByNoDuplication[true], result);
                    }
                }
                else
                {
                    // When every item is a duplicate nothing is stored, and this empty result
                    // carries only the duplicate paths.
                    result = new ImportResult();
                }

                result.NotImportedDuplicates.AddRange(notImportedDuplicates);
                return result;

            };

            // The caller's callback runs first; the notification goes out only when media GUIDs
            // were imported, marked true and carrying the patient's GUID when a patient was given.
            Action<IImportResult> imporDone = result =>
            {
                finishedCallback(result);

                if (result.ImportedMediaGuids.Any())
                {
                    _notificationSender.Inform(new ImportFinishedNotification(result.ImportedMediaGuids, _notificationSender.ClientGuid, Environment.MachineName, true, patientModel?.Guid));
                }
            };

            _storeRunner.Enqueue(gatherAndStore, imporDone);
        }

        /// <summary>
        /// The items come already gathered, so no duplicate check runs here; the importDuplicates
        /// flag is only passed on, and storeDuplicationHash is false. The closure ignores the token
        /// it receives.
        /// </summary>
        public void QueueForStorage(IList<IMediaImportItem> mediaImportItems, bool deleteFilesAfterImport, bool importDuplicates, Action<IImportResult> finishedCallback)
        {
            Func<object, IImportResult> store = token =>
            {
                IImportResult importResult = _mediaImportItemProcessor.StoreMediaImportItems(mediaImportItems, importDuplicates, false);

                if (deleteFilesAfterImport)
                {
                    DeleteItems(mediaImportItems, importResult);
                }

                return importResult;
            };

            Action<IImportResult> importDone = importResult =>
            {
                finishedCallback(importResult);

                if (importResult.ImportedMediaGuids.Any())
                {
                    _logger.Info("Sending ImportFinishedNotification.");
                    _notificationSender.Inform(new ImportFinishedNotification(importResult.ImportedMediaGuids, _notificationSender.ClientGuid, Environment.MachineName, false, null));

                    // The seed is a newline and every file adds another, so files a and b give
                    // newline, newline, a, newline, b, which puts each path on its own line under
                    // the message.
                    string importedAsString = importResult.ImportedFiles.Aggregate(Environment.NewLine, (left, right) => left + Environment.NewLine + right);
                    _logger.Info($"The following media was imported... {importedAsString}");
                }
                else
                {
                    _logger.Info("No media imported...");
                }
            };

            _storeRunner.Enqueue(store, importDone);
        }

        /// <summary>
        /// Cancellation is checked before each provider, and items keep the order of the providers.
        /// </summary>
        public List<IMediaImportItem> GatherAllImportItems(IList<IStreamProvider> streamProviders, bool combinePackages, CancellationToken cancellationToken)
        {
            var importItems = new List<IMediaImportItem>();
            foreach (var streamProvider in streamProviders)
            {
                cancellationToken.ThrowIfCancellationRequested();

                IEnumerable<IMediaImportItem> items = GatherImportItems(cancellationToken, streamProvider, combinePackages);
                importItems.AddRange(items);
            }

            return importItems;
        }

        /// <summary>
        /// Runs synchronously without the runner, for a single MediaInfo with a patient set up
        /// front.
        /// </summary>
        public StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel)
        {
            var result = new MediaImportItemSlim(mediaInfo);
            result.AssignedPatient = patientModel;
            var importItems = new IMediaImportItem[] { result };

            _duplicateChecker.PerformCompleteCheck(importItems);

            // Any duplication type other than NoDuplication returns Duplicate without storing
            // anything.
            if (result.MediaDuplicationType != MediaDuplicationType.NoDuplication)
            {
                return StoreMTokenMediaResult.Duplicate;
            }

            var storeMediaImportItems = _mediaImportItemProcessor.StoreMediaImportItems(new List<IMediaImportItem> { result }, importDuplicates: false, storeDuplicationHash: true);

            if (storeMediaImportItems.ImportedMediaGuids.Any())
            {
                _notificationSender.Inform(new ImportFinishedNotification(storeMediaImportItems.ImportedMediaGuids, _notificationSender.ClientGuid, Environment.MachineName, true, patientModel?.Guid));
            }

            // Success is returned whenever no file failed with an import error, even if no GUIDs
            // came back.
            return storeMediaImportItems.NotImportedFilesDueToImportError.Any() ? StoreMTokenMediaResult.Error : StoreMTokenMediaResult.Success;
        }

        /// <summary>
        /// A path is deleted only if the file still exists, its item is self-contained and the path
        /// is listed in result.ImportedFiles; Intersect also drops repeated paths, so each file is
        /// deleted once.
        /// </summary>
        private void DeleteItems(IEnumerable<IMediaImportItem> mediaImportItems, IImportResult result)
        {
            IEnumerable<string> filesToDelete = mediaImportItems
                .Where(mediaImportItem => File.Exists(mediaImportItem.MediaInfo.Filepath))
                .Where(mediaImportItem => mediaImportItem.IsSelfContained)
                .Select(mediaImportItem => mediaImportItem.MediaInfo.Filepath)
                .Intersect(result.ImportedFiles);

            foreach (string fileToDelete in filesToDelete)
            {
                try
                {
                    File.Delete(fileToDelete);
                }
                catch (Exception e)
                {
                    // A failed delete is logged as a warning and the loop moves on to the next
                    // file.
                    _logger.Warn(e.Message, e);
                }
            }
        }

        private void EnsureWrapAndGoPatient(IMediaImportItem importItem)
        {
            const string dummyPatientLastName = "WrapAndGoImport";
            const string dummyPatientFirstName = "WrapAndGoImport";
            // Supplies the fallback names and a birth date equal to today's local date.
            var defaultPatData = new PatientImportInfo(dummyPatientLastName, dummyPatientFirstName, DateTime.Now.Date);

            var patInfo = importItem.MediaInfo.PatientInfo;
            // With no patient info at all, the item is left unchanged after logging.
            if (patInfo == null)
            {
                _logger.Error("WrapAndGoImport without ANY patient data!");
                return;
            }

            //use local copy to minimize PersonInfo-identification changes
            PatientImportInfo localPatInfo = patInfo.Value;

            // Data the patient manager already accepts is left unchanged.
            if (_patientManager.IsPatientDataValid(localPatInfo))
            {
                return;
            }

            if (string.IsNullOrEmpty(localPatInfo.FirstName))
            {
                localPatInfo.FirstName = defaultPatData.FirstName;
            }

            if (string.IsNullOrEmpty(localPatInfo.LastName))
            {
                localPatInfo.LastName = defaultPatData.LastName;
            }

            if (!localPatInfo.BirthDate.HasValue)
            {
                localPatInfo.BirthDate = defaultPatData.BirthDate;
            }

            // Writes the completed copy back, replacing the item's patient info.
            importItem.MediaInfo.PatientInfo = localPatInfo;
        }

        /// <summary>
        /// Importers are tried in the locator's order; the first one that returns a source decides
        /// the result and later importers are not asked. An exception from TryGatherMedia is logged
        /// at Info and the next importer is tried, but one from GetMediaInfos is not caught here.
        /// </summary>
        private IEnumerable<IMediaImportItem> GatherImportItems(CancellationToken token, IStreamProvider streamProvider, bool combinePackages)
        {
            foreach (IMediaFileImporter importer in _importerExporterLocator.Importers)
            {
                token.ThrowIfCancellationRequested();

                IMediaInfoSource mediaInfoSource;
                try
                {
                    mediaInfoSource = importer.TryGatherMedia(streamProvider);
                    if (mediaInfoSource == null)
                    {
                        continue;
                    }
                }
                catch (Exception e)
                {
                    _logger.Info("MediaImporter threw exception", e);
                    continue;
                }

                token.ThrowIfCancellationRequested();

                IReadOnlyCollection<MediaInfo> mediaInfos = mediaInfoSource.GetMediaInfos(token);
                var mediaInfoCount = mediaInfos.Count;
                // A recognising importer that finds no media yields a failure item, and no other
                // importer is tried.
                if (mediaInfoCount <= 0)
                {
                    return new List<IMediaImportItem>
                    {
                        new MediaImportItemSlim(MediaInfo.Fail("No importable media found", streamProvider.Filepath))
                    };
                }

                if (mediaInfoCount == 1)
                {
                    // A single media item is self-contained, which makes its source file eligible
                    // for deletion.
                    return mediaInfos.Select(mediaInfo => ToMediaImportItem(mediaInfo, true));
                }

                if (mediaInfoCount > 1)
                {
                    if (!combinePackages)
                    {
                        return mediaInfos.Select(mediaInfo => ToMediaImportItem(mediaInfo, false));
                    }

                    // Combining wraps all media in one container item that is not self-contained.
                    MediaInfo containerMediaInfo = BuildCombiningParent(mediaInfos, streamProvider.Filepath);
                    return new List<IMediaImportItem>
                    {
                        ToMediaImportItem(containerMediaInfo, false)
                    };
                }
            }

            // Reached only when no importer returned a source, yielding an unknown-media failure
            // item.
            return new List<IMediaImportItem>
            {
                new MediaImportItemSlim(MediaInfo.Fail(Resources.UnknownMediaTypeText, streamProvider.Filepath))
            };
        }

        /// <summary>
        /// The container takes the latest child creation date, the summed memory size (children of
        /// 10 and 20 give 30) and the first child's patient info; its model factory throws, so only
        /// its children can be imported. First() would throw on an empty collection, but this is
        /// only called with more than one child.
        /// </summary>
        private MediaInfo BuildCombiningParent(IReadOnlyCollection<MediaInfo> mediaInfos, string filepath)
        {
            var container = new MediaInfo(new MediaInfo.CreateImportedMediaModel((factory, func, model) => throw new InvalidOperationException("Containers cannot be imported directly. Import the children instead!")), filepath, null, mediaInfos.Max(mediaInfo => mediaInfo.CreationDate), mediaInfos.Sum(mediaInfo => mediaInfo.CalculatedMemorySize), null, null, mediaInfos.First().PatientInfo, true);
            container.Children.AddRange(mediaInfos);
            return container;
        }

        /// <summary>
        /// A patient is assigned only when the media carries patient info that the manager accepts
        /// and the lookup does not mark as excluded; otherwise AssignedPatient keeps its default.
        /// </summary>
        private MediaImportItemSlim ToMediaImportItem(MediaInfo mediaInfo, bool isSelfcontained)
        {
            var mediaImportItem = new MediaImportItemSlim(mediaInfo)
            {
                IsSelfContained = isSelfcontained
            };

            if (mediaInfo.PatientInfo != null)
            {
                PatientImportInfo patImportInfo = mediaInfo.PatientInfo.Value;
                if (_patientManager.IsPatientDataValid(patImportInfo))
                {
                    IPatientModel patientModel = _patientManager.TryFindExistingPatient(patImportInfo, out var isPatientExcluded);

                    if (!isPatientExcluded)
                    {
                        mediaImportItem.AssignedPatient = patientModel;
                    }
                }
            }

            return mediaImportItem;
        }
    }
}
