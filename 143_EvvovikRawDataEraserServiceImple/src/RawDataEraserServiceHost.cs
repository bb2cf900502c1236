using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Api.RawDataEraser.V3;
using Evvovik.RawDataEraser.ServiceImplementation.Internal.V2;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Services.Common.Contracts;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
    /// <summary>
    /// The raw data eraser service of the server. It keeps the eraser overview (the activation
    /// settings and the data categories of every eraser plug-in) in the configuration store next to
    /// this assembly, hands scheduled and immediate erase runs of the plug-ins to the scheduler and
    /// checks and creates the backup directory.
    /// </summary>
    public class RawDataEraserServiceHost : IRawDataEraserService, IEraserSchedulerJobFactory
    {
        /// <summary>
        /// The host a scheduler already asks for jobs; service instances are created per call, but
        /// only one of them is registered with each scheduler.
        /// </summary>
        private static readonly ConditionalWeakTable<IRawDataEraserScheduler, RawDataEraserServiceHost> RegisteredJobFactories =
            new ConditionalWeakTable<IRawDataEraserScheduler, RawDataEraserServiceHost>();

        private readonly IOwsContainer _container;
        private readonly IRawDataEraserScheduler _scheduler;
        private readonly ILogger _logger;
        private readonly RawDataEraserConfigurationStore _configurationStore;

        public RawDataEraserServiceHost(IOwsContainer container, IRawDataEraserScheduler scheduler, ILoggerService loggerService)
        {
            _container = container;
            _scheduler = scheduler;
            _logger = loggerService.GetLogger(GetType());

            var basePath = Path.GetDirectoryName(typeof(RawDataEraserServiceHost).Assembly.Location);
            _configurationStore = new RawDataEraserConfigurationStore(basePath, _logger);

            lock (RegisteredJobFactories)
            {
                if (!RegisteredJobFactories.TryGetValue(scheduler, out _))
                {
                    RegisteredJobFactories.Add(scheduler, this);
                    scheduler.RegisterJobFactory(this);
                }
            }
        }

        #region IRawDataEraserService

        /// <summary>
        /// The stored overview, completed with the erasers and categories of plug-ins that have no
        /// stored settings yet (enabled, with the category's default retention period). Only erasers
        /// of present plug-ins are listed.
        /// </summary>
        public EraserOverviewDatagram GetCurrentSettings()
        {
            return GetCurrentSettings(GetErasers());
        }

        public void UpdateSettings(EraserOverviewDatagram eraserOverviewDatagram)
        {
            if (eraserOverviewDatagram == null)
                throw new ArgumentNullException(nameof(eraserOverviewDatagram));

            if (eraserOverviewDatagram.ActivationSettings == null)
                eraserOverviewDatagram.ActivationSettings = new ActivationSettingsDatagram();
            if (eraserOverviewDatagram.EraserSettings == null)
                eraserOverviewDatagram.EraserSettings = new List<EraserDatagram>();

            _configurationStore.Overwrite(eraserOverviewDatagram);
        }

        /// <summary>
        /// Queues one erase run of the given category with the plug-in that describes it. A disabled
        /// category or one no plug-in knows is not run.
        /// </summary>
        public void RunNow(RawDataCategoryDatagram rawDataEraserConfiguration)
        {
            if (rawDataEraserConfiguration == null)
                throw new ArgumentNullException(nameof(rawDataEraserConfiguration));

            if (!rawDataEraserConfiguration.IsEnabled)
            {
                _logger.Warn($"RawDataEraserServiceHost.RunNow - Category with Guid '{rawDataEraserConfiguration.Guid}' is not enabled. Deletion is not executed.");
                return;
            }

            var eraser = GetErasers().FirstOrDefault(e => e.GetDescription().DataCategories.Any(c => c.Guid == rawDataEraserConfiguration.Guid));
            if (eraser == null)
            {
                _logger.Warn($"RawDataEraserServiceHost.RunNow - No eraser knows the category with Guid '{rawDataEraserConfiguration.Guid}'. Deletion is not executed.");
                return;
            }

            var parameters = new List<CategoryEraseParameters> { rawDataEraserConfiguration.ToEraseParameters() };
            _scheduler.ExecuteJob(new RawDataEraserJob(eraser, parameters, _logger));
        }

        /// <summary>
        /// The problems of the backup directory: an empty or malformed path, a missing directory, or
        /// a directory this process cannot write to. An empty list means the directory is usable.
        /// </summary>
        public List<CheckDirectoryError> CheckBackupDirectory(string path)
        {
            var errors = new List<CheckDirectoryError>();

            string fullPath;
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    throw new ArgumentException("The path is empty.");
                fullPath = Path.GetFullPath(path);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException || ex is System.Security.SecurityException)
            {
                errors.Add(new CheckDirectoryError { Type = CheckDirectoryErrorType.PathInvalid, Message = $"The path '{path}' is not valid: {ex.Message}" });
                return errors;
            }

            if (!Directory.Exists(fullPath))
            {
                errors.Add(new CheckDirectoryError { Type = CheckDirectoryErrorType.DirectoryDoesNotExist, Message = $"The directory '{fullPath}' does not exist." });
                return errors;
            }

            // Backups are written into the directory, so writing a probe file is the check.
            var probeFile = Path.Combine(fullPath, Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (File.Create(probeFile, 1, FileOptions.DeleteOnClose))
                {
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                errors.Add(new CheckDirectoryError { Type = CheckDirectoryErrorType.AccessRightsNotSufficient, Message = $"No write access to the directory '{fullPath}': {ex.Message}" });
            }
            catch (Exception ex)
            {
                _logger.Error($"Backup directory '{fullPath}' could not be checked.", ex);
                errors.Add(new CheckDirectoryError { Type = CheckDirectoryErrorType.GeneralError, Message = $"The directory '{fullPath}' could not be checked: {ex.Message}" });
            }

            return errors;
        }

        /// <summary>
        /// Creates the backup directory (with missing parent directories) and returns its full path.
        /// </summary>
        public string CreateBackupDirectory(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("The path is empty.", nameof(path));

            var directory = Directory.CreateDirectory(path);
            _logger.Info($"Backup directory '{directory.FullName}' created.");
            return directory.FullName;
        }

        #endregion

        #region IEraserSchedulerJobFactory

        /// <summary>
        /// When the activation settings say it is time, one job per plug-in with the plug-in's
        /// enabled categories; otherwise none.
        /// </summary>
        public List<IEraserJob> GetJobs()
        {
            var jobs = new List<IEraserJob>();

            var erasers = GetErasers();
            var overview = GetCurrentSettings(erasers);
            if (!overview.ActivationSettings.ShouldActivateNow())
                return jobs;

            foreach (var eraser in erasers)
            {
                var eraserGuid = eraser.GetDescription().Guid;
                var settings = overview.EraserSettings.FirstOrDefault(e => e.Guid == eraserGuid);
                var parameters = (settings?.RawDataCategories ?? new List<RawDataCategoryDatagram>())
                    .Where(c => c.IsEnabled)
                    .Select(c => c.ToEraseParameters())
                    .ToList();

                if (parameters.Count > 0)
                    jobs.Add(new RawDataEraserJob(eraser, parameters, _logger));
            }

            return jobs;
        }

        #endregion

        private EraserOverviewDatagram GetCurrentSettings(IList<IRawDataEraser> erasers)
        {
            var stored = _configurationStore.Read();
            var changed = false;

            if (stored.ActivationSettings == null)
            {
                stored.ActivationSettings = new ActivationSettingsDatagram();
                changed = true;
            }
            if (stored.EraserSettings == null)
            {
                stored.EraserSettings = new List<EraserDatagram>();
                changed = true;
            }

            var current = new EraserOverviewDatagram { ActivationSettings = stored.ActivationSettings };
            foreach (var eraser in erasers)
            {
                var description = eraser.GetDescription();
                var settings = stored.EraserSettings.FirstOrDefault(e => e.Guid == description.Guid);
                if (settings == null)
                {
                    settings = description.ToDatagram();
                    stored.EraserSettings.Add(settings);
                    changed = true;
                }
                else
                {
                    if (settings.RawDataCategories == null)
                        settings.RawDataCategories = new List<RawDataCategoryDatagram>();
                    settings.Title = description.Title;
                    foreach (var category in description.DataCategories)
                    {
                        var categorySettings = settings.RawDataCategories.FirstOrDefault(c => c.Guid == category.Guid);
                        if (categorySettings == null)
                        {
                            settings.RawDataCategories.Add(category.ToCategoryDatagram());
                            changed = true;
                        }
                        else
                        {
                            categorySettings.Title = category.Title;
                        }
                    }
                }

                current.EraserSettings.Add(settings);
            }

            if (changed)
                _configurationStore.Overwrite(stored);

            return current;
        }

        /// <summary>
        /// The plug-ins registered in the container, each initialized with a context of the host's
        /// facades.
        /// </summary>
        private IList<IRawDataEraser> GetErasers()
        {
            var erasers = _container.ResolveAll<IRawDataEraser>().ToList();
            if (erasers.Count == 0)
                return erasers;

            var context = new RawDataEraserContext(
                _container.Resolve<IPatientManagerFacade>(),
                _container.Resolve<IMediaSummaryGatewayFacade>(),
                _container.Resolve<INamespaceLocatorFacade>(),
                _container.Resolve<IOwsContainerFacade>(),
                _container.Resolve<ILoggerFacade>(),
                _container.Resolve<IMetadataFacade>());

            foreach (var eraser in erasers)
                eraser.Initialize(context);

            return erasers;
        }
    }
}
