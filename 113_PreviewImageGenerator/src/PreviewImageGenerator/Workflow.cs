/*
 * Fills in missing preview images for patient media. Execute pages through patients whose
 * LatestMediaDate is null, ten at a time, and takes a medium-level read lock on each patient in
 * the page. It then loads every qualifying medium that has no preview path and is not outsourced,
 * and asks its media model to create the preview. Initialize sets up both notification managers
 * and initializes the lock manager that Execute relies on; UnInitialize tears them down. Errors
 * for one medium, patient or page are logged and processing moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Evvovik.Quatato.Visualization.DX;
using Task = System.Threading.Tasks.Task;

namespace PreviewImageGenerator;

/// <summary>
/// Workflow for generating previews
/// </summary>
internal sealed class Workflow
{
    private readonly IMediaManager _mediaManager;
    private readonly IPatientCompactDataService _patientCompactDataService;
    private readonly INotificationManager _notificationManager;
    private readonly INotificationReceivingManager _notificationReceivingManager;
    private readonly ILockManager _lockManager;
    private readonly ILogger _logger;
    private readonly IMediaQueryDataService _mediaQueryDataService;

    /// <summary>
    /// Workflow to generate missing media previews
    /// </summary>
    public Workflow(IMediaManager mediaManager, ILoggerService loggerService, INotificationManager notificationManager, INotificationReceivingManager notificationReceivingManager,
        ILockManager lockManager, IMediaQueryDataService mediaQueryDataService, IPatientCompactDataService patientCompactDataService)
    {
        _mediaManager = mediaManager;
        _notificationManager = notificationManager;
        _patientCompactDataService = patientCompactDataService;
        _notificationReceivingManager = notificationReceivingManager;
        _lockManager = lockManager;
        // The logger is named "PreviewImageGenerator", taken from the namespace name.
        _logger = loggerService.GetLogger(nameof(PreviewImageGenerator));
        _mediaQueryDataService = mediaQueryDataService;
    }

    /// <summary>
    /// Initialize the workflow
    /// </summary>
    public void Initialize()
    {
        try
        {
            // An InvalidOperationException here is logged and swallowed, so startup continues; any
            // other exception is logged and rethrown.
            _notificationManager.InitializeAsync().WaitAndUnwrapException();
        }
        catch (InvalidOperationException ex)
        {
            _logger.Error(ex);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            throw;
        }
        // The receiver must finish initializing before its ClientId is handed to the lock manager
        // on the next line.
        _notificationReceivingManager.InitializeAsync().WaitAndUnwrapException();
        _lockManager.Initialize(_notificationReceivingManager.ClientId);
    }

    /// <summary>
    /// Uninitialize the workflow
    /// </summary>
    public void UnInitialize()
    {
        // Subscriptions are unbound before the receiver is disposed, while it can still talk to
        // the notification service.
        _notificationReceivingManager.UnbindSubscriptionsAsync(default).WaitAndUnwrapException();
        _notificationReceivingManager.Dispose();
        try
        {
            _notificationManager.ClearRegistrations();
            _notificationManager.Dispose();
        }
        catch (InvalidOperationException ex)
        {
            _logger.Error(ex);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            throw;
        }
    }
        
    /// <summary>
    /// Run the workflow synchronously
    /// </summary>
    public void Execute()
    {
        try
        {
            _logger.Info("Starting preview image generation workflow...");
            var startIndex = 0;
            var queryList = new AndQueryList();
            // The only filter is LatestMediaDate IS NULL; the null value is unused by the IsNull
            // operator.
            queryList.AddQueryEntry(nameof(PatientCompactDto.LatestMediaDate), null, QueryOperator.IsNull);

            // Offset paging: pages are requested at offsets 0, 10, 20, … until a page comes back
            // empty.
            while (true)
            {
                var query = RunSynchronously(() => _patientCompactDataService.GetPatientsAsync(startIndex, 10, queryList, default));

                if (query.Any() == false)
                    break;

                var patientsToProcess = new List<PatientCompactDto>();
                var lockRequests = new List<LockRequest>();
                foreach (var patient in query)
                {
                    // One read lock per patient, so all patients of a page are locked together
                    // before any of them is processed.
                    var patientLock = new LockRequest(patient.Guid, LockLevel.Medium, LockType.Read);
                    lockRequests.Add(patientLock);
                    patientsToProcess.Add(patient);
                }

                // A LockException skips the whole page. Any other exception still releases the
                // locks, then reaches the outer catch and ends the run.
                try
                {
                    _lockManager.AcquireLocks(lockRequests);
                    GenerateMissingPreviewsForPatients(patientsToProcess);
                }
                catch (VelnoLin.Business.Model.Contracts.Locking.LockException ex)
                {
                    _logger.Error("Acquiring patient locks failed! Skipping patients " + ex.StackTrace);
                }
                finally
                {
                    // Runs even when acquisition failed, so every request of the page is released.
                    _lockManager.ReleaseLocks(lockRequests);
                }

                // The offset advances even for a skipped page, so those patients are not retried
                // in this run.
                startIndex += 10;
            }

            _logger.Info("Finished preview image generation.");
        }
        catch (Exception ex)
        {
            // Logged without rethrowing, so a failure ends Execute quietly for the caller.
            _logger.Error($"ERROR: Fetching and locking patients for processing media failed: {ex.Message}", ex);
        }
    }
        
    /// <summary>
    /// Runs a task synchronously and unwraps any exceptions thrown
    /// </summary>
    /// <typeparam name="T">Task result type</typeparam>
    /// <param name="taskFactory">Task to run</param>
    /// <returns>Result of the task</returns>
    private static T RunSynchronously<T>(Func<Task<T>> taskFactory)
    {
        // Runs the factory on the thread pool so that blocking here cannot deadlock on a captured
        // synchronization context.
        var task = Task.Run(async () => await taskFactory.Invoke().ConfigureAwait(false));
        // Rethrows the task's own exception instead of an AggregateException; afterwards Result
        // returns at once because the task has completed.
        task.WaitAndUnwrapException();
        return task.Result;
    }

    /// <summary>
    /// VolumeData, Dicom, XRay, Photo and ExternalFile always qualify. ThreeDimensional qualifies
    /// only when LogicalName starts with "Viewset", ignoring case: "viewset_front" yields true,
    /// "Scan" yields false. Every other category yields false.
    /// </summary>
    private bool DoesNeedPreview(MediaBaseDescriptorDto descriptor)
    {
        if (descriptor.Category == MediaCategory.VolumeData)
            return true;
        if (descriptor.Category == MediaCategory.Dicom)
            return true;
        if (descriptor.Category == MediaCategory.ThreeDimensional && descriptor.LogicalName.StartsWith("Viewset", StringComparison.InvariantCultureIgnoreCase))
            return true;
        if (descriptor.Category == MediaCategory.XRay)
            return true;
        if (descriptor.Category == MediaCategory.Photo)
            return true;
        if (descriptor.Category == MediaCategory.ExternalFile)
            return true;

        return false;
    }

    private void GenerateMissingPreviewsForPatients(List<PatientCompactDto> patientsToProcess)
    {
        foreach (var patient in patientsToProcess)
        {
            _logger.Info($"Start processing media for patient {patient.Guid}");
            try
            {
                // Errors here or later in this patient skip only this patient.
                var media = _mediaQueryDataService.GetAllFromPatientByKey(patient.Key, default, default);

                IList<Guid> changedMedia = new List<Guid>();
                foreach (var medium in media)
                {
                    // Media that already have a preview path, are outsourced, or are in a
                    // non-qualifying category are left untouched.
                    if (string.IsNullOrEmpty(medium.PreviewFilePath) && medium.IsOutsourced() == false && DoesNeedPreview(medium.Descriptor))
                    {
                        _logger.Info($"Generating missing preview... for medium {medium.Key}");
                        var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(medium.Key);
                        // The Guid is recorded before loading, so a medium whose preview
                        // generation fails is still invalidated in the cache.
                        changedMedia.Add(mediaModel.Guid);
                        try
                        {
                            mediaModel.Load();
                            mediaModel.CreateOrRefreshPreviewImage();
                            // Only the volume-based categories are evicted from the texture
                            // manager after their preview is built.
                            if (medium.Descriptor.Category == MediaCategory.Dicom || medium.Descriptor.Category == MediaCategory.VolumeData)
                            {
                                TextureManager.GetInstance().RemoveVolume(mediaModel.Guid, true);    // Remove from RAM
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error($"ERROR: There was an error while processing the medium {medium.Key}" +
                                                  $" for current patient " + ex.Message, ex);
                        }
                    }
                }

                // Cache invalidation is skipped if the patient-level catch fires first, so changes
                // made before that error stay cached.
                if(changedMedia.Any())
                    _mediaManager.InvalidateCache(changedMedia);
            }
            catch (Exception ex)
            {
                // The failure is logged and the loop continues with the next patient; the
                // "Finished" message is written either way.
                _logger.Error("ERROR: There was an error while processing the media for current patient " + ex.Message, ex);
            }
            _logger.Info($"Finished processing media for patient {patient.Guid}");
        }
    }
}
