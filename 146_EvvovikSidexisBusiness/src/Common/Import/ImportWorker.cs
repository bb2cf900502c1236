/*
 * Imports media files into storage. File paths become stream providers, and each provider is
 * offered to the located importers in turn; the first importer that recognizes it yields media
 * infos that are wrapped as import items, optionally given a patient, checked for duplicates and
 * stored through the item processor. QueueForGatherAndStorage and QueueForStorage hand the work to
 * the shared task runner as a background function plus a completion action. The completion calls
 * the caller's callback first and then, only when media GUIDs were imported, publishes a
 * MediaImportedNotification inside an application-global scope and raises MediaImportedEvent.
 * StoreMTokenMedia runs the same check, store and notify sequence synchronously for one media
 * info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Import.Utils;
using Evvovik.Sidexis.Common.Resources.Properties;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Import;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Import
{
  // The notification sent through the notification service, not the contracts' event payload of the same name.
  using MediaImportedNotification = VelnoLin.Data.Notifications.Dto.V1.Import.MediaImportedNotification;


  public class ImportWorker : IImportWorker
  {
    #region private members

    private readonly IMediaImportItemProcessor _mediaImportItemProcessor;

    private readonly IDuplicateChecker _duplicateChecker;
    private readonly IPatientManager _patientManager;
    private readonly IPatientRegistrationManager _patientRegistrationManager;
    private readonly ILogger _logger;
    private readonly IImporterExporterLocator _importerExporterLocator;

    private readonly INotificationSendingManager _notificationSendingManager;
    private readonly IOwsEventAggregator _eventAggregator;

    /// <summary>
    /// Built once per worker in the constructor; both queue methods enqueue their background
    /// function and completion action on this same runner.
    /// </summary>
    private readonly UnstoppableSerialTaskRunner _storeRunner;

    #endregion

    #region ctor

    public ImportWorker(ILoggerService loggerService,
                        IMediaImportItemProcessor mediaImportItemProcessor,
                        IDuplicateChecker duplicateChecker,
                        IPatientManager patientManager,
                        IPatientRegistrationManager patientRegistrationManager,
                        IImporterExporterLocator importerExporterLocator,
                        IOwsEventAggregator eventAggregator,
                        INotificationSendingManager notificationSendingManager)
    {
      _duplicateChecker = duplicateChecker;
      _patientManager = patientManager;
      _patientRegistrationManager = patientRegistrationManager;
      _logger = loggerService.GetLogger(GetType());
      _mediaImportItemProcessor = mediaImportItemProcessor;
      _importerExporterLocator = importerExporterLocator;
      _eventAggregator = eventAggregator;
      _storeRunner = new UnstoppableSerialTaskRunner(loggerService, eventAggregator);
      _notificationSendingManager = notificationSendingManager;
    }

    #endregion

    public void QueueForGatherAndStorage(IEnumerable<string> files,
                                         IPatientModel patientModel,
                                         bool deleteFilesAfterImport,
                                         bool wrapAndGoHack,
                                         bool importDuplicates,
                                         Action<IImportResult> finishedCallback)
    {
      Func<object, IImportResult> bgw = state =>
      {
      // The runner's state argument is unboxed to a CancellationToken, so it must pass one: a null
      // state throws NullReferenceException and any other type throws InvalidCastException.
      var token = (CancellationToken)state;

      token.ThrowIfCancellationRequested();

      var streamProviders = files.BuildStreamProviders().ToArray();

      // Passing false for combinePackages keeps each media info of a multi-item package as its own
      // import item instead of wrapping them under one container parent.
      var allImportInfos = GatherAllImportItems(
          streamProviders,
          false,
          token);

      var mediaImportItems = allImportInfos.ToList();
      // GatherImportItems yields at least one item per stream provider, a failure item when
      // nothing matches, so this list is empty only when the files produced no stream providers;
      // duplicate checking and storage are then skipped.
      if (!mediaImportItems.Any())
      {
        return new ImportResult();
      }

      token.ThrowIfCancellationRequested();

      // Missing patient fields are filled before an explicit patientModel is assigned on the next
      // step.
      if (wrapAndGoHack)
      {
        foreach (var importItem in mediaImportItems)
        {
          EnsureWrapAndGoPatient(importItem);
        }
      }

      if (patientModel != null)
      {
        mediaImportItems.AssignPatient(patientModel);
      }

      // With importDuplicates set, the duplicate checker is skipped entirely and every gathered
      // item goes to storage with duplicates allowed.
      if (importDuplicates)
      {
        return StoreAndDeleteIfRequired(mediaImportItems, true, deleteFilesAfterImport);
      }

      var mediaImportItemsArray = mediaImportItems.ToArray();
      // The checker sets MediaDuplicationType on each item; the lookup then splits the items into
      // key false (not a duplicate, to be stored) and key true (reported only). A key with no
      // items yields an empty sequence.
      _duplicateChecker.PerformCompleteCheck(mediaImportItemsArray);
      var checkedMediaImportItems = mediaImportItemsArray.ToLookup(it => it.MediaDuplicationType != MediaDuplicationType.None);

      var itemsToImport = checkedMediaImportItems[false].ToList();

      IImportResult importResult;
      if (itemsToImport.Any())
      {
        importResult = StoreAndDeleteIfRequired(itemsToImport, false, deleteFilesAfterImport);
      }
      else
      {
        importResult = new ImportResult();
      }

      // Duplicates are reported twice: by source file path here, and at the next step by every
      // GUID found in their media tree.
      var notImportedDuplicates = checkedMediaImportItems[true].Select(it => it.MediaInfo.Filepath);
      importResult.NotImportedDuplicates.AddRange(notImportedDuplicates);

      var notImportedDuplicateGuids = checkedMediaImportItems[true].SelectMany(GetAllGuidsRecursive);
      importResult.NotImportedDuplicateGuids.AddRange(notImportedDuplicateGuids);

      return importResult;
      };

      Action<IImportResult> completed = result =>
      {
        // The caller's callback runs before any notification; if it throws, the notification and
        // the event are not sent.
        finishedCallback(result);

        if (result.ImportedMediaGuids.Any())
        {
          var importedGuids = result.ImportedMediaGuids.ToList();

          // The patient GUID comes from the caller's patientModel and is null when none was given.
          var notification = new MediaImportedNotification(importedGuids,
                                                           NotificationScope.GlobalInstanceGuid,
                                                           Environment.MachineName,
                                                           true,
                                                           patientModel?.Guid);

          using (new NotificationScope(NotificationScopeSelection.ApplicationGlobal, typeof(MediaImportedNotification)))
          {
            _notificationSendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(notification, patientModel?.Guid));
          }

          _eventAggregator.GetEvent<MediaImportedEvent>()
                          .Publish(new MediaImportInfo(false,
                                                       false,
                                                       importedGuids,
                                                       false,
                                                       patientModel?.Guid));
        }
      };

      _storeRunner.Enqueue(bgw, completed);
    }

    /// <summary>
    /// Stores the items with the third argument true, whereas QueueForStorage passes false.
    /// Deletion runs only after storage has returned its result, because that result decides which
    /// files may be deleted.
    /// </summary>
    private IImportResult StoreAndDeleteIfRequired(List<IMediaImportItem> itemsToImport,
                                                   bool importDuplicates,
                                                   bool deleteFilesAfterImport)
    {
      var storedEntities = _mediaImportItemProcessor
          .StoreMediaImportItems(itemsToImport, importDuplicates, true);

      if (deleteFilesAfterImport)
      {
        DeleteItems(itemsToImport, storedEntities);
      }

      return storedEntities;
    }

    /// <summary>
    /// A file is deleted only when it still exists, its item is self-contained, and it appears in
    /// result.ImportedFiles. Example: a self-contained a.dcm that was imported is deleted, while a
    /// child taken from a multi-item package is kept because ToMediaImportItem marked it not
    /// self-contained. Intersect also removes repeated paths.
    /// </summary>
    private void DeleteItems(IEnumerable<IMediaImportItem> mediaImportItems,
                             IImportResult result)
    {
      var itemsToDelete =
          mediaImportItems.Where(mediaImportItem => File.Exists(mediaImportItem.MediaInfo.Filepath))
                          .Where(mediaImportItem => mediaImportItem.IsSelfContained)
                          .Select(mediaImportItem => mediaImportItem.MediaInfo.Filepath)
                          .Intersect(result.ImportedFiles);
      foreach (var fileToBeDeleted in itemsToDelete)
      {
        try
        {
          File.Delete(fileToBeDeleted);
        }
        catch (Exception ex)
        {
          // A failed delete is logged as a warning and the loop moves on, so one locked file does
          // not stop the others or fail the import.
          _logger.Warn(ex.Message, ex);
        }
      }
    }
    /// <summary>
    /// Stores items that were already gathered. No duplicate check runs here; importDuplicates is
    /// only forwarded to the processor. The background function ignores its state argument, so
    /// cancellation is never checked.
    /// </summary>
    public void QueueForStorage(IList<IMediaImportItem> mediaImportItems,
                                bool deleteFilesAfterImport,
                                bool importDuplicates,
                                Action<IImportResult> finishedCallback)
    {
      Func<object, IImportResult> bgw = token =>
      {
        var storedEntities = _mediaImportItemProcessor.StoreMediaImportItems(mediaImportItems, importDuplicates, false);

        if (deleteFilesAfterImport)
        {
          DeleteItems(mediaImportItems, storedEntities);
        }

        return storedEntities;
      };

      Action<IImportResult> completed = importResult =>
      {
        finishedCallback(importResult);

        if (importResult.ImportedMediaGuids.Any())
        {
          _logger.Info("Sending MediaImportedNotification.");

          // The patient comes from the registration manager rather than from a parameter; both
          // null-conditionals let the GUID be null.
          var patientGuid = _patientRegistrationManager?.RegisteredPatient?.Guid;

          using (new NotificationScope(NotificationScopeSelection.ApplicationGlobal, typeof(MediaImportedNotification)))
          {
            var notification = new MediaImportedNotification(
            importResult.ImportedMediaGuids.ToList(), 
            NotificationScope.GlobalInstanceGuid,
            Environment.MachineName, 
            false, 
            patientGuid);

            _notificationSendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(notification, patientGuid));
          }

          _eventAggregator.GetEvent<MediaImportedEvent>()
                          .Publish(new MediaImportInfo(false,
                                                       false,
                                                       importResult.ImportedMediaGuids,
                                                       false,
                                                       patientGuid));

          // The fold is seeded with a newline and adds another before each entry, so files f1 and
          // f2 log as two newlines, f1, a newline, then f2.
          _logger.Info("The following media was imported... " + importResult.ImportedFiles.Aggregate(Environment.NewLine, (left,
                                                                                                   right) => left + Environment.NewLine + right));
        }
        else
        {
          _logger.Info("No media imported...");
        }
      };

      _storeRunner.Enqueue(bgw, completed);
    }


    /// <summary>
    /// Cancellation is checked before each provider, and items are appended in provider order. Each
    /// provider's items are enumerated here, which runs ToMediaImportItem's patient lookups.
    /// </summary>
    public List<IMediaImportItem> GatherAllImportItems(IList<IStreamProvider> streamProviders,
                                                       bool combinePackages,
                                                       CancellationToken cancellationToken)
    {
      var result = new List<IMediaImportItem>();

      foreach (var streamItem in streamProviders)
      {
        cancellationToken.ThrowIfCancellationRequested();
        var importItems = GatherImportItems(cancellationToken, streamItem, combinePackages);
        result.AddRange(importItems);
      }

      return result;
    }


    /// <summary>
    /// Runs synchronously on the caller's thread for a single item. A duplicate returns Duplicate
    /// without storing. Error is returned whenever any file failed, even after some GUIDs were
    /// imported and announced. Success is returned otherwise, including when nothing was imported.
    /// </summary>
    public StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo,
                                                  IPatientModel patientModel)
    {
      var mediaImportItem = new MediaImportItemSlim(mediaInfo);

      mediaImportItem.AssignedPatient = patientModel;

      var importableItems = new IMediaImportItem[] { mediaImportItem };
      _duplicateChecker.PerformCompleteCheck(importableItems);

      if (mediaImportItem.MediaDuplicationType != MediaDuplicationType.None)
      {
        return StoreMTokenMediaResult.Duplicate;
      }

      var importResult = _mediaImportItemProcessor.StoreMediaImportItems(new List<IMediaImportItem>(new[] { mediaImportItem }), false, true);

      if (importResult.ImportedMediaGuids.Any())
      {
        using (new NotificationScope(NotificationScopeSelection.ApplicationGlobal, typeof(MediaImportedNotification)))
        {
          var notification = new MediaImportedNotification(importResult.ImportedMediaGuids.ToList(), 
                                                           NotificationScope.GlobalInstanceGuid,
                                                           Environment.MachineName, 
                                                           true, 
                                                           patientModel?.Guid);

          _notificationSendingManager.PublishNotificationAsync(
                  new PublishUseCaseNotificationRequest(notification, patientModel?.Guid));
        }

        _eventAggregator.GetEvent<MediaImportedEvent>()
                        .Publish(new MediaImportInfo(false,
                                                     false,
                                                     importResult.ImportedMediaGuids,
                                                     false,
                                                     patientModel?.Guid));
      }

      if (importResult.NotImportedFilesDueToImportError.Any())
      {
        return StoreMTokenMediaResult.Error;
      }
      return StoreMTokenMediaResult.Success;
    }

    #region Private methods

    private IEnumerable<IMediaImportItem> GatherImportItems(CancellationToken token,
                                                            IStreamProvider streamProvider,
                                                            bool combinePackages)
    {
      // The first importer whose TryGatherMedia returns non-null claims the provider, and no later
      // importer is consulted.
      var importers = _importerExporterLocator.Importers;

      foreach (var mediaFileImporter in importers)
      {
        token.ThrowIfCancellationRequested();

        IMediaInfoSource mediaInfoSources;
        try
        {
          mediaInfoSources = mediaFileImporter.TryGatherMedia(streamProvider);
        }
        catch (Exception ex)
        {
          // An importer that throws is treated like one that declined: the exception is logged at
          // info level and the next importer is tried.
          _logger.Info("MediaImporter threw exception", ex);
          continue;
        }

        if (mediaInfoSources == null)
        {
          continue;
        }

        token.ThrowIfCancellationRequested();
        var mediaInfos = mediaInfoSources.GetMediaInfos(token);

        // An importer that recognized the stream but produced no valid media ends the search with
        // a single failure item for the provider path; later importers are not tried.
        if (mediaInfos.Count(it => it.IsValidMedia) == 0)
        {
          return new List<IMediaImportItem>()
          {
            new MediaImportItemSlim(MediaInfo.Fail("No importable media found",
                                                   streamProvider.Filepath))
          };
        }
        if (ShouldBeCombined(combinePackages, mediaInfos, streamProvider))
        {
          var combined = BuildCombiningParent(mediaInfos, streamProvider.Filepath);
          return new List<IMediaImportItem>()
          {
            ToMediaImportItem(combined,
                              false)
          };
        }

        // The sequence is lazy, so patient lookups happen when the caller enumerates it. An item
        // is self-contained only when the importer produced exactly one media info; that flag
        // later allows DeleteItems to remove its source file.
        return mediaInfos.Select(mediaInfo => ToMediaImportItem(mediaInfo,
                                                                mediaInfos.Count == 1));
      }

      // Reached only when every importer declined or threw, giving one failure item with the
      // unknown-media-type text.
      return new List<IMediaImportItem>()
      {
        new MediaImportItemSlim(MediaInfo.Fail(Resources.ImportUnknownMediaTypeText,
                                               streamProvider.Filepath))
      };
    }

    /// <summary>
    /// Example: with combinePackages true, two media infos are always combined. A single media info
    /// is combined only when its path differs from the provider path, for example an entry read
    /// from inside a container. Single() cannot fail here because the caller has already found at
    /// least one valid media info.
    /// </summary>
    private static bool ShouldBeCombined(bool combinePackages,
                                         IReadOnlyCollection<MediaInfo> mediaInfos,
                                         IStreamProvider streamProvider)
    {
      if (!combinePackages)
      {
        return false;
      }

      if (mediaInfos.Count > 1)
      {
        return true;
      }

      var mediaInfoPath = mediaInfos.Single().Filepath;
      var streamProviderPath = streamProvider.Filepath;

      var isEqual = mediaInfoPath == streamProviderPath;

      return !isEqual;
    }

    private void EnsureWrapAndGoPatient(IMediaImportItem importItem)
    {
      // PatientImportInfo is a nullable value type, so the edits below change a local copy. They
      // only take effect through the write-back to MediaInfo.PatientInfo.
      PatientImportInfo? patientImportInfo = importItem.MediaInfo.PatientInfo;
      if (patientImportInfo == null)
      {
        _logger.Error("WrapAndGoImport without ANY patient data!");
        return;
      }

      var patientInfo = patientImportInfo.Value;

      // The birth date is captured before any edits so the null check further down tests the
      // importer's original value.
      var date = patientInfo.BirthDate;

      var wrapAndGoPatient = new PatientImportInfo("WrapAndGoImport", "WrapAndGoImport", DateTime.Now.Date);

      // Valid patient data is left untouched. Otherwise only the empty names and a missing birth
      // date are replaced, with the placeholder names and today's date; fields that were present
      // are kept.
      if (!patientInfo.IsValid())
      {
        if (string.IsNullOrEmpty(patientInfo.FirstName))
        {
          patientInfo.FirstName = wrapAndGoPatient.FirstName;
        }

        if (string.IsNullOrEmpty(patientInfo.LastName))
        {
          patientInfo.LastName = wrapAndGoPatient.LastName;
        }

        if (date == null)
        {
          patientInfo.BirthDate = wrapAndGoPatient.BirthDate;
        }

        importItem.MediaInfo.PatientInfo = patientInfo;
      }
    }

    /// <summary>
    /// A patient is assigned only when the patient info is valid and the lookup does not return
    /// several matches. Exactly one match assigns that patient. No match assigns FirstOrDefault's
    /// default. Several matches leave the item unassigned.
    /// </summary>
    private MediaImportItemSlim ToMediaImportItem(MediaInfo mediaInfo,
                                                  bool isSelfcontained)
    {
      var mediaImportItem = new MediaImportItemSlim(mediaInfo);

      mediaImportItem.IsSelfContained = isSelfcontained;

      PatientImportInfo? patientInfo = mediaInfo.PatientInfo;
      if (patientInfo == null || !patientInfo.Value.IsValid())
      {
        return mediaImportItem;
      }

      var patientInfoValue = patientInfo.Value;

      var patients = _patientManager.GetPatients(patientInfoValue).ToArray();

      var isMultiplePatients = patients.Length > 1;
      var patient = patients.FirstOrDefault();

      if (!isMultiplePatients)
      {
        mediaImportItem.AssignedPatient = patient;
      }

      return mediaImportItem;
    }

    /// <summary>
    /// Collects the TopLevelGuid of the item's media info and of all its descendants, plus every
    /// ContainedGuids entry across that tree, without repeats. It is used to report skipped
    /// duplicates by identity.
    /// </summary>
    private static IReadOnlyCollection<Guid> GetAllGuidsRecursive(IMediaImportItem mediaImportItem)
    {
      var topLevelIds = GetTopLevelGuidsRecursive(mediaImportItem);
      var containedIds = GetTreeContainedGuids(mediaImportItem);
      return topLevelIds.Concat(containedIds).Distinct().ToList();
    }

    private static IReadOnlyCollection<Guid> GetTopLevelGuidsRecursive(IMediaImportItem mediaImportItem)
    {
      return mediaImportItem.MediaInfo.GetSelfAndAllChildren()
               .Where(mediaInfo => mediaInfo.TopLevelGuid != null)
               .Select(mediaInfo => mediaInfo.TopLevelGuid.Value)
               .ToList();
    }

    private static IReadOnlyCollection<Guid> GetTreeContainedGuids(IMediaImportItem mediaImportItem)
    {
      return mediaImportItem.MediaInfo.GetSelfAndAllChildren()
               .SelectMany(mediaInfo => mediaInfo.ContainedGuids)
               .ToList();
    }

    #region Combine packages
    /// <summary>
    /// The parent takes the latest child creation date, the summed memory size and the first
    /// child's patient info. Example: children of sizes 10 and 20 give 30. Its import delegate
    /// throws, so the container itself is never stored, only its children.
    /// </summary>
    private MediaInfo BuildCombiningParent(IReadOnlyCollection<MediaInfo> mediaInfos,
                                           string filepath)
    {
      var combinedMediaInfo = new MediaInfo((factory, progressSequenceFactory, model) =>
                                            {
                                              throw new InvalidOperationException("Containers cannot be imported directly. Import the children instead!");
                                            },
                                            filepath,
                                            null,
                                            mediaInfos.Max(it => it.CreationDate),
                                            mediaInfos.Sum(it => it.CalculatedMemorySize),
                                            null,
                                            null,
                                            mediaInfos.First().PatientInfo,
                                            true);

      // Children are attached after construction; the parent is returned with all media infos in
      // their original order.
      combinedMediaInfo.Children.AddRange(mediaInfos);
      return combinedMediaInfo;
    }
    #endregion

    #endregion
  }

}
