/*
 * Deletes media records, with their files, metadata, key-value store folders, media frames,
 * findings and orders that are left without media. Media are either all media of a patient being
 * deleted, or media flagged as deleted whose deletion date is at or before a cutoff. The path runs
 * from Erase or the internal DeleteMedia to GetMediaToDelete, which finds candidates.
 * SanitizeMediaToDelete then drops every media tree that is only partly due, and the private
 * DeleteMedia removes each remaining tree under locks. Within a tree, TryGetLevelledListOfMedia
 * orders media by depth so children go before parents and the root goes last; viewset links are
 * resolved per medium before anything is removed. Success flags are combined with AND, so a
 * failure in one tree makes the run fail while the other trees are still processed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Evvovik.MediaStorage;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Services.Common.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
namespace Evvovik.MediaEraser.ServerModule;
/// <summary>
/// Single-instance service that acts as the media eraser job; the base Eraser supplies loggers,
/// lock manager, data services, rescue export and the shared document-deletion helpers.
/// </summary>
[SuppressMessage("Sidexis.CodeAnalysis.Rules", "I0009:ApplyMediaEraserNamingConvention", Justification = "The eraser module's dll and its contained classes must be named MediaEraser.")]
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
internal sealed class MediaEraser : Eraser, IMediaEraser
{
    private const string DEFAULT_ERASER_JOB_DESCRIPTION = "media erase job";
    
    /// <summary>
    /// Cached media data service, created on first access through MediaBaseManager from the factory
    /// registered in the constructor.
    /// </summary>
    private IMediaBaseDataService _mediaBaseManager;
    
    /// <summary>
    /// Cached viewset query service, created on first access through ViewsetQueryService.
    /// </summary>
    private IViewsetQueryService _viewsetQueryService;
    
    /// <summary>
    /// Lazily resolves the service through the base class's CreateServiceInstance; later reads
    /// return the cached instance without creating a new one.
    /// </summary>
    private IMediaBaseDataService MediaBaseManager
    {
        get
        {
            if (_mediaBaseManager != null)
                return _mediaBaseManager;
            CreateServiceInstance(ref _mediaBaseManager);
            return _mediaBaseManager;
        }
    }
    
    /// <summary>
    /// Lazily resolves the viewset query service the same way as MediaBaseManager, on first use
    /// only.
    /// </summary>
    private IViewsetQueryService ViewsetQueryService
    {
        get
        {
            if (_viewsetQueryService != null)
                return _viewsetQueryService;
            CreateServiceInstance(ref _viewsetQueryService);
            return _viewsetQueryService;
        }
    }
    
    /// <summary>
    /// Passes the shared factories to the base class and adds the two media-specific ones itself.
    /// The two factories are registered before the scheduler registration, so both services can be
    /// resolved as soon as the scheduler holds this instance.
    /// </summary>
    [SuppressMessage("Sidexis.CodeAnalysis.Rules", "I1003:PassLoggerServiceToBase", Justification = "LoggerService MUST NOT be passed to base class since EraserModule types must be created using reflection")]
    public MediaEraser(ILoggerService loggerService, RescueExport rescueExport, IRawDataEraserScheduler scheduler, IRawDataEraserService rawDataEraser, Func<ILockManager> lockManagerFactory, Func<INotificationSender> notificationSenderFactory, Func<IMediaShare> mediaShareFactory, Func<INamespaceRepository> namespaceRepositoryFactory, Func<IPatientDataService> patientManagerFactory, Func<IFindingDataService> findingManagerFactory, Func<IOrderDataService> orderManagerFactory, Func<IMediaFrameDataService> mediaFrameManagerFactory, Func<IMediaBaseDataService> mediaBaseManagerFactory, Func<IViewsetQueryService> viewsetQueryServiceFactory)
        : base("media erase job", loggerService, rescueExport, scheduler, rawDataEraser, lockManagerFactory, notificationSenderFactory, mediaShareFactory, namespaceRepositoryFactory, patientManagerFactory, findingManagerFactory, orderManagerFactory, mediaFrameManagerFactory)
    {
        // Makes the factory available to CreateServiceInstance, which the MediaBaseManager
        // property relies on.
        AddOrOverwriteServiceFactory(mediaBaseManagerFactory);
        AddOrOverwriteServiceFactory(viewsetQueryServiceFactory);
        // Registers this eraser with the scheduler as a job factory.
        Scheduler.RegisterJobFactory(this);
    }
    
    /// <summary>
    /// Scheduled entry point for a cutoff-based run. One timestamp is used both for the job
    /// directories and for the deletion cutoff. Any exception is logged to both logs and swallowed,
    /// so the caller never sees a failure and the closing separator line is always written.
    /// </summary>
    public override void Erase(bool isBackupEnabled, string backupPath, IReadOnlyList<Evvovik.Api.RawDataEraser.V2.CategoryEraseParameters> parameters)
    {
        DocumentEraserLogger.Info(LogLineMainSeparator);
        try
        {
            string dataPath;
            string pdataPath;
            var now = DateTime.Now;
            // Nothing is deleted unless the data and backup directories could be checked and
            // resolved.
            if (CheckAndGetJobDirectories(isBackupEnabled, backupPath, now, out dataPath, out pdataPath))
            {
                DocumentEraserLogger.Info(LogLineSubgroupSeparator);
                // The cutoff comes from the category parameters relative to now; media flagged
                // with a later deletion date stay untouched in this run.
                var deletionDate = GetDeletionDate(parameters, now);
                // deletePatient is false and no patient is given, so GetMediaToDelete takes the
                // flag-and-date query path, which never reads the patient.
                var deletionInformation = new DocumentDeletionInformation(dataPath, isBackupEnabled, pdataPath, deletePatient: false, null, deletionDate);
                DeleteMedia(deletionInformation);
            }
        }
        catch (Exception ex)
        {
            var errorPrefix = $"{GetLocalLogHeader()} - An exception was caught.";
            Logger.Error(errorPrefix, ex);
            DocumentEraserLogger.Error(errorPrefix + " " + ex.Message);
        }
        finally
        {
            DocumentEraserLogger.Info(LogLineMainSeparator);
        }
    }
    
    /// <summary>
    /// Shared pipeline for cutoff runs and patient deletion: gather candidates, log inconsistencies
    /// (patient case only), sanitize by media tree, then delete tree by tree. Returns true only if
    /// every tree was deleted without failure.
    /// </summary>
    internal bool DeleteMedia(DocumentDeletionInformation deletionInformation)
    {
        IList<MediaBaseDto> media = GetMediaToDelete(deletionInformation);
        if (deletionInformation.DeletePatient)
        {
            // Runs on the unsanitized list so that every medium of the patient that is not
            // properly flagged is reported, including those in trees that sanitizing removes
            // afterwards.
            LogMediaDeletionIssueOnDeletingPatient(media, deletionInformation.DeletionDate);
            DocumentEraserLogger.Info(LogLineSubgroupSeparator);
        }
        media = SanitizeMediaToDelete(media);
        DocumentEraserLogger.Info(LogLineSubgroupSeparator);
        return DeleteMedia(media, deletionInformation);
    }
    
    /// <summary>
    /// CallerMemberName fills in the calling method's name, so each log line carries the class name
    /// plus the method that wrote it.
    /// </summary>
    private static string GetLocalLogHeader([CallerMemberName] string methodName = null)
    {
        return GetLocalLogHeader(nameof(MediaEraser), methodName);
    }
    
    /// <summary>
    /// A null medium or a medium without a descriptor counts as not being a viewset scan; otherwise
    /// the descriptor's logical name and category decide.
    /// </summary>
    private static bool IsViewsetScan(MediaBaseDto medium)
    {
        var descriptor = medium?.Descriptor;
        if (descriptor == null)
            return false;
        return ViewsetHandlingSupporter.IsViewsetScan(descriptor.LogicalName, descriptor.Category);
    }
    
    /// <summary>
    /// Removes the viewset metadata stored in the "Viewset" namespace under the scan model's Guid,
    /// which dissolves the viewset data.
    /// </summary>
    private static void DeleteViewsetMetaData(INamespaceLocator namespaceLocator, Guid viewsetGuid)
    {
        namespaceLocator.GetNamespaceFor("Viewset").DeleteMetadataFor(viewsetGuid, typeof(IScanModel), typeof(ViewsetDto));
    }
    
    /// <summary>
    /// Lazy filter. A null or empty exclusion list returns the input unchanged. For example, [A, B,
    /// C] with B excluded yields [A, C].
    /// </summary>
    private static IEnumerable<Guid> ExcludeGuids(IEnumerable<Guid> listOfGuids, params Guid[] guidsToExclude)
    {
        if (guidsToExclude == null || !guidsToExclude.Any())
            return listOfGuids;
        return listOfGuids.Where(guid => !guidsToExclude.Contains(guid));
    }
    
    /// <summary>
    /// Returns false only when the record is already flagged with a deletion date later than
    /// nothing, i.e. not after the reference. Example: flagged with day 3, reference day 5 gives
    /// false (already due earlier); flagged with day 10 gives true. Unflagged or undated records
    /// always give true. A null reference makes the lifted comparison false.
    /// </summary>
    private static bool IsDeletionStateUpdateNeeded(DtoStandardBase data, DateTime? referenceDateTime)
    {
        if (data.IsDeleted && data.DeletionDate != null)
            return data.DeletionDate > referenceDateTime;
        return true;
    }
    
    /// <summary>
    /// Detaches the deleted medium from the viewset by setting every view box that points at it to
    /// Guid.Empty, then writes the metadata back. The Where is only evaluated in the foreach, which
    /// runs only when metadata was loaded.
    /// </summary>
    private static void UpdateViewsetMetaDataOnDelete(INamespaceLocator namespaceLocator, Guid viewsetGuid, Guid mediaGuid)
    {
        var viewsetMetadataNamespace = namespaceLocator.GetNamespaceFor("Viewset");
        var viewsetMetaData = viewsetMetadataNamespace.LoadMetadataFor(viewsetGuid, typeof(IScanModel), typeof(ViewsetDto)) as ViewsetDto;
        var viewBoxes = viewsetMetaData?.ViewBoxes.Where(viewBox => viewBox.AssociatedImageGuid == mediaGuid);
        if (viewBoxes != null)
        {
            foreach (var viewBox in viewBoxes)
                viewBox.AssociatedImageGuid = Guid.Empty;
        }
        viewsetMetadataNamespace.StoreMetadataFor(viewsetMetaData, typeof(IScanModel), viewsetGuid);
    }
    
    /// <summary>
    /// Only the first page, DEFAULT_PAGE_SIZE records from offset 0, is read, so larger backlogs
    /// are worked off over several runs.
    /// </summary>
    private IList<MediaBaseDto> GetMediaToDelete(DocumentDeletionInformation deletionInformation)
    {
        var query = new AndQueryList();
        // Patient deletion takes every medium of the patient regardless of its deleted flag or
        // date.
        if (deletionInformation.DeletePatient)
        {
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), deletionInformation.Patient.Key, QueryOperator.Equal);
            return MediaBaseManager.SearchMediaBaseDtos(query, DEFAULT_PAGE_SIZE, 0);
        }
        else
        {
            // Cutoff runs take flagged media dated at or before the cutoff, minus media of
            // patients flagged as deleted. Those are left to patient deletion, which removes them
            // together with the patient.
            var patientDeleteQuery = new AndQueryList();
            patientDeleteQuery.AddQueryEntry(nameof(PatientDto.IsDeleted), true, QueryOperator.Equal);
            query.AddQueryEntry(nameof(MediaBaseDto.IsDeleted), true, QueryOperator.Equal);
            query.AddQueryEntry(nameof(MediaBaseDto.DeletionDate), deletionInformation.DeletionDate, QueryOperator.LessOrEqual);
            var idsOfPatientsToDelete = PatientManager.SearchPatients(patientDeleteQuery, DEFAULT_PAGE_SIZE, 0, true).Select(patient => patient.Key).ToList();
            // Media without a patient key are always kept. Example: flagged media M1 (patient 7)
            // and M2 (no patient), with patient 7 flagged deleted, yields only M2.
            return MediaBaseManager.SearchMediaBaseDtos(query, DEFAULT_PAGE_SIZE, 0).Where(medium => !medium.PatientKey.HasValue || !idsOfPatientsToDelete.Contains(medium.PatientKey.Value)).ToList();
        }
    }
    
    /// <summary>
    /// Keeps the integrity of media trees. A tree whose root is in the list is removed from the
    /// list completely if the database holds any medium with that root that is not in the list.
    /// Example: the database has root R with children X and Y, and the list holds R and X; Y is
    /// missing, so R and X are removed and a warning names Y, R and X. The same list instance is
    /// modified and returned.
    /// </summary>
    private IList<MediaBaseDto> SanitizeMediaToDelete(IList<MediaBaseDto> media)
    {
        var logHeaderDataSanitization = GetLocalLogHeader();
        DocumentEraserLogger.Info($"{logHeaderDataSanitization} - Sanitizing media to delete based on media trees");
        // The roots are copied with ToList because media is changed inside the loop, and a List
        // cannot be modified while it is being enumerated.
        foreach (var rootMedium in media.Where(medium => medium.RootNode == medium.Guid).ToList())
        {
            var rootGuid = rootMedium.Guid;
            var mediaTree = media.Where(medium => medium.RootNode == rootGuid).ToList();
            var mediaGuidsToBeDeleted = mediaTree.Select(medium => medium.Guid).Distinct().ToList();
            var deletionListQuery = new AndQueryList();
            deletionListQuery.AddQueryEntry(nameof(MediaBaseDto.RootNode), rootGuid, QueryOperator.Equal);
            // Reads every medium of this tree from the database (first page only) to find members
            // that are not due in this run.
            var remainingMediaGuids = MediaBaseManager.SearchMediaBaseDtos(deletionListQuery, DEFAULT_PAGE_SIZE, 0).Select(medium => medium.Guid).Distinct().ToList();
            var remainingMediaToDelete = remainingMediaGuids.Where(guid => !mediaGuidsToBeDeleted.Contains(guid)).ToList();
            if (remainingMediaToDelete.Any())
            {
                foreach (var tobeDeletedMedium in mediaTree)
                    media.Remove(tobeDeletedMedium);
                DocumentEraserLogger.Warn($"{logHeaderDataSanitization} - For the media tree with root node '{rootGuid}' not all media that is part of the media tree is flagged" +
                                          " for deletion or has a different deletion date so that it is not deleted now. The concerned media instances are given by" +
                                          $" the following Guids. Guids: {string.Join(", ", remainingMediaToDelete.Select((guid) => $"'{guid}'"))}." +
                                          " Therefore, not a single medium of the concerned media tree is deleted to not corrupt the data structure. Hence, the following media instances are not deleted despite the fact they are properly marked for the currently executed deletion operation." +
                                          $" Guids: {string.Join(", ", mediaGuidsToBeDeleted.Select((guid) => $"'{guid}'"))}.");
            }
        }
        DocumentEraserLogger.Info($"{logHeaderDataSanitization} - List of media to delete has been sanitized.");
        return media;
    }
    
    /// <summary>
    /// Only logs: patient media that are unflagged or dated after the cutoff stay in the list. A
    /// medium flagged with a null date is not reported, because null &gt; deletionDate is false.
    /// </summary>
    private void LogMediaDeletionIssueOnDeletingPatient(IEnumerable<MediaBaseDto> media, DateTime deletionDate)
    {
        var logHeader = GetLocalLogHeader();
        var mediaNotDeletedWithPatient = media.Where(medium => !medium.IsDeleted || medium.DeletionDate > deletionDate).ToList();
        // A separator is written only when at least one warning follows.
        if (mediaNotDeletedWithPatient.Any())
            DocumentEraserLogger.Info(LogLineSubgroupSeparator);
        foreach (var mediumNotDeletedWithPatient in mediaNotDeletedWithPatient)
        {
            DocumentEraserLogger.Warn($"{logHeader} - The medium with Id '{mediumNotDeletedWithPatient.Guid}' has an {nameof(MediaBaseDto.IsDeleted)}-flag" +
                                          $" being '{mediumNotDeletedWithPatient.IsDeleted}' and a deletion date which results in:" +
                                          $" {ReplaceNullOrWhiteSpaceWithReplacementText(mediumNotDeletedWithPatient.DeletionDate?.ToString())} <= {deletionDate} is {mediumNotDeletedWithPatient.DeletionDate <= deletionDate}." +
                                          $" - At least one of both conditions is {false}!");
        }
    }
    
    /// <summary>
    /// Checks the outcome by running the candidate query again after deletion. Media of this tree
    /// whose keys no longer appear count as deleted and are announced. If none vanished, a warning
    /// is logged.
    /// </summary>
    private void TraceResultOfRootNodeBasedMediaDeletion(Guid rootGuid, IEnumerable<MediaBaseDto> media, DocumentDeletionInformation deletionInformation)
    {
        var logHeader = GetLocalLogHeader();
        // Comparison is by Key, since rows deleted from the database no longer come back from the
        // query.
        var idsOfRemainingMedia = GetMediaToDelete(deletionInformation).Where(medium => medium.RootNode == rootGuid).Select(medium => medium.Key).ToList();
        var deletedMedia = media.Where(medium => !idsOfRemainingMedia.Contains(medium.Key)).ToList();
        if (deletedMedia.Any())
        {
            TraceAndNotifyMediaDeleted(deletedMedia);
            return;
        }
        if (deletionInformation.DeletePatient)
            DocumentEraserLogger.Warn($"{logHeader} - No medium was deleted for patient with" +
                                         $" Id '{deletionInformation.Patient.Key}'" +
                                         $" and Guid '{deletionInformation.Patient.Guid}'" +
                                         " for some reason despite the fact that there are media to be deleted.");
        else
            DocumentEraserLogger.Warn($"{logHeader} - No medium was deleted for some reason" +
                                         " despite the fact that there are media to be deleted.");
    }
    
    /// <summary>
    /// Groups the media by RootNode and deletes each group on its own. An exception in one tree
    /// sets the result to false and is logged, and the loop moves on to the next tree. An empty
    /// list only logs that nothing matched and returns true.
    /// </summary>
    private bool DeleteMedia(IList<MediaBaseDto> media, DocumentDeletionInformation deletionInformation)
    {
        var success = true;
        var logHeader = GetLocalLogHeader();
        var rootGuids = media.Select(medium => medium.RootNode).Distinct().ToList();
        if (rootGuids.Any())
        {
            for (var i = 0; i < rootGuids.Count; i++)
            {
                var currentRootGuid = rootGuids[i];
                try
                {
                    success &= DeleteMediaByRootNode(currentRootGuid, media.Where(medium => medium.RootNode == currentRootGuid).ToList(), deletionInformation);
                }
                catch (Exception ex)
                {
                    success = false;
                    DocumentEraserLogger.Warn($"{logHeader} - An exception occurred while deleting the media tree with root Guid '{currentRootGuid}'." +
                                                 " The deletion of this media tree is skipped. The overall result of this deletion run will be a fail. Nevertheless," +
                                                 " further media trees that shall and can be deleted, are tried to be deleted.", ex);
                }
                // Separators go only between trees, not after the last one.
                if (i + 1 < rootGuids.Count)
                    DocumentEraserLogger.Info(LogLineSubgroupSeparator);
            }
        }
        else if (deletionInformation.DeletePatient)
            DocumentEraserLogger.Info($"{logHeader} - No matching media found for deletion for patient with" +
                                         $" Id '{deletionInformation.Patient.Key}'" +
                                         $" and Guid '{deletionInformation.Patient.Guid}'.");
        else
            DocumentEraserLogger.Info($"{logHeader} - No matching media found for deletion.");
        return success;
    }
    
    /// <summary>
    /// Takes ReadWrite locks on every medium of the tree as one request. If that fails, nothing in
    /// the tree is touched and false is returned. With locks held, it optionally writes a rescue
    /// export, deletes the tree and traces the result; the finally block releases the locks even
    /// when deletion throws.
    /// </summary>
    private bool DeleteMediaByRootNode(Guid rootGuid, IList<MediaBaseDto> mediaOfRootGuid, DocumentDeletionInformation deletionInformation)
    {
        var guidsOfMediaOfRootGuidToDeleteFromDb = mediaOfRootGuid.Select(medium => medium.Guid).Distinct().ToList();
        if (LockManager.ConditionallyAcquireOrEscalateLocks(guidsOfMediaOfRootGuidToDeleteFromDb.ToDictionary(guid => guid, guid => LockLevel.ReadWrite), out var successfulLocks, out var queuedLocks))
        {
            try
            {
                if (deletionInformation.IsRescueExportEnabled)
                {
                    // This is true when at least one medium of the tree has no outsourced
                    // date; then the backup copy of the tree is written before
                    // deletion.
                    var isAnyMediumToDeleteHasNotBeOutsourcedYet = mediaOfRootGuid.Any(medium => !medium.OutsourcedDate.HasValue);
                    if (isAnyMediumToDeleteHasNotBeOutsourcedYet)
                        RescueExport.RunRescueExport(deletionInformation.RescueExportPath, rootGuid);
                }
                // Tracing runs while the locks are still held, so the check query sees the state
                // this deletion left.
                var success = DeleteMediaTree(mediaOfRootGuid, deletionInformation.PDataPath);
                TraceResultOfRootNodeBasedMediaDeletion(rootGuid, mediaOfRootGuid, deletionInformation);
                return success;
            }
            finally
            {
                LockManager.ReduceOrReleaseLocks(successfulLocks, queuedLocks);
            }
        }
        else
        {
            DocumentEraserLogger.Warn($"{GetLocalLogHeader()} - Cannot delete media with root Guid '{rootGuid}'" +
                                         " because for at least one of the following media instances a lock could not be acquired." +
                                         $" Guids: {string.Join(", ", guidsOfMediaOfRootGuidToDeleteFromDb.Select(guid => $"'{guid}'"))}.");
            return false;
        }
    }
    
    /// <summary>
    /// Deletes level by level from the deepest up. If levelling failed, all media go through
    /// level-independent deletion. Orphans are deleted first; then levels are popped until only the
    /// root level is left, which is deleted last with deleteRootNode set. Example: R with child C
    /// and grandchild G gives the stack [R], [C], [G], [] and the pops [], [G], [C], then [R].
    /// </summary>
    private bool DeleteMediaTree(IList<MediaBaseDto> mediaOfRootGuid, string pdataPath)
    {
        var levelledMediaStack = TryGetLevelledListOfMedia(mediaOfRootGuid, out var orphanedMediaOfRootGuid);
        if (levelledMediaStack == null)
            return EnforceLevelIndependentDeletion(mediaOfRootGuid, pdataPath);
        var success = true;
        // Orphan success seeds the flag; the level deletions below are ANDed onto it.
        if (orphanedMediaOfRootGuid != null)
            success = EnforceLevelIndependentDeletion(orphanedMediaOfRootGuid, pdataPath);
        while (levelledMediaStack.Count > 1)
            success &= DeleteFlattenedMedia(levelledMediaStack.Pop(), pdataPath, deleteRootNode: false);
        if (levelledMediaStack.Any())
        {
            var rootNodeMedia = levelledMediaStack.Pop();
            // The uniqueness check only writes warnings; the root level is deleted either way.
            CheckIfRootNodeIsUnique(rootNodeMedia);
            success &= DeleteFlattenedMedia(rootNodeMedia, pdataPath, deleteRootNode: true);
        }
        return success;
    }
    
    /// <summary>
    /// Breadth-first levelling by Parent. Level 0 holds the media that are their own root. Each
    /// next level holds the remaining media whose Parent is in the previous level, and it stops
    /// once a pass removes nothing, which always pushes an empty final level. Media never reached
    /// are returned as orphans. If the list has no root, the loop is skipped and every medium
    /// becomes an orphan. Any exception yields null and no orphans.
    /// </summary>
    private Stack<IList<MediaBaseDto>> TryGetLevelledListOfMedia(IList<MediaBaseDto> mediaToLevel, out IList<MediaBaseDto> orphanedMediaOfRootGuid)
    {
        var logHeaderLevellingAlgorithm = GetLocalLogHeader();
        try
        {
            var orderedMediaList = mediaToLevel.ToList();
            var result = new Stack<IList<MediaBaseDto>>();
            var currentOrderedMediaListCount = orderedMediaList.Count;
            var currentLevelOfMedia = orderedMediaList.Where(medium => medium.RootNode == medium.Guid).ToList();
            result.Push(currentLevelOfMedia);
            foreach (var rootMedium in currentLevelOfMedia)
                orderedMediaList.Remove(rootMedium);
            // The count comparison ends the loop as soon as a level added no media.
            while (orderedMediaList.Count < currentOrderedMediaListCount)
            {
                currentOrderedMediaListCount = orderedMediaList.Count;
                var guidsOfPreviousLevel = currentLevelOfMedia.Select(medium => medium.Guid).ToList();
                currentLevelOfMedia = orderedMediaList.Where(medium => medium.Parent.HasValue && guidsOfPreviousLevel.Contains(medium.Parent.Value)).ToList();
                result.Push(currentLevelOfMedia);
                foreach (var mediumToRemoveFromList in currentLevelOfMedia)
                    orderedMediaList.Remove(mediumToRemoveFromList);
            }
            // Null rather than an empty list tells the caller there is nothing extra to delete.
            orphanedMediaOfRootGuid = orderedMediaList.Any() ? orderedMediaList : null;
            if (orphanedMediaOfRootGuid != null)
            {
                DocumentEraserLogger.Warn($"{logHeaderLevellingAlgorithm} - Failed to create proper leveled list of media. Some media instances are orphaned. Data seems to be already corrupt." +
                                          " The concerned orphaned media instances will be deleted independent of leveling or media tree structure." +
                                          $" Guids: {string.Join(", ", orphanedMediaOfRootGuid.Select(medium => $"'{medium.Guid}'"))}.");
            }
            return result;
        }
        catch (Exception ex)
        {
            DocumentEraserLogger.Warn($"{logHeaderLevellingAlgorithm} - Failed to create proper leveled list of media for the given media. Data seems to be already corrupt." +
                                         " The concerned media instances will be deleted independent of leveling or media tree structure." +
                                         $" Guids: {string.Join(", ", mediaToLevel.Select(medium => $"'{medium.Guid}'"))}.", ex);
            orphanedMediaOfRootGuid = null;
            return null;
        }
    }
    
    /// <summary>
    /// Deletes all non-root media first, then the roots. Because of &amp;&amp;, the roots are not
    /// deleted if any non-root medium failed.
    /// </summary>
    private bool EnforceLevelIndependentDeletion(IList<MediaBaseDto> media, string pdataPath)
    {
        var rootMedium = media.Where(medium => medium.RootNode == medium.Guid).ToList();
        var nonRootNodeMedium = media.Where(medium => medium.RootNode != medium.Guid).ToList();
        CheckIfRootNodeIsUnique(rootMedium);
        return DeleteFlattenedMedia(nonRootNodeMedium, pdataPath, deleteRootNode: false) && DeleteFlattenedMedia(rootMedium, pdataPath, deleteRootNode: true);
    }
    
    /// <summary>
    /// Expects exactly one root medium; zero or several only produce a warning.
    /// </summary>
    private void CheckIfRootNodeIsUnique(IList<MediaBaseDto> media)
    {
        var localLogHeader = GetLocalLogHeader();
        switch (media.Count)
        {
            case 0:
                DocumentEraserLogger.Warn($"{localLogHeader} - There is not a single media root node. Actually, exactly one is expected.");
                break;
            case 1:
                break;
            default:
                DocumentEraserLogger.Warn($"{localLogHeader} - There is more than a single media root node. Actually, exactly one is expected." +
                                          $" Guids: {string.Join(", ", media.Select(medium => $"'{medium.Guid}'"))}.");
                break;
        }
    }
    
    /// <summary>
    /// Compound &amp;= evaluates both operands, so every medium is attempted even after a failure,
    /// and the result is false if any one failed.
    /// </summary>
    private bool DeleteFlattenedMedia(IEnumerable<MediaBaseDto> media, string pdataPath, bool deleteRootNode)
    {
        var success = true;
        foreach (var medium in media)
            success &= DeleteMedium(medium, pdataPath, deleteRootNode);
        return success;
    }
    
    /// <summary>
    /// Before a viewset scan model is deleted, orders whose Parent is the scan model's order are
    /// detached under ReadWrite locks, and the viewset metadata is deleted. A lock failure returns
    /// false, so DeleteMedium skips the medium. A scan model without an order only logs and returns
    /// true.
    /// </summary>
    private bool PrepareDeleteOfViewsetScanModel(MediaBaseDto medium)
    {
        var logHeader = GetLocalLogHeader();
        bool result;
        if (medium.OrderId != null)
        {
            // The parent order's Guid is needed because linked orders refer to it through their
            // Parent field.
            var order = OrderManager.GetByKey(medium.OrderId.Value);
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(OrderDto.Parent), order.Guid, QueryOperator.Equal);
            var linkedOrders = OrderManager.SearchOrders(query, DEFAULT_PAGE_SIZE, 0, true);
            var acquireLockSuccess = LockManager.ConditionallyAcquireOrEscalateLocks(linkedOrders.Select(linkedOrder => linkedOrder.Guid).Distinct().ToDictionary(guid => guid, guid => LockLevel.ReadWrite), out var successfulLocks, out var queuedLocks);
            if (acquireLockSuccess)
            {
                try
                {
                    foreach (var linkedOrder in linkedOrders)
                    {
                        // Clearing Parent and saving each order removes the link to the scan
                        // model's order before its metadata goes.
                        linkedOrder.Parent = null;
                        OrderManager.Save(linkedOrder);
                    }
                    DeleteViewsetMetaData(NamespaceRepository, medium.Guid);
                }
                finally
                {
                    LockManager.ReduceOrReleaseLocks(successfulLocks, queuedLocks);
                }
            }
            else
            {
                DocumentEraserLogger.Warn($"{logHeader} - Medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}'" +
                                             " is a scan model identifying a viewset. Before deleting this scan model it must be disassociated from the related media and the viewset must be dissolved." +
                                             " This operation failed due to failing lock operations for some orders identified by their Guids." +
                                             $" Guids: {string.Join(", ", linkedOrders.Select(linkedOrder => $"'{linkedOrder.Guid}'"))}.");
            }
            result = acquireLockSuccess;
        }
        else
        {
            DocumentEraserLogger.Warn($"{logHeader} - Medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}'" +
                                         " is a scan model identifying a viewset but without order Id. This can indicate data inconsistency. The deletion operation for the scan model is continued, but no action is and can be taken if there should be artifacts of a viewset.");
            result = true;
        }
        return result;
    }
    
    /// <summary>
    /// Finds the viewset's scan model among the viewset Guids other than the medium's own. Single
    /// throws if none or more than one is a scan model; that exception is not caught by
    /// CheckAndUpdateViewsetDataOnMediaDeletion and ends the tree in DeleteMedia's per-tree catch.
    /// Under a Write lock on the scan model, the viewset data is updated; a lock failure returns
    /// false and the medium is skipped.
    /// </summary>
    private bool PrepareDeletionOfMediumOfViewset(MediaBaseDto medium, ICollection<Guid> viewsetGuids)
    {
        var query = new OrQueryList();
        foreach (var viewsetGuid in ExcludeGuids(viewsetGuids, medium.Guid))
            query.AddQueryEntry(nameof(MediaBaseDto.Guid), viewsetGuid, QueryOperator.Equal);
        var viewsetScanModel = MediaBaseManager.SearchMediaBaseDtos(query, DEFAULT_PAGE_SIZE, 0).Single(IsViewsetScan);
        var result = LockManager.ConditionallyAcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { { viewsetScanModel.Guid, LockLevel.Write } }, out var scanModelLocks, out var scanModelQueueLocks);
        if (result)
        {
            try
            {
                HandleScanModelUpdateOnMediaDeletion(viewsetScanModel, medium, viewsetGuids);
            }
            finally
            {
                LockManager.ReduceOrReleaseLocks(scanModelLocks, scanModelQueueLocks);
            }
        }
        else
        {
            DocumentEraserLogger.Info($"{GetLocalLogHeader()} - The medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}' is part of a viewset." +
                                         $" Needed validity checks and update operations for the related scan model with Id '{viewsetScanModel.Key}' and Guid '{viewsetScanModel.Guid}'" +
                                         " could not be performed due to a failing lock acquisition operation for a write lock. The medium is skipped for deletion.");
        }
        return result;
    }
    
    /// <summary>
    /// If the medium was the last member besides the scan model, and the scan model is not already
    /// due earlier, the scan model is flagged for deletion and then unlinked from the medium.
    /// Example: viewset {S, A} while deleting A marks S; {S, A, B} while deleting A only clears the
    /// view boxes of A.
    /// </summary>
    private void HandleScanModelUpdateOnMediaDeletion(MediaBaseDto scanModel, MediaBaseDto medium, IEnumerable<Guid> viewsetGuids)
    {
        if (!ExcludeGuids(viewsetGuids, medium.Guid, scanModel.Guid).Any() && IsDeletionStateUpdateNeeded(scanModel, medium.DeletionDate))
        {
            // The view boxes are only cleared when flagging the scan model succeeded; otherwise a
            // message is logged and deletion of the medium continues.
            if (MarkScanModelForDeletion(scanModel, medium.DeletionDate))
                UpdateViewsetMetaDataOnDelete(NamespaceRepository, scanModel.Guid, medium.Guid);
            else
                DocumentEraserLogger.Info($"{GetLocalLogHeader()} - The medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}' is part of a viewset." +
                                              $" Needed validity checks and update operations for the related scan model with Id '{scanModel.Key}' and Guid '{scanModel.Guid}'" +
                                              " could not be performed due to a failing lock acquisition operation for an exclusive lock. The medium is skipped for deletion.");
        }
        else
        {
            UpdateViewsetMetaDataOnDelete(NamespaceRepository, scanModel.Guid, medium.Guid);
        }
    }
    
    /// <summary>
    /// Flags the scan model as deleted under a ReadWrite lock and saves it. A null date keeps the
    /// existing DeletionDate. The caller already holds a Write lock on the same Guid, so this
    /// request raises that lock's level. The method returns whether the lock was obtained.
    /// </summary>
    private bool MarkScanModelForDeletion(MediaBaseDto scanModel, DateTime? deletionDate)
    {
        var result = LockManager.ConditionallyAcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { { scanModel.Guid, LockLevel.ReadWrite } }, out var scanModelLocks, out var scanModelQueueLocks);
        if (result)
        {
            try
            {
                scanModel.IsDeleted = true;
                if (deletionDate != null)
                    scanModel.DeletionDate = deletionDate;
                MediaBaseManager.Save(scanModel);
            }
            finally
            {
                LockManager.ReduceOrReleaseLocks(scanModelLocks, scanModelQueueLocks);
            }
        }
        else
        {
            DocumentEraserLogger.Info($"{GetLocalLogHeader()} - The scan model to be marked for deletion with Id '{scanModel.Key}' and Guid '{scanModel.Guid}'" +
                                         " could not be marked for deletion, due to a failing lock acquisition operation for an exclusive lock.");
        }
        return result;
    }
    
    /// <summary>
    /// Returns false only when a required lock failed, and DeleteMedium then skips the medium. Scan
    /// models dissolve their viewset; other media are detached from theirs. Four lookup exception
    /// types are treated as "not in a viewset" and return true; other exceptions propagate to the
    /// caller.
    /// </summary>
    private bool CheckAndUpdateViewsetDataOnMediaDeletion(MediaBaseDto medium)
    {
        var result = true;
        var logHeader = GetLocalLogHeader();
        DocumentEraserLogger.Info($"{logHeader} - Check if medium to delete with Id '{medium.Key}'" +
                                     $" and Guid '{medium.Guid}' is a scan model or part of a viewset.");
        if (IsViewsetScan(medium))
        {
            DocumentEraserLogger.Info($"{logHeader} - Medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}' is a scan model." +
                                         " Dissolve related viewset and delete scan model.");
            
            result = PrepareDeleteOfViewsetScanModel(medium);
        }
        else
        {
            try
            {
                // The query returns the Guids of the scan model and the images of any viewset this
                // medium belongs to, or nothing if it belongs to none.
                var viewsetGuids = ViewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(medium.Guid).ToList();
                if (viewsetGuids.Any())
                {
                    DocumentEraserLogger.Info($"{logHeader} - The medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}' or any of" +
                                              " its relatives in the media tree is part of a viewset. Disassociate medium from viewset and delete it.");
                    result = PrepareDeletionOfMediumOfViewset(medium, viewsetGuids);
                }
                else
                {
                    DocumentEraserLogger.Info($"{logHeader} - The medium to delete with Id '{medium.Key}' and Guid '{medium.Guid}' is not part of a viewset.");
                }
            }
            catch (OwsInvalidArgumentException ex)
            {
                result = TraceExceptionCaughtUponCheckAndUpdateViewsetDataOnMediaDeletion(medium, ex);
            }
            catch (OwsInvalidValueException ex)
            {
                result = TraceExceptionCaughtUponCheckAndUpdateViewsetDataOnMediaDeletion(medium, ex);
            }
            catch (OwsElementNotFoundException ex)
            {
                result = TraceExceptionCaughtUponCheckAndUpdateViewsetDataOnMediaDeletion(medium, ex);
            }
            catch (MissingMbmException ex)
            {
                result = TraceExceptionCaughtUponCheckAndUpdateViewsetDataOnMediaDeletion(medium, ex);
            }
        }
        return result;
    }
    
    /// <summary>
    /// Always returns true, so deletion proceeds as if the medium had no viewset; the exception is
    /// kept in the warning.
    /// </summary>
    private bool TraceExceptionCaughtUponCheckAndUpdateViewsetDataOnMediaDeletion(DtoStandardBase baseDto, Exception exception)
    {
        DocumentEraserLogger.Warn($"{GetLocalLogHeader()} - The medium to delete with Id '{baseDto.Key}' and Guid '{baseDto.Guid}' could not be resolved properly." +
                                     $" Therefore, an exception of type '{exception.GetType().FullName}' has been thrown. Keep system robust and perform deletion," +
                                     " supposing that the medium is not part of a viewset.", exception);
        return true;
    }
    
    /// <summary>
    /// Per-medium order: resolve viewset links, log patient details, delete findings, delete files
    /// if not outsourced, then remove metadata, the key-value store folder, media frames and the
    /// database row, and finally the order once no other media use it. If the viewset step or the
    /// finding deletion fails, nothing of this medium is removed.
    /// </summary>
    private bool DeleteMedium(MediaBaseDto medium, string pdataPath, bool deleteRootNode)
    {
        var logHeader = GetLocalLogHeader();
        DocumentEraserLogger.Debug($"{logHeader} - Found media to delete - Id: {medium.Key}, Guid: {medium.Guid}," +
                                      $" File Path: {ReplaceNullOrWhiteSpaceWithReplacementText(medium.FilePath)}," +
                                      $" Root Node Guid: {medium.RootNode}," +
                                      $" Parent Guid: {ReplaceNullOrWhiteSpaceWithReplacementText(medium.Parent?.ToString())}");
        var success = CheckAndUpdateViewsetDataOnMediaDeletion(medium);
        if (success)
        {
            // Empty when the medium has no patient or the patient has no card Id; it only feeds
            // the log line.
            var cardId = string.Empty;
            if (medium.PatientKey != null)
            {
                var patient = PatientManager.GetByKey(medium.PatientKey.Value);
                DocumentEraserLogger.Debug($"{logHeader} - Patient -" +
                                           $" First Name: {ReplaceNullOrWhiteSpaceWithReplacementText(patient?.FirstName)}," +
                                           $" Last Name: {ReplaceNullOrWhiteSpaceWithReplacementText(patient?.LastName)}," +
                                           $" Birth Date: {ReplaceNullOrWhiteSpaceWithReplacementText(patient?.BirthDate?.ToString())}," +
                                           $" External Card Id: {ReplaceNullOrWhiteSpaceWithReplacementText(patient?.CardId)}");
                cardId = patient?.CardId ?? string.Empty;
            }
            DocumentEraserLogger.Info($"{logHeader} - Delete media - Id: {medium.Key}, Guid: {medium.Guid}," +
                                      $" Erase Date: {ReplaceNullOrWhiteSpaceWithReplacementText(medium.DeletionDate?.ToString())}," +
                                      $" File Path: {ReplaceNullOrWhiteSpaceWithReplacementText(medium.FilePath)}," +
                                      $" Preview File Path: {ReplaceNullOrWhiteSpaceWithReplacementText(medium.PreviewFilePath)}," +
                                      $" Patient Id: {ReplaceNullOrWhiteSpaceWithReplacementText(medium.PatientKey?.ToString())}," +
                                      $" External Card Id: {ReplaceNullOrWhiteSpaceWithReplacementText(cardId)}");
            
            // Findings go first; if that fails, the medium's files and row stay in place.
            success = DeleteFindings(medium, pdataPath, false);
            if (success)
            {
                // Outsourced media have no local files to remove; only their database data and
                // metadata are deleted below.
                if (medium.OutsourcedDate == null)
                {
                    // The snapshot path is built only when the medium has a file path; otherwise
                    // null is passed.
                    var dicomImageFile = string.IsNullOrEmpty(medium.FilePath) ? null : medium.BuildSnapshotPath();
                    DeleteDocumentItem(medium, pdataPath, dicomImageFile, false, false);
                    success &= DeleteDocumentItem(medium, pdataPath, medium.PreviewFilePath, false, false);
                    // The caller's root flag is forwarded only together with the main file.
                    success &= DeleteDocumentItem(medium, pdataPath, medium.FilePath, deleteRootNode, true);
                }
                NamespaceRepository.DeleteMetadata(medium.Guid, pdataPath);
                KeyValueStoreDeleteAll(medium.Guid, pdataPath);
    
                NamespaceRepository.GetNamespaceFor("OWS.Internal.MediaSessionPersistence");
    
                // Delete MediaFrames
                var mediaFrames = MediaFrameManager.GetMediaFramesByMediaBaseGuid(medium.Guid);
                foreach (var mediaFrame in mediaFrames)
                {
                    NamespaceRepository.DeleteMetadata(mediaFrame.Guid, pdataPath);
                    MediaFrameManager.Delete(mediaFrame.Key);
                }
                
                // The order Id is read before the row is deleted; the query below uses it to check
                // whether the order still has media.
                var orderId = medium.OrderId;
                MediaBaseManager.Delete(medium.Key);
                if (orderId == null)
                    return success;
                var query = new AndQueryList();
                query.AddQueryEntry(nameof(MediaBaseDto.OrderId), orderId.Value, QueryOperator.Equal);
                // Excluding this medium's key keeps it from being counted, whatever the state of
                // the deleted row.
                query.AddQueryEntry(nameof(MediaBaseDto.Key), medium.Key, QueryOperator.Unequal);
                var mediaOfOrder = MediaBaseManager.SearchMediaBaseDtos(query, DEFAULT_PAGE_SIZE, 0);
                // Any remaining medium keeps the order alive.
                if (mediaOfOrder.Count != 0)
                    return success;
                var orderQuery = new AndQueryList();
                orderQuery.AddQueryEntry(nameof(OrderDto.Key), orderId.Value, QueryOperator.Equal);
                var orders = OrderManager.SearchOrders(orderQuery, 0, 0, true);
                success &= DeleteOrders(medium, orders);
            }
        }
        return success;
    }
    
    private void KeyValueStoreDeleteAll(Guid anchorGuid, string pdataPath)
    {
        // Deletes the anchor's own folder below the one named by the first four characters of the
        // Guid; other anchors sharing those four characters keep their entries.
        var guid = anchorGuid.ToString("D");
        // Example: Guid 1a2b3c4d-… maps to pdataPath\Metadata.KeyValueStore\1a2b\1a2b3c4d-…. The
        // "D" format gives lowercase hex with hyphens. The folder is deleted recursively only if
        // it exists.
        var kvsPath = Path.Combine(pdataPath, @"Metadata.KeyValueStore", guid.Substring(0, 4), guid);
        if (Directory.Exists(kvsPath))
            Directory.Delete(kvsPath, true);
    }
    
    /// <summary>
    /// Logs the distinct deleted Guids to both logs and sends one MediaDeleteNotification for them
    /// all.
    /// </summary>
    private void TraceAndNotifyMediaDeleted(IEnumerable<MediaBaseDto> deletedMedia)
    {
        var localLogHeader = GetLocalLogHeader();
        var deletedMediaList = deletedMedia.ToList();
        var deletedMediaGuids = deletedMediaList.Select(medium => medium.Guid).Distinct().ToList();
        var deletionInfo = $"{localLogHeader} - The media with the given Guids have been permanently deleted." +
                                 $" Guids: {string.Join(", ", deletedMediaGuids.Select(guid => $"'{guid}'"))}.";
        Logger.Info(deletionInfo);
        DocumentEraserLogger.Info(deletionInfo);
        // Takes the first patient key found among the deleted media; FirstOrDefault on int? yields
        // null when none has a patient.
        var patientKey = deletedMediaList.Where(dto => dto.PatientKey.HasValue).Select(dto => dto.PatientKey).FirstOrDefault();
        if (patientKey != null)
        {
            var patient = PatientManager.GetByKey((int) patientKey);
            NotificationSender.Inform(new MediaDeleteNotification(deletedMediaGuids, patient.Guid, MediaDeleteAction.DeleteAll));
        }
        else
        {
            // Without a patient, Guid.Empty is sent as the patient Guid.
            NotificationSender.Inform(new MediaDeleteNotification(deletedMediaGuids, Guid.Empty, MediaDeleteAction.DeleteAll));
        }
    }
}
