/*
 * Controls timed or on-demand deletion of raw data and its related documents as an abstract base
 * that each concrete eraser extends with its own Erase. Construction loads the persisted eraser
 * settings, or builds and saves defaults, and both RunNow and GetJobs turn settings into EraserJob
 * instances that call back into this eraser. Subclasses get helpers to validate the PDATA and
 * backup folders, compute the deletion cutoff, delete files or folders, and delete findings and
 * orders while holding read-write locks on them. Services are created lazily from a factory map
 * shared under one lock, and each factory is dropped once it has produced an instance.
 */
#region Usings

using System.Collections.Generic;

using VelnoLin.Services.ReadWriteLockService.Contracts;

using Evvovik.Sidexis.Services.Common.Contracts;

#endregion

#region Project Usings

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Xml.Serialization;

using VelnoLin.Tools;
using VelnoLin.Fundamentals.Logging.Contracts;

using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;

using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;

using System.Runtime.CompilerServices;

using VelnoLin.Services.NotificationService.Contracts;

using Evvovik.MediaStorage;

#endregion

namespace Evvovik.MediaEraser.ServerModule
{
   /// <summary>
   /// Represents an eraser controlling the deletion raw data with its additional documents.
   /// </summary>
   internal abstract class Eraser : IEraser, IEraserSchedulerJobFactory
   {
      #region ─── Constants ──────────────────────────────────────────────────────

      /// <summary>
      /// Logger name used for document-level deletion messages, kept apart from the per-type Logger
      /// created in the constructor.
      /// </summary>
      protected const string DEFAULT_NAME_OF_DOCUMENT_ERASER_LOG_IDENTIFIER = "DocumentEraser";

      /// <summary>
      /// Passed as page size with offset 0 to the finding queries, so one DeleteFindings call
      /// handles at most this many findings.
      /// </summary>
      protected const int DEFAULT_PAGE_SIZE = 100000;

      /// <summary>
      /// Label used only in IsPathValid log messages.
      /// </summary>
      protected const string DEFAULT_BACKUP_PATH_NAME = "Backup Path";

      protected const string DEFAULT_PDATA_PATH_NAME = "PDATA path";

      private const string LOG_META_TEXT_FILE = "file";

      private const string LOG_META_TEXT_DIRECTORY = "directory";

      /// <summary>
      /// Written into log lines in place of values that are null, empty or whitespace.
      /// </summary>
      private const string EMPTY_STRING_REPLACEMENT_TEXT = "<none>";

      private const char DEFAULT_LOG_LINE_MAIN_SEPARATOR = '=';

      private const char DEFAULT_LOG_LINE_SUBGROUP_SEPARATOR = '-';

      private const int DEFAULT_LOG_LINE_SEPARATOR_LENGTH = 80;

      /// <summary>
      /// Default period for newly built category settings, and the fallback when
      /// TransformCategoryDatagramToEraseParameters gets a null category.
      /// </summary>
      private const int DEFAULT_EFFECTIVE_PERIOD_IN_DAYS = 30;

      /// <summary>
      /// Fallback retention used by EnsureValidParameters when no parameters are given; it differs
      /// from the 30-day category default.
      /// </summary>
      private const int DEFAULT_EFFECTIVE_RETENTION_PERIOD_IN_DAYS = 180;

      private const string DEFAULT_LOCAL_LOG_HEADER_FORMAT = "{0}.{1}";

      #endregion

      #region ─── Data ───────────────────────────────────────────────────────────

      /// <summary>
      /// Read again on every IsBackupEnabled, BackupPath and GetJobs access, so those see current
      /// activation settings.
      /// </summary>
      private readonly IRawDataEraserService _rawDataEraser;

      /// <summary>
      /// Maps each lazily created service interface to its factory; entries are removed once they
      /// yield an instance and the map becomes null when empty. Guarded by _factoryLock.
      /// </summary>
      private Dictionary<Type, Func<object>> _factoryMap;

      /// <summary>
      /// Cache fields filled on first use by the matching property through CreateServiceInstance.
      /// </summary>
      private ILockManager _lockManager;

      private INotificationSender _notificationSender;

      private IMediaShare _mediaShare;

      private INamespaceRepository _namespaceRepository;

      private IPatientDataService _patientManager;

      private IFindingDataService _findingManager;

      private IOrderDataService _orderManager;

      private IMediaFrameDataService _mediaFrameManager;

      /// <summary>
      /// Serializes all reads and writes of _factoryMap and the lazy service creation.
      /// </summary>
      private readonly object _factoryLock = new object();

      #endregion

      #region ─── Properties ─────────────────────────────────────────────────────

      // ReSharper disable once MemberInitializerValueIgnored
      protected string LogLineMainSeparator { get; } = new string(DEFAULT_LOG_LINE_MAIN_SEPARATOR, DEFAULT_LOG_LINE_SEPARATOR_LENGTH);

      // ReSharper disable once MemberInitializerValueIgnored
      protected string LogLineSubgroupSeparator { get; } = new string(DEFAULT_LOG_LINE_SUBGROUP_SEPARATOR, DEFAULT_LOG_LINE_SEPARATOR_LENGTH);

      /// <summary>
      /// Inserted into the path validation warnings so the log names the job that could not run.
      /// </summary>
      protected string EraserJobDescription { get; }

      protected ILogger Logger { get; }

      protected ILogger DocumentEraserLogger { get; }

      protected RescueExport RescueExport { get; }

      protected IRawDataEraserScheduler Scheduler { get; }

      // ReSharper disable once PropertyCanBeMadeInitOnly.Local
      protected EraserConfigurationStore Configuration { get; }

      /// <summary>
      /// Falls back to the datagram defaults when no activation settings exist.
      /// </summary>
      protected bool IsBackupEnabled => _rawDataEraser.GetCurrentSettings().ActivationSettings?.IsBackupEnabled ?? ActivationSettingsDatagram.DefaultIsBackupEnabled;

      protected string BackupPath => _rawDataEraser.GetCurrentSettings().ActivationSettings?.BackupPath ?? ActivationSettingsDatagram.DefaultBackupPath;

      /// <summary>
      /// Set in the constructor and replaced by UpdateSettings or InitializeSettings.
      /// </summary>
      protected EraserDatagram Settings { get; set; }

      /// <summary>
      /// Lazy service getter: the null check outside the lock is the fast path, and
      /// CreateServiceInstance checks again under the lock. If the factory yields null, the field
      /// stays null and the factory is kept, so the next access tries again.
      /// </summary>
      protected ILockManager LockManager
      {
         get
         {
            if (_lockManager != null)
            {
               return _lockManager;
            }
            CreateServiceInstance(ref _lockManager);
            return _lockManager;
         }
      }

      /// <summary>
      /// Same lazy creation pattern as LockManager.
      /// </summary>
      protected INotificationSender NotificationSender
      {
         get
         {
            if (_notificationSender != null)
            {
               return _notificationSender;
            }
            CreateServiceInstance(ref _notificationSender);
            return _notificationSender;
         }
      }

      /// <summary>
      /// Same lazy creation pattern; its UncPath is the PDATA root used by
      /// CheckAndGetJobDirectories.
      /// </summary>
      protected IMediaShare MediaShare
      {
         get
         {
            if (_mediaShare != null)
            {
               return _mediaShare;
            }
            CreateServiceInstance(ref _mediaShare);
            return _mediaShare;
         }
      }

      /// <summary>
      /// Same lazy creation pattern; used to reach the diagnosis metadata namespace.
      /// </summary>
      protected INamespaceRepository NamespaceRepository
      {
         get
         {
            if (_namespaceRepository != null)
            {
               return _namespaceRepository;
            }
            CreateServiceInstance(ref _namespaceRepository);
            return _namespaceRepository;
         }
      }

      /// <summary>
      /// Same lazy creation pattern as LockManager.
      /// </summary>
      protected IPatientDataService PatientManager
      {
         get
         {
            if (_patientManager != null)
            {
               return _patientManager;
            }
            CreateServiceInstance(ref _patientManager);
            return _patientManager;
         }
      }

      /// <summary>
      /// Same lazy creation pattern; used for finding queries and deletions.
      /// </summary>
      protected IFindingDataService FindingManager
      {
         get
         {
            if (_findingManager != null)
            {
               return _findingManager;
            }
            CreateServiceInstance(ref _findingManager);
            return _findingManager;
         }
      }

      /// <summary>
      /// Same lazy creation pattern; used to delete orders.
      /// </summary>
      protected IOrderDataService OrderManager
      {
         get
         {
            if (_orderManager != null)
            {
               return _orderManager;
            }
            CreateServiceInstance(ref _orderManager);
            return _orderManager;
         }
      }

      /// <summary>
      /// Same lazy creation pattern as LockManager.
      /// </summary>
      protected IMediaFrameDataService MediaFrameManager
      {
         get
         {
            if (_mediaFrameManager != null)
            {
               return _mediaFrameManager;
            }
            CreateServiceInstance(ref _mediaFrameManager);
            return _mediaFrameManager;
         }
      }

      #endregion

      #region ─── Constructors ───────────────────────────────────────────────────

      /// <summary>
      /// Order matters: settings are loaded or initialized before the factory map exists, so any
      /// lazy service property read during that step returns null.
      /// </summary>
      protected Eraser(
         string eraserJobDescription,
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
         Func<IMediaFrameDataService> mediaFrameManagerFactory
      )
      {
         EraserJobDescription = eraserJobDescription;

         // GetType yields the concrete subclass, so the logger and configuration store are
         // specific to each eraser type.
         var callingType = GetType();
         Logger = loggerService.GetLogger(callingType);
         DocumentEraserLogger = loggerService.GetLogger(DEFAULT_NAME_OF_DOCUMENT_ERASER_LOG_IDENTIFIER);

         RescueExport = rescueExport;
         Scheduler = scheduler;
         _rawDataEraser = rawDataEraser;

         // The configuration store is located relative to the directory of the running assembly.
         var assemblyDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         Configuration = EraserDefinitions.GetConfiguration(callingType, assemblyDirectoryPath);

         Settings = Configuration.Load();
         // A missing file or a settings object with an empty Guid is treated as uninitialized.
         // InitializeSettings saves the defaults itself, and the next line saves them once more.
         if (Settings is null || Settings.Guid == Guid.Empty)
         {
            Settings = InitializeSettings();
            Configuration.Save(Settings);
         }

         _factoryMap = new Dictionary<Type, Func<object>>
                       {
                          {typeof(ILockManager), lockManagerFactory},
                          {typeof(INotificationSender), notificationSenderFactory},
                          {typeof(IMediaShare), mediaShareFactory},
                          {typeof(INamespaceRepository), namespaceRepositoryFactory},
                          {typeof(IPatientDataService), patientManagerFactory},
                          {typeof(IFindingDataService), findingManagerFactory},
                          {typeof(IOrderDataService), orderManagerFactory},
                          {typeof(IMediaFrameDataService), mediaFrameManagerFactory}
                       };
      }
      #endregion

      #region ─── Methods ────────────────────────────────────────────────────────

      /// <summary>
      /// Implemented by each concrete eraser to perform the actual deletion for the given
      /// categories.
      /// </summary>
      public abstract void Erase(bool isBackupEnabled, string backupPath, IReadOnlyList<CategoryEraseParameters> parameters);

      /// <summary>
      /// Subclasses override this to report that they cannot write a backup.
      /// </summary>
      public virtual bool SupportsBackup()
      {
         return true;
      }

      /// <summary>
      /// Returns the current settings when they have a non-empty Guid; otherwise builds, saves and
      /// returns defaults.
      /// </summary>
      public virtual EraserDatagram GetSettings()
      {
         return InitializeSettings();
      }

      /// <summary>
      /// Runs one category immediately: it stops with a warning unless the category is enabled and
      /// its Guid matches this eraser's category id, then hands a single-category job to the
      /// scheduler.
      /// </summary>
      public virtual void RunNow(
         bool isBackupEnabled,
         string backupPath,
         RawDataCategoryDatagram rawDataEraserConfiguration
      )
      {
         var localLogHeader = GetLocalLogHeader(nameof(RunNow));

         if (rawDataEraserConfiguration.IsEnabled)
         {
            Logger.Info($"{localLogHeader} - Category with Guid '{rawDataEraserConfiguration.Guid}' is enabled.");
         }
         else
         {
            Logger.Warn($"{localLogHeader} - Category with Guid '{rawDataEraserConfiguration.Guid}' is not enabled. Deletion is not executed.");
            return;
         }

         if (rawDataEraserConfiguration.Guid != EraserDefinitions.GetEraserCategoryId(GetType()))
         {
            Logger.Warn($"{localLogHeader} - Eraser category Guid '{rawDataEraserConfiguration.Guid}' is invalid. Deletion is not executed.");
            return;
         }

         var eraseParametersSet = new List<CategoryEraseParameters>();
         // The category's EffectivePeriodInDays becomes the job's retention period, for example 30
         // days in the category gives a cutoff 30 days before the job's timestamp.
         var eraseParameters = new CategoryEraseParameters {Guid = rawDataEraserConfiguration.Guid, EffectiveRetentionPeriodInDays = rawDataEraserConfiguration.EffectivePeriodInDays};                  
         eraseParametersSet.Add(eraseParameters);

         var job = new EraserJob(this, isBackupEnabled, backupPath, eraseParametersSet);

         Scheduler.ExecuteJob(job);
      }

      /// <summary>
      /// Replaces the in-memory settings and persists them without validation. A null or empty-Guid
      /// value makes the next GetSettings rebuild defaults.
      /// </summary>
      public virtual void UpdateSettings(EraserDatagram settings)
      {
         Settings = settings;
         Configuration.Save(settings);
      }

      /// <summary>
      /// Returns an empty list unless the activation settings say the eraser should run now;
      /// otherwise returns one job that covers every configured category.
      /// </summary>
      public virtual List<IEraserJob> GetJobs()
      {
         var jobs = new List<IEraserJob>();

         var currentSettings = GetSettings();
         var activationSettings = _rawDataEraser.GetCurrentSettings().ActivationSettings;

         if (!activationSettings.ShouldActivateNow())
         {
            return jobs;
         }

         var job = new EraserJob(
            this,
            activationSettings?.IsBackupEnabled ?? ActivationSettingsDatagram.DefaultIsBackupEnabled,
            activationSettings?.BackupPath ?? ActivationSettingsDatagram.DefaultBackupPath,
            currentSettings.RawDataCategories.Select(TransformCategoryDatagramToEraseParameters).ToList()
         );

         jobs.Add(job);

         return jobs;
      }

      public virtual EraserDescription GetDescription()
      {
         return EraserDefinitions.GetEraserDescription(this);
      }

      /// <summary>
      /// Only the first data category of the description is used, and First throws if the
      /// description has none. New categories start enabled with the 30-day period.
      /// </summary>
      public virtual List<RawDataCategoryDatagram> GetDefaultSettings(EraserDescription description)
      {
         var dataCategoryDescription = description.DataCategories.First();
         var dataCategory = new RawDataCategoryDatagram
                            {
                              Title = dataCategoryDescription.Title,
                              Guid = dataCategoryDescription.Guid,
                              IsEnabled = true,
                              EffectivePeriodInDays = DEFAULT_EFFECTIVE_PERIOD_IN_DAYS,
                            };
         return new List<RawDataCategoryDatagram> { dataCategory };
      }

      /// <summary>
      /// Builds a "Class.Method" prefix: ("", "RunNow") gives "Eraser.RunNow", and ("X", null)
      /// gives just "X".
      /// </summary>
      protected static string GetLocalLogHeader(string className, string methodName)
      {
         if (string.IsNullOrWhiteSpace(className))
         {
            className = "Eraser";
         }

         return !string.IsNullOrWhiteSpace(methodName) ? $"{className}.{methodName}" : className;
      }

      /// <summary>
      /// Only the first parameter set is used. An empty sequence yields a new set with this
      /// eraser's category id and 180 days, and a null sequence makes FirstOrDefault throw.
      /// </summary>
      protected CategoryEraseParameters EnsureValidParameters(IEnumerable<CategoryEraseParameters> parameters)
      {
         var categoryParameters = parameters.FirstOrDefault();
         if (categoryParameters is null)
         {
            categoryParameters = new CategoryEraseParameters();
            categoryParameters.Guid = EraserDefinitions.GetEraserCategoryId(GetType());
            categoryParameters.EffectiveRetentionPeriodInDays = DEFAULT_EFFECTIVE_RETENTION_PERIOD_IN_DAYS;
         }

         return categoryParameters;
      }

      protected string ReplaceNullOrWhiteSpaceWithReplacementText(string toCheck)
      {
         return !string.IsNullOrWhiteSpace(toCheck) ? toCheck : EMPTY_STRING_REPLACEMENT_TEXT;
      }

      /// <summary>
      /// Returns true only when the directory exists; otherwise logs a warning naming the path
      /// label and the job.
      /// </summary>
      protected bool IsPathValid(string path, string pathName, string jobDescription)
      {
         var localLogHeader = GetLocalLogHeader(nameof(IsPathValid));
         DocumentEraserLogger.Debug($"{localLogHeader} - {pathName} = {path}");

         if (Directory.Exists(path))
         {
            return true;
         }

         DocumentEraserLogger.Warn(
            $"{localLogHeader} - The {pathName} '{path}' does not exist. The " +
            $"{jobDescription} cannot be executed."
         );

         return false;
      }

      /// <summary>
      /// Deletes a file or directory given relative to pdataPath. An empty subPath counts as
      /// success because there is nothing to delete.
      /// </summary>
      protected bool DeleteDocumentItem(
         DtoStandardBase document,
         string pdataPath,
         string subPath,
         bool isDirectoryDeletion,
         bool recursive
      )
      {
         if (string.IsNullOrWhiteSpace(subPath))
         {
            return true;
         }

         bool isSuccessful;

         var localLogHeader = GetLocalLogHeader(nameof(DeleteDocumentItem));
         // Path.Combine returns subPath unchanged when it is rooted, so pdataPath is then ignored.
         var fullPath = Path.Combine(pdataPath, subPath);
         if (isDirectoryDeletion ? Directory.Exists(fullPath) : File.Exists(fullPath))
         {
            isSuccessful = PerformDocumentDeletion(document, fullPath, isDirectoryDeletion, recursive);
         }
         else
         {
            // A directory that is missing is retried as a non-recursive file deletion, so a
            // directory request succeeds when the path turns out to be a file. A missing file
            // returns false. When neither exists, the inner call logs a file warning and this call
            // then logs a directory warning.
            isSuccessful = isDirectoryDeletion;
            if (isDirectoryDeletion)
            {
               isSuccessful = DeleteDocumentItem(document, pdataPath, subPath, false, false);
            }

            if (!isSuccessful)
            {
               DocumentEraserLogger.Warn(
                  $"{localLogHeader} - Cannot delete {(isDirectoryDeletion ? LOG_META_TEXT_DIRECTORY : LOG_META_TEXT_FILE)}" +
                  $" '{fullPath}' for document with" +
                  $" Id '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.Key.ToString())}'" +
                  $" and Guid '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.Guid.ToString())}"  +
                  $" of type '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.GetType().FullName)}'" +
                  $" because {(isDirectoryDeletion ? LOG_META_TEXT_DIRECTORY : LOG_META_TEXT_FILE)}" +
                  $" does not exist or one does not have the needed permissions."
               );
            }
         }

         return isSuccessful;
      }

      /// <summary>
      /// The out paths are always assigned, even when validation fails. The rescue export folder is
      /// backupPath\RescueExport_ followed by the timestamp as yyyy-MM-ddTHHmmss.
      /// </summary>
      protected bool CheckAndGetJobDirectories(bool isBackupEnabled, string backupPath, DateTime timeStampToUse, out string pdataPath, out string rescueExportPath)
      {
         pdataPath = MediaShare.UncPath;
         rescueExportPath = $@"{backupPath}\RescueExport_{timeStampToUse.Year:D4}-{timeStampToUse.Month:D2}-{timeStampToUse.Day:D2}T{timeStampToUse.Hour:D2}{timeStampToUse.Minute:D2}{timeStampToUse.Second:D2}";

         // The backup path is checked first, so a missing backup folder is still logged when
         // backup is disabled, but it only blocks the job when backup is enabled.
         return IsPathValid(pdataPath, DEFAULT_PDATA_PATH_NAME, EraserJobDescription) &&
                (IsPathValid(backupPath, DEFAULT_BACKUP_PATH_NAME, EraserJobDescription) || !isBackupEnabled);
      }

      /// <summary>
      /// Cutoff equals timestamp minus retention days: with no parameters, 180 days earlier, and
      /// with a retention of 30, 30 days earlier.
      /// </summary>
      protected DateTime GetDeletionDate(IReadOnlyList<CategoryEraseParameters> parameters, DateTime timeStampToUse)
      {
         var timespanWhichHasToBeTakenIntoAccount = TimeSpan.FromDays(EnsureValidParameters(parameters).EffectiveRetentionPeriodInDays);
         return timeStampToUse - timespanWhichHasToBeTakenIntoAccount;
      }

      /// <summary>
      /// Finds findings by patient key when patient-based deletion applies, otherwise by media key.
      /// No findings counts as success; otherwise the result comes from the locked deletion.
      /// </summary>
      protected bool DeleteFindings(DtoStandardBase baseDto, string pdataPath, bool applyPatientBasedDeletion)
      {
         var localLogHeader = GetLocalLogHeader(nameof(DeleteFindings));

         var associatedFindings = applyPatientBasedDeletion
            ? FindingManager.GetAllFindingsByPatientId(baseDto.Key, DEFAULT_PAGE_SIZE, 0, true)
            : FindingManager.GetAllFindingsByMediaId(baseDto.Key, DEFAULT_PAGE_SIZE, 0, true);

         if (associatedFindings.Any())
         {
            return DeleteRelatedDocuments(baseDto, pdataPath, associatedFindings, true);
         }

         DocumentEraserLogger.Info(
            $"{localLogHeader} - No matching findings found for document with" +
            $" Id '{baseDto.Key}' and Guid '{baseDto.Guid}' of type '{baseDto.GetType().FullName}'."
         );
         return true;
      }

      /// <summary>
      /// A null or empty list succeeds without taking locks. Orders have no files here, so an empty
      /// PDATA path is passed.
      /// </summary>
      protected bool DeleteOrders(DtoStandardBase baseDto, IList<OrderDto> orders)
      {
         return orders is null || !orders.Any() || DeleteRelatedDocuments(baseDto, string.Empty, orders, false);
      }

      /// <summary>
      /// Returns existing settings when they carry a Guid; otherwise builds them from the eraser
      /// description and default categories, saves them and stores them in Settings.
      /// </summary>
      protected EraserDatagram InitializeSettings()
      {
         if (Settings != null && Settings.Guid != Guid.Empty)
         {
            return Settings;
         }

         var eraserDescription = GetDescription();
         var eraserSettings = new EraserDatagram
                                 {
                                    Guid = eraserDescription.Guid,
                                    Title = eraserDescription.Title,
                                    RawDataCategories = GetDefaultSettings(eraserDescription)
                                 };
         Configuration.Save(eraserSettings);

         Settings = eraserSettings;
         return Settings;
      }

      /// <summary>
      /// Registers or replaces a factory and recreates the map if every earlier factory was already
      /// used. It only matters for services whose cached field is still null, because properties
      /// never consult the map once an instance exists.
      /// </summary>
      protected void AddOrOverwriteServiceFactory<T>(Func<T> factory) where T : class
      {
         lock (_factoryLock)
         {
            if (_factoryMap is null)
            {
               _factoryMap = new Dictionary<Type, Func<object>>
                             {
                               {typeof(T), factory}
                             };
            }
            else
            {
               _factoryMap[typeof(T)] = factory;
            }
         }
      }

      /// <summary>
      /// Fills service from its registered factory under the lock. It does nothing when service is
      /// already set or no factories remain.
      /// </summary>
      protected void CreateServiceInstance<T>(ref T service) where T : class
      {
         lock (_factoryLock)
         {
            if (service != null)
            {
               return;
            }

            if (_factoryMap is null)
            {
               return;
            }

            if (_factoryMap.TryGetValue(typeof(T), out var factory))
            {
               // A null factory or a result that is not a T leaves service null and keeps the
               // entry, so a later call can try again.
               service = factory?.Invoke() as T;
            }

            if (service != null)
            {
               _factoryMap.Remove(typeof(T));
            }
            // An empty map is set to null, which makes later calls return early.
            if (!_factoryMap.Any())
            {
               _factoryMap = null;
            }
         }
      }

      /// <summary>
      /// A null category maps to 30 days and Guid.Empty.
      /// </summary>
      private static CategoryEraseParameters TransformCategoryDatagramToEraseParameters(RawDataCategoryDatagram rawDataCategory)
      {
         var resultEraserParameters = new CategoryEraseParameters();
         resultEraserParameters.EffectiveRetentionPeriodInDays = rawDataCategory?.EffectivePeriodInDays ?? DEFAULT_EFFECTIVE_PERIOD_IN_DAYS;
         resultEraserParameters.Guid = rawDataCategory?.Guid ?? Guid.Empty;
         return resultEraserParameters;
      }

      // ReSharper disable once UnusedParameter.Local
      private static string GetLocalLogHeader([CallerMemberName] string methodName = null)
      {
         return GetLocalLogHeader(nameof(Eraser), methodName);
      }

      /// <summary>
      /// Expects the caller to hold ReadWrite locks on findingsToRelease. For each finding it
      /// removes diagnosis metadata, deletes the image file and deletes the record. The finally
      /// block releases every lock even if an exception ends the loop, and the exception still
      /// propagates.
      /// </summary>
      private void ExecuteDeletionOfFindings(
         DtoStandardBase baseDto,
         string pdataPath,
         IEnumerable<FindingDto> findings,
         IEnumerable<Guid> findingsToRelease
      )
      {
         try
         {
            var localLogHeader = GetLocalLogHeader(nameof(ExecuteDeletionOfFindings));

            // The namespace is resolved once before the loop and reused for every finding.
            var diagnosisNamespace =
               NamespaceRepository.GetNamespaceFor("OWS.Internal.Diagnosis");

            foreach (var finding in findings)
            {
               var deletedFiles = diagnosisNamespace.DeleteMetadataFor(finding.Guid, typeof(IFindingModel),
                  typeof(ViewFocusStateMetaData));

               foreach (var file in deletedFiles)
               {
                  DocumentEraserLogger.Info(
                     $"{localLogHeader} - Removed metadata file '{file}' for finding with Id '{finding.Key}' and Guid '{finding.Guid}'" +
                     $" of document with Id '{baseDto.Key}' and Guid '{baseDto.Guid}' of type '{baseDto.GetType().FullName}'."
                  );
               }

               DocumentEraserLogger.Debug(
                  $"{localLogHeader} - Erase finding - Id: {finding.Key}, Guid: {finding.Guid}," +
                  $" File Path: {ReplaceNullOrWhiteSpaceWithReplacementText(finding.ImageFilePath)}," +
                  $" Erase Date: {ReplaceNullOrWhiteSpaceWithReplacementText(finding.DeletionDate?.ToString(CultureInfo.InvariantCulture))}"
               );

               // The file result is not checked, so the finding record is deleted even when its
               // image file is missing.
               DeleteDocumentItem(finding, pdataPath, finding.ImageFilePath, false, false);

               FindingManager.Delete(finding.Key);

               DocumentEraserLogger.Info(
                  $"{localLogHeader} - Deleted document with Id '{finding.Key}' and Guid '{finding.Guid}'" +
                  $" of type '{finding.GetType().FullName}' for document with" +
                  $" Id '{baseDto.Key}' and Guid '{baseDto.Guid}' of type '{baseDto.GetType().FullName}'."
               );
            }
         }
         finally
         {
            LockManager.ReleaseLocks(LockManager.CreateLockInfos(findingsToRelease.ToDictionary(guid => guid, guid => LockLevel.None)));
         }
      }

      /// <summary>
      /// Same contract as ExecuteDeletionOfFindings: deletes each order record, then always
      /// releases the given locks.
      /// </summary>
      private void ExecuteDeletionOfOrders(DtoStandardBase baseDto, IEnumerable<OrderDto> orders, IEnumerable<Guid> ordersToRelease)
      {
         try
         {
            var localLogHeader = GetLocalLogHeader(nameof(ExecuteDeletionOfOrders));
            foreach (var order in orders)
            {
               OrderManager.Delete(order.Key);

               DocumentEraserLogger.Info(
                  $"{localLogHeader} - Deleted document with Id '{order.Key}' and Guid '{order.Guid}'" +
                  $" of type '{order.GetType().FullName}' for document with" +
                  $" Id '{baseDto.Key}' and Guid '{baseDto.Guid}' of type '{baseDto.GetType().FullName}'."
               );
            }
         }
         finally
         {
            LockManager.ReleaseLocks(LockManager.CreateLockInfos(ordersToRelease.ToDictionary(guid => guid, guid => LockLevel.None)));
         }
      }

      /// <summary>
      /// Undoes a partial lock acquisition. Locks that the result shows as held at a sufficient
      /// level are released, and the rest are listed in a warning. For example, if A and B were
      /// requested as ReadWrite and only A was granted, A is released and B is reported.
      /// </summary>
      private void CleanUpOnLockFail(DtoStandardBase baseDto, Type typeOfConcern, IEnumerable<ILockInfo> locksToCleanUp,
         IEnumerable<ILockInfo> resultingLocks)
      {
         // Find instance guids in the result, on which the current process it-self holds the lock.
         var heldResultingLockInfos = resultingLocks.GroupBy(lockInfo => lockInfo.InstanceId)
            .Select(instanceGroup => new {instanceGroup, maxLevel = instanceGroup.Max(lockInfo => lockInfo.Level)})
            .Select(a => a.instanceGroup.First(lockInfo => lockInfo.Level == a.maxLevel)).ToList();

         var localLogHeader = GetLocalLogHeader(nameof(CleanUpOnLockFail));

         var releasableLockInfos = new List<ILockInfo>();
         var unreleasableLockInfos = new List<ILockInfo>();
         foreach (var lockToCleanUp in locksToCleanUp)
         {
            var heldResultingLockInfo =
               heldResultingLockInfos.FirstOrDefault(lockInfo => lockInfo.InstanceId == lockToCleanUp.InstanceId);
            if (heldResultingLockInfo != null && LockManager.IsAcquisitionSuccessful(lockToCleanUp, heldResultingLockInfo))
            {
               releasableLockInfos.Add(LockManager.CreateLockInfo(lockToCleanUp.InstanceId, LockLevel.None));
            }
            else
            {
               unreleasableLockInfos.Add(lockToCleanUp);
            }
         }
         
         LockManager.ReleaseLocks(releasableLockInfos);

         DocumentEraserLogger.Warn(
            $"{localLogHeader} - For some documents of type {typeOfConcern.FullName} found for document with" +
            $" Id '{baseDto.Key}' and Guid '{baseDto.Guid}' of type '{baseDto.GetType().FullName}'" +
            $" the lock acquistion operation failed, and hence, the related" +
            $" documents of type {typeOfConcern.FullName} cannot and are not deleted." +
            $" The concerned documents of type {typeOfConcern.FullName} are: {string.Join(", ", unreleasableLockInfos.Select(lockInfo => $"'{lockInfo.InstanceId}'"))}."
         );
      }

      /// <summary>
      /// Lock requests cover distinct, non-empty Guids only. DTOs with an empty Guid are not locked
      /// but are still passed on for deletion. Returns false without deleting anything when
      /// acquisition fails.
      /// </summary>
      private bool DeleteRelatedDocuments<T>(DtoStandardBase baseDto, string pdataPath, IList<T> relatedDtos,
         bool deleteFindings) where T : DtoStandardBase
      {
         var lockRequests = relatedDtos.Select(relatedDto => relatedDto.Guid).Where(guid => guid != Guid.Empty)
            .Distinct().ToDictionary(guid => guid, guid => LockLevel.ReadWrite);

         var lockInfos = LockManager.CreateLockInfos(lockRequests);

         if (LockManager.AcquireLocks(lockInfos, out var heldLocks))
         {
            if (deleteFindings)
            {
               // OfType filters by the flag's type, so the flag must match T; otherwise nothing is
               // deleted yet true is returned.
               ExecuteDeletionOfFindings(baseDto, pdataPath, relatedDtos.OfType<FindingDto>(), lockRequests.Keys);
            }
            else
            {
               ExecuteDeletionOfOrders(baseDto, relatedDtos.OfType<OrderDto>(), lockRequests.Keys);
            }
            return true;
         }

         CleanUpOnLockFail(baseDto, typeof(T), lockInfos, heldLocks);
         return false;
      }

      /// <summary>
      /// Any exception from the file system, such as deleting a non-empty directory
      /// non-recursively, is logged to both loggers and turned into false.
      /// </summary>
      private bool PerformDocumentDeletion(DtoStandardBase document, string fullPath, bool isDirectoryDeletion,
         bool recursive)
      {
         var localLogHeader = GetLocalLogHeader(nameof(PerformDocumentDeletion));
         try
         {
            if (isDirectoryDeletion)
            {
               Directory.Delete(fullPath, recursive);
            }
            else
            {
               File.Delete(fullPath);
            }
            DocumentEraserLogger.Info(
               $"{localLogHeader} - Deleted {(isDirectoryDeletion ? LOG_META_TEXT_DIRECTORY : LOG_META_TEXT_FILE)}" +
               $" '{fullPath}' for document with" +
               $" Id '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.Key.ToString())}'" +
               $" and Guid '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.Guid.ToString())}'" +
               $" of type '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.GetType().FullName)}'."
            );

            return true;
         }
         catch (Exception exception)
         {
            var errorMessage =
               $"{localLogHeader} - Cannot delete {(isDirectoryDeletion ? LOG_META_TEXT_DIRECTORY : LOG_META_TEXT_FILE)}" +
               $" '{fullPath}' for document with" +
               $" Id '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.Key.ToString())}'" +
               $" and Guid '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.Guid.ToString())}'" +
               $" of type '{ReplaceNullOrWhiteSpaceWithReplacementText(document?.GetType().FullName)}'.";
            Logger.Error(errorMessage, exception);
            DocumentEraserLogger.Error($"{errorMessage} {exception.Message}");
            return false;
         }
      }

      #endregion
   }
}
