namespace Evvovik.MediaEraser.ServerModule
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;

    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.Dto.Base;
    using VelnoLin.Data.FindingManagement.Contracts;
    using VelnoLin.Data.Management.File;
    using VelnoLin.Data.MediaManagement.Contracts;
    using VelnoLin.Data.OrderManagement.Contracts;
    using VelnoLin.Data.PatientManagement.Contracts;
    using VelnoLin.Services.NotificationService.Contracts;
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Query;
    using VelnoLin.Tools.Extensions.Query.Contracts;

    using Evvovik.Api.RawDataEraser.V2;
    using Evvovik.MediaStorage;
    using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
    using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
    using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;

    /// <summary>
    /// An eraing handler specialized for erasing patients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class PatientEraser : Eraser, IPatientEraser
    {
        /// <summary>
        /// The default eraser job description.
        /// </summary>
        private const string DEFAULT_ERASER_JOB_DESCRIPTION = "patient erase job";

        /// <summary>
        /// Stores the <see cref="IMediaEraser"/> that may used while deleting a patient.
        /// </summary>
        private IMediaEraser _mediaEraser;

        /// <summary>
        /// Stores the <see cref="IMediaSessionDataService"/> that may be used while deleting a patient.
        /// </summary>
        private IMediaSessionDataService _mediaSessionManager;

        /// <summary>
        /// Stores the <see cref="IMediaWorkspaceDataService"/> that may be used while deleting a patient.
        /// </summary>
        private IMediaWorkspaceDataService _mediaWorkspaceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientEraser"/> class.
        /// </summary>
        /// <param name="loggerService">Parameter is of type <see cref="ILoggerService"/> 
        /// and provides methods to instantiate <see cref="ILogger"/> objects.</param>
        /// <param name="rescueExport">Parameter is of type <see cref="RescueExport"/> 
        /// and provides methods for exporting objects to the configured rescue export directory.</param>
        /// <param name="scheduler">Parameter is of type <see cref="IRawDataEraserScheduler"/> 
        /// and provides methods for job scheduling and for starting the eraser mechanism.</param>
        /// <param name="rawDataEraser">Parameter is of type <see cref="IRawDataEraserService"/> 
        /// and provides methods for organizing the public raw data eraser service behavior.</param>
        /// <param name="lockManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="ILockManager"/> and is a factory method for retrieving a new provider for the
        /// <see cref="ILockManager"/> service.</param>
        /// <param name="notificationSenderFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="INotificationSender"/> and is a factory method for retrieving a new provider
        /// for the <see cref="INotificationSender"/> service.</param>
        /// <param name="mediaShareFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IMediaShare"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IMediaShare"/> service.</param>
        /// <param name="namespaceRepositoryFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="INamespaceRepository"/> and is a factory method for retrieving a new provider
        /// for the <see cref="INamespaceRepository"/> service.</param>
        /// <param name="patientManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IPatientDataService"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IPatientDataService"/> service.</param>
        /// <param name="findingManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IFindingDataService"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IFindingDataService"/> service.</param>
        /// <param name="orderManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IOrderDataService"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IOrderDataService"/> service.</param>
        /// <param name="mediaFrameManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IMediaFrameDataService"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IMediaFrameDataService"/> service.</param>
        /// <param name="mediaEraserFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IMediaEraser"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IMediaEraser"/> service.</param>
        /// <param name="mediaSessionManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IMediaSessionDataService"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IMediaSessionDataService"/> service.</param>
        /// <param name="mediaWorkspaceManagerFactory">Parameter is of type <see cref="Func{T}"/> with a concrete
        /// type parameter of <see cref="IMediaWorkspaceDataService"/> and is a factory method for retrieving a new provider
        /// for the <see cref="IMediaWorkspaceDataService"/> service.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if any input parameter is <c>null</c>.
        /// </exception>
        public PatientEraser(
            ILoggerService loggerService,
            RescueExport rescueExport,
            IRawDataEraserScheduler scheduler,
            IRawDataEraserService rawDataEraser,
            Func<ILockManager> lockManagerFactory,
            Func<INotificationSender> notificationSenderFactory,
            Func<IMediaShare> mediaShareFactory,
            Func<INamespaceRepository> namespaceRepositoryFactory,
            Func<IPatientDataService> patientManagerFactory,
            Func<IFindingDataService> findingManagerFactory,
            Func<IOrderDataService> orderManagerFactory,
            Func<IMediaFrameDataService> mediaFrameManagerFactory,
            Func<IMediaEraser> mediaEraserFactory,
            Func<IMediaSessionDataService> mediaSessionManagerFactory,
            Func<IMediaWorkspaceDataService> mediaWorkspaceManagerFactory)
            : base(
                "patient erase job",
                loggerService,
                rescueExport,
                scheduler,
                rawDataEraser,
                lockManagerFactory,
                notificationSenderFactory,
                mediaShareFactory,
                namespaceRepositoryFactory,
                patientManagerFactory,
                findingManagerFactory,
                orderManagerFactory,
                mediaFrameManagerFactory)
        {
            // These three factories are registered in addition to the ones the base class takes,
            // so the lazy getters below can resolve them.
            this.AddOrOverwriteServiceFactory(mediaEraserFactory);
            this.AddOrOverwriteServiceFactory(mediaSessionManagerFactory);
            this.AddOrOverwriteServiceFactory(mediaWorkspaceManagerFactory);

            // The scheduler receives this instance as a job factory during construction, so the
            // object must be fully built before any base or scheduler code calls back into it.
            this.Scheduler.RegisterJobFactory(this);
        }

        /// <summary>
        /// Gets a <see cref="IMediaEraser"/> for erasing media objects.
        /// </summary>
        private IMediaEraser MediaEraser
        {
            get
            {
                // The instance is created once and cached; the singleton service mode implies
                // shared use, yet there is no locking here, so two concurrent first calls can each
                // create an instance.
                if (this._mediaEraser != null)
                {
                    return this._mediaEraser;
                }

                this.CreateServiceInstance(ref this._mediaEraser);
                return this._mediaEraser;
            }
        }

        /// <summary>
        /// Gets a <see cref="IMediaSessionDataService"/> for managing media sessions.
        /// </summary>
        private IMediaSessionDataService MediaSessionManager
        {
            get
            {
                if (this._mediaSessionManager != null)
                {
                    return this._mediaSessionManager;
                }

                this.CreateServiceInstance(ref this._mediaSessionManager);
                return this._mediaSessionManager;
            }
        }

        /// <summary>
        /// Gets a <see cref="IMediaWorkspaceDataService"/> for managing media workspaces.
        /// </summary>
        private IMediaWorkspaceDataService MediaWorkspaceManager
        {
            get
            {
                if (this._mediaWorkspaceManager != null)
                {
                    return this._mediaWorkspaceManager;
                }

                this.CreateServiceInstance(ref this._mediaWorkspaceManager);
                return this._mediaWorkspaceManager;
            }
        }

        /// <summary>
        /// Method which executes the eraser logic in a synchron manner.
        /// </summary>
        /// <param name="isBackupEnabled">Indicates whether all objects of the concerning category shall be backed up or not.</param>
        /// <param name="backupPath">The path where the backup shall be stored.</param>
        /// <param name="parameters">A list of <see cref="CategoryEraseParameters"/> which setup the conditions for
        /// deleting raw data objects.</param>
        public override void Erase(bool isBackupEnabled, string backupPath, IReadOnlyList<CategoryEraseParameters> parameters)
        {
            this.DocumentEraserLogger.Info(LogLineMainSeparator);

            try
            {
                string pdataPath;
                string rescueExportPath;
                // One timestamp is shared by the directory checks and the deletion date so both
                // refer to the same moment in time.
                DateTime currentDateTime = DateTime.Now;
                // When the job directories are missing or invalid, the method returns early and
                // deletes nothing; only the surrounding separator lines are still logged.
                if (!this.CheckAndGetJobDirectories(isBackupEnabled, backupPath, currentDateTime, out pdataPath, out rescueExportPath))
                {
                    return;
                }

                this.DocumentEraserLogger.Debug(LogLineSubgroupSeparator);
                // Requires the concrete MediaEraser type because DeleteMedia is called on it
                // directly; any other implementation behind the interface skips the run.
                var mediaEraser = this.MediaEraser as MediaEraser;
                if (mediaEraser == null)
                {
                    string message = $"{GetLocalLogHeader()} - The media eraser does not exist. The {this.EraserJobDescription} job cannot be executed.";
                    this.Logger.Warn(message);
                    return;
                }

                var deletionDateParameter = GetDeletionDate(parameters, currentDateTime);
                // This base instance has no patient and DeletePatient set to false, and
                // per-patient copies are made from it in DeletePatients.
                var documentDeletionInformation = new DocumentDeletionInformation(
                    pdataPath,
                    isBackupEnabled,
                    rescueExportPath,
                    false,
                    null,
                    deletionDateParameter);

                IList<PatientDto> patientsToDelete = this.GetPatientsToDelete(deletionDateParameter);
                this.DeletePatients(patientsToDelete, mediaEraser, documentDeletionInformation);
                this.DocumentEraserLogger.Info(LogLineSubgroupSeparator);

                // The query is run a second time so that only patients that are really gone count
                // as deleted; a patient whose deletion failed still matches and is left out.
                List<int> idsOfRemainingPatients =
                    this.GetPatientsToDelete(deletionDateParameter).Select(patient => patient.Key).ToList();

                // Contains on a list costs O(n·m), which is acceptable because both lists are
                // capped at one page.
                List<PatientDto> deletedPatients =
                    patientsToDelete.Where(patient => !idsOfRemainingPatients.Contains(patient.Key)).ToList();

                // Notifications go out only after all deletions have finished, and only for
                // patients confirmed missing from the second query.
                if (deletedPatients.Any())
                {
                    foreach (PatientDto deletedPatient in deletedPatients)
                    {
                        this.TraceAndNotifyPatientDeleted(deletedPatient);
                    }
                }
                else if (patientsToDelete.Any())
                {
                    this.DocumentEraserLogger.Warn(
                        $"{GetLocalLogHeader()} - No patients were deleted for some reason" +
                        " despite the fact that there are patients to be deleted.");
                }
            }
            catch (Exception caughtException)
            {
                string errorMessage = $"{GetLocalLogHeader()} - An exception was caught.";
                this.Logger.Error(errorMessage, caughtException);
                this.DocumentEraserLogger.Error(errorMessage + " " + caughtException.Message);
            }
            finally
            {
                this.DocumentEraserLogger.Info(LogLineMainSeparator);
            }
        }

        /// <summary>
        /// Builds the local header string for log messages of this class.
        /// </summary>
        /// <param name="methodName">The name of the method calling.</param>
        /// <returns>The built header string.</returns>
        private static string GetLocalLogHeader([CallerMemberName] string methodName = null)
        {
            return GetLocalLogHeader(nameof(PatientEraser), methodName);
        }

        /// <summary>
        /// Gets a list of <see cref="PatientDto"/> instances of patients that shall be deleted.
        /// </summary>
        /// <param name="deletionDate">A <see cref="DateTime"/> value which indicating the time stamp that is used 
        /// as base for retrieving configured grace time periods.</param>
        /// <returns>List of <see cref="PatientDto"/> instances which matches the specified conditions.</returns>
        private IList<PatientDto> GetPatientsToDelete(DateTime deletionDate)
        {
            // Selects patients that are soft-deleted and whose deletion date is strictly earlier
            // than the cutoff; a patient stamped exactly at the cutoff waits for the next run.
            var patientQuery = new AndQueryList();
            patientQuery.AddQueryEntry(nameof(PatientDto.IsDeleted), true, QueryOperator.Equal);
            patientQuery.AddQueryEntry(nameof(PatientDto.DeletionDate), deletionDate, QueryOperator.LowerThan);
            // Only the first page is read, starting at 0, so each run handles at most
            // DEFAULT_PAGE_SIZE patients and the rest are picked up by later runs.
            return this.PatientManager.SearchPatients(patientQuery, DEFAULT_PAGE_SIZE, 0, true);
        }

        /// <summary>
        /// Deletes the given <paramref name="patients"/>.
        /// </summary>
        /// <param name="patients">The <see cref="IList{T}"/> with a concrete type parameter
        /// of <see cref="PatientDto"/> with all patients to be deleted.</param>
        /// <param name="mediaEraser">The <see cref="MediaEraser"/> to use while deleting patients.</param>
        /// <param name="basicDeletionInformation">A <see cref="DocumentDeletionInformation"/> instance which
        /// contains general data needed for the deletion routine (this instance will be used as basis for less or more
        /// specialized instances of the same type).</param>
        private void DeletePatients(
            IList<PatientDto> patients,
            MediaEraser mediaEraser,
            DocumentDeletionInformation basicDeletionInformation)
        {
            var localLogHeader = GetLocalLogHeader();

            if (patients.Any())
            {
                var patientCount = patients.Count;
                for (int index = 0; index < patientCount; index++)
                {
                    var patient = patients[index];
                    // A patient is skipped, not waited for, if the exclusive lock on its Guid
                    // cannot be acquired; the patient stays in the query result and is retried on
                    // a later run.
                    if (this.LockManager.AcquireLocks(
                            new List<ILockInfo>()
                                {
                                    this.LockManager.CreateLockInfo(patient.Guid, LockLevel.ReadWrite)
                                }))
                    {
                        try
                        {
                            this.DocumentEraserLogger.Info(
                                $"{localLogHeader} - The media of the patient with Id '{patient.Key}' and" +
                                $" Guid '{patient.Guid}' is going to be deleted.");

                            // A per-patient copy of the shared settings is made, with the patient
                            // set and DeletePatient switched to true.
                            var currentDeletionInformation = new DocumentDeletionInformation(
                                basicDeletionInformation.PDataPath,
                                basicDeletionInformation.IsRescueExportEnabled,
                                basicDeletionInformation.RescueExportPath,
                                true,
                                patient,
                                basicDeletionInformation.DeletionDate);

                            // Media is removed first; the patient record and its sessions are
                            // removed only when every piece of media went, so a patient is never
                            // dropped while it still has media.
                            bool isMediaDeleted = mediaEraser.DeleteMedia(currentDeletionInformation);
                            this.DocumentEraserLogger.Info(LogLineSubgroupSeparator);
                            if (isMediaDeleted)
                            {
                                this.DocumentEraserLogger.Info(
                                    $"{localLogHeader} - The patient with Id '{patient.Key}' and" +
                                    $" Guid '{patient.Guid}' is going to be deleted.");

                                if (this.DeletePatient(currentDeletionInformation))
                                {
                                    this.DocumentEraserLogger.Info(
                                        $"{localLogHeader} - The patient with Id '{patient.Key}' and" +
                                        $" Guid '{patient.Guid}' has been deleted, successfully.");
                                }
                                else
                                {
                                    this.DocumentEraserLogger.Warn(
                                        $"{localLogHeader} - The patient with Id '{patient.Key}' and" +
                                        $" Guid '{patient.Guid}' could not be deleted.");
                                }
                            }
                            else
                            {
                                this.DocumentEraserLogger.Warn(
                                    $"{localLogHeader} - The patient with Id '{patient.Key}' and" +
                                    $" Guid '{patient.Guid}' could not be deleted," +
                                    " because not all related media could be deleted successfully.");
                            }
                        }
                        finally
                        {
                            // Lock release runs in finally, so an exception thrown during deletion
                            // still frees the patient lock before the exception ends the run.
                            this.LockManager.ReleaseLocks(
                                new List<ILockInfo>()
                                    {
                                        this.LockManager.CreateLockInfo(patient.Guid, LockLevel.None)
                                    });
                        }
                    }
                    else
                    {
                        this.DocumentEraserLogger.Warn(
                            $"{localLogHeader} - The patient with Id '{patient.Key}' and" +
                            $" Guid '{patient.Guid}' could not be deleted," +
                            " because the needed exclusive lock for the delete operation could not be acquired.");
                    }

                    // A separator is written only between patients, never after the last one.
                    if (index + 1 < patientCount)
                    {
                        this.DocumentEraserLogger.Info(LogLineSubgroupSeparator);
                    }
                }
            }
            else
            {
                this.DocumentEraserLogger.Info(
                    $"{localLogHeader} - No matching patients found for deletion.");
            }
        }

        /// <summary>
        /// Deletes the <see cref="DocumentDeletionInformation.Patient"/> defined in the given 
        /// <paramref name="deletionInformation"/>.
        /// </summary>
        /// <param name="deletionInformation">The <see cref="DocumentDeletionInformation"/> instance with the
        /// information which <see cref="PatientDto"/> to be deleted.</param>
        /// <returns>True in case of success, otherwise false.</returns>
        private bool DeletePatient(DocumentDeletionInformation deletionInformation)
        {
            // Order matters: sessions first, then findings, then orders, then the patient record
            // and folder. A failing step stops everything after it.
            bool isOperationSuccessful = this.DeleteSessions(deletionInformation);
            if (isOperationSuccessful)
            {
                isOperationSuccessful = this.DeleteFindings(deletionInformation.Patient, deletionInformation.PDataPath, true);
                if (isOperationSuccessful)
                {
                    isOperationSuccessful = this.DeleteOpenOrders(deletionInformation.Patient);
                    // The patient record is deleted only if all open orders were deleted.
                    if (isOperationSuccessful)
                    {
                        this.PatientManager.Delete(deletionInformation.Patient.Key);
                        this.DeleteDocumentItem(
                            deletionInformation.Patient,
                            deletionInformation.PDataPath,
                            deletionInformation.Patient.GetPatientPath(),
                            true,
                            false);
                    }
                }
            }

            return isOperationSuccessful;
        }

        /// <summary>
        /// Deletes all media sessions of the <see cref="DocumentDeletionInformation.Patient"/>
        /// defined in the given <paramref name="deletionInformation"/>.
        /// </summary>
        /// <param name="deletionInformation">The <see cref="DocumentDeletionInformation"/> instance containing all
        /// needed information about the sessions to be deleted.</param>
        /// <returns>True in case of success, otherwise false.</returns>
        private bool DeleteSessions(DocumentDeletionInformation deletionInformation)
        {
            var localLogHeader = GetLocalLogHeader();

            // Only the first page of sessions is fetched, so a patient with more than
            // DEFAULT_PAGE_SIZE sessions keeps the rest after this call.
            var sessions = this.MediaSessionManager.GetAllByPatientGuid(deletionInformation.Patient.Guid, 0, DEFAULT_PAGE_SIZE, true);

            IList<Guid> lockedGuids;
            IList<ILockInfo> resultLocks;
            // All session locks are taken together; if any one is unavailable, no session is
            // touched and the method returns false.
            bool areLocksAvailable = this.LockManager.ConditionallyAcquireOrEscalateLocks(
                sessions.Select(session => session.Guid).Distinct().ToDictionary(
                    guid => guid,
                    guid => LockLevel.ReadWrite),
                out lockedGuids,
                out resultLocks);

            if (areLocksAvailable)
            {
                try
                {
                    // The return value is discarded, so this call is made only for its side effect
                    // before metadata is deleted.
                    this.NamespaceRepository.GetNamespaceFor("OWS.Internal.MediaSessionPersistence");
                    // Null entries are skipped here, but the lock request and the failure message
                    // above read Guid from every entry.
                    foreach (var session in sessions.Where(session => session != null))
                    {
                        // Children go before parents: workspaces and their frames are removed
                        // before the session's own metadata and record.
                        this.DeleteWorkspacesOfSession(session, deletionInformation);

                        foreach (var deletedMetadataFilePath in this.NamespaceRepository.DeleteMetadata(session.Guid, deletionInformation.PDataPath))
                        {
                            this.DocumentEraserLogger.Info(
                                $"{localLogHeader} - Removed metadata file '{ReplaceNullOrWhiteSpaceWithReplacementText(deletedMetadataFilePath)}'" +
                                $" for session with Id '{session.Key}' and Guid '{session.Guid}'" +
                                $" of patient with Id '{deletionInformation.Patient.Key}' and Guid '{deletionInformation.Patient.Guid}'.");
                        }

                        this.DocumentEraserLogger.Info(
                            $"{localLogHeader} - Delete Session - Id: {session.Key}, Guid: {session.Guid}" +
                            $" Erase Date: {ReplaceNullOrWhiteSpaceWithReplacementText(session.DeletionDate?.ToString(CultureInfo.InvariantCulture))}," +
                            $" PreviewFilePath: {ReplaceNullOrWhiteSpaceWithReplacementText(session.PreviewFile)}," +
                            $" Patient Id: {deletionInformation.Patient.Key}, Patient Guid: {deletionInformation.Patient.Guid}");
                        this.DeleteDocumentItem(deletionInformation.Patient, deletionInformation.PDataPath, session.PreviewFile, false, false);
                        // The record is deleted after the preview file, so a failed file delete
                        // leaves the record in place to be found again.
                        this.MediaSessionManager.Delete(session.Key);
                        this.DocumentEraserLogger.Info(LogLineSubgroupSeparator);
                    }
                }
                finally
                {
                    // Runs in finally so locks are reduced or released even when deleting a
                    // session throws.
                    this.LockManager.ReduceOrReleaseLocks(lockedGuids, resultLocks);
                }
            }
            else
            {
                this.DocumentEraserLogger.Info(
                    $"{localLogHeader} - At least one session of the patient with" +
                    $" Id '{deletionInformation.Patient.Key}' and Guid '{deletionInformation.Patient.Guid}'" +
                    " could not be deleted, due to a failing lock acquisition operation for an exclusive lock." +
                    (" The concerned sessions have the following"
                    + " Guids: " + string.Join(", ", sessions.Select(session => $"'{session.Guid}'"))) + ".");
            }

            return areLocksAvailable;
        }

        /// <summary>
        /// Deletes the <see cref="MediaWorkspaceDto"/>s that are referenced by
        /// the given <paramref name="session"/>.
        /// </summary>
        /// <param name="session">The <see cref="MediaSessionDto"/> whose workspaces shall be deleted.</param>
        /// <param name="deletionInformation">The <see cref="DocumentDeletionInformation"/> which contains some
        /// deletion relevant information that shall be used to re-sync the delete time
        /// of media in case of a deleting patient.</param>
        private void DeleteWorkspacesOfSession(MediaSessionDto session, DocumentDeletionInformation deletionInformation)
        {
            var localLogHeader = GetLocalLogHeader();

            // Within a workspace, frames are deleted first, then the workspace metadata, then the
            // workspace record.
            foreach (MediaWorkspaceDto workspace in session.MediaWorkspaceDtos)
            {
                this.DeleteFramesOfWorkspace(workspace, deletionInformation);

                foreach (var deletedMetadataFilePath in this.NamespaceRepository.DeleteMetadata(workspace.Guid, deletionInformation.PDataPath))
                {
                    this.DocumentEraserLogger.Info(
                        $"{localLogHeader} - Removed metadata file '{ReplaceNullOrWhiteSpaceWithReplacementText(deletedMetadataFilePath)}'" +
                        $" for workspace with Id '{workspace.Key}' and Guid '{workspace.Guid}'" +
                        $" of session with Id '{session.Key}' and Guid '{session.Guid}'.");
                }

                this.MediaWorkspaceManager.Delete(workspace.Key);
            }
        }

        /// <summary>
        /// Deletes the <see cref="MediaFrameDto"/>s that are referenced by the
        /// given <paramref name="workspace"/>.
        /// </summary>
        /// <param name="workspace">The <see cref="MediaWorkspaceDto"/> whose frames shall be deleted.</param>
        /// <param name="deletionInformation">The <see cref="DocumentDeletionInformation"/> which contains some
        /// deletion relevant information that shall be used to re-sync the delete time
        /// of media in case of a deleting patient.</param>
        private void DeleteFramesOfWorkspace(MediaWorkspaceDto workspace, DocumentDeletionInformation deletionInformation)
        {
            var localLogHeader = GetLocalLogHeader();

            foreach (var mediaFrame in workspace.MediaFrameDtos)
            {
                foreach (var deletedMetadataFilePath in this.NamespaceRepository.DeleteMetadata(mediaFrame.Guid, deletionInformation.PDataPath))
                {
                    this.DocumentEraserLogger.Info(
                        $"{localLogHeader} - Removed metadata file '{ReplaceNullOrWhiteSpaceWithReplacementText(deletedMetadataFilePath)}'" +
                        $" for frame with Id '{mediaFrame.Key}' and Guid '{mediaFrame.Guid}'" +
                        $" of workspace with Id '{workspace.Key}' and Guid '{workspace.Guid}'.");
                }

                this.MediaFrameManager.Delete(mediaFrame.Key);
            }
        }

        /// <summary>
        /// Deletes opened orders of a given <paramref name="patient"/>.
        /// </summary>
        /// <param name="patient">The patient whose orders will be deleted.</param>
        /// <returns>Returns true in case of success, otherwise false.</returns>
        private bool DeleteOpenOrders(DtoStandardBase patient)
        {
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(OrderDto.PatientId), patient.Key, QueryOperator.Equal);
            // Page size 0 is passed through as given; how it is treated depends on SearchOrders.
            var orders = this.OrderManager.SearchOrders(query, 0, 0, true);
            return this.DeleteOrders(patient, orders);
        }

        /// <summary>
        /// Logs a message about the patient that has have been deleted successfully
        /// and publishes a notification about the deletion of the patient.
        /// </summary>
        /// <param name="deletedPatient">The <see cref="PatientDto"/> instance related with the deletion.</param>
        private void TraceAndNotifyPatientDeleted(PatientDto deletedPatient)
        {
            var localLogHeader = GetLocalLogHeader();
            var logMessage = $"{localLogHeader} - The patient with Id '{deletedPatient.Key}' and" +
                             $" Guid '{deletedPatient.Guid}' has been permanently deleted.";
            this.Logger.Info(logMessage);
            this.DocumentEraserLogger.Info(logMessage);
            // Informs other services with an Erase action; it is called only for patients
            // confirmed gone by the second query.
            this.NotificationSender.Inform(new PatientNotification(deletedPatient, NotificationAction.Erase));
        }
    }
}
