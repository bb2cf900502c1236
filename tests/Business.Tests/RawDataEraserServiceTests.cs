using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Api.RawDataEraser.V3;
using Evvovik.RawDataEraser.ServiceImplementation;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Services.Common.Contracts;
using VelnoLin.Business.Model.ExternalMetaData.Namespace;
using VelnoLin.Common.Registration;
using VelnoLin.Data.Management.File;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The raw data eraser service: settings of the eraser plug-ins, immediate and scheduled runs,
    /// and the backup directory checks.
    /// </summary>
    public class RawDataEraserServiceTests : IDisposable
    {
        /// <summary>
        /// Fixed GUIDs that the fake eraser describes, so the settings read back can be matched to
        /// them.
        /// </summary>
        private static readonly Guid EraserGuid = new Guid("6a1d3c57-0a42-4f53-9a55-5d7f0c1c8e01");
        private static readonly Guid CategoryGuid = new Guid("6a1d3c57-0a42-4f53-9a55-5d7f0c1c8e02");

        private readonly OwsContainer _container = new OwsContainer();
        private readonly RecordingScheduler _scheduler = new RecordingScheduler();
        private readonly FakeEraser _eraser = new FakeEraser();
        /// <summary>
        /// A unique name keeps test runs apart. The folder is only created by the backup directory
        /// test.
        /// </summary>
        private readonly string _tempDirectory = Path.Combine(Path.GetTempPath(), "RawDataEraserServiceTests_" + Guid.NewGuid().ToString("N"));

        public RawDataEraserServiceTests()
        {
            // The service keeps its settings next to its assembly; every test starts without them.
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(RawDataEraserServiceHost).Assembly.Location), "RawDataEraserConfigurationStore.xml"));

            // The service and its plug-in resolve these from the container. HostServices answers
            // every host facade.
            _container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
            _container.RegisterSingletonInstance<IRawDataEraserScheduler>(_scheduler);
            // A named registration, so the service finds the plug-in among the registered erasers.
            _container.RegisterSingletonInstance<IRawDataEraser>("fake", _eraser);
            var services = new HostServices();
            _container.RegisterSingletonInstance<IPatientManagerFacade>(services);
            _container.RegisterSingletonInstance<IMediaSummaryGatewayFacade>(services);
            _container.RegisterSingletonInstance<INamespaceLocatorFacade>(services);
            _container.RegisterSingletonInstance<IMetadataFacade>(services);
            _container.RegisterSingletonInstance<ILoggerFacade>(services);
            _container.RegisterSingletonInstance<IOwsContainerFacade>(services);
        }

        public void Dispose()
        {
            // The container is disposed first, and the folder is only deleted if a test created
            // it.
            _container.Dispose();
            if (Directory.Exists(_tempDirectory))
                Directory.Delete(_tempDirectory, true);
        }

        [Fact]
        public void NewPluginGetsDefaultSettings_AndRunNowErasesTheCategoryThroughTheScheduler()
        {
            var service = _container.Resolve<RawDataEraserServiceHost>();

            var overview = service.GetCurrentSettings();

            // A fresh settings store starts with deletion never activated.
            Assert.Equal(DeletionInterval.Never, overview.ActivationSettings.DeletionInterval);
            var eraser = Assert.Single(overview.EraserSettings);
            Assert.Equal(EraserGuid, eraser.Guid);
            var category = Assert.Single(eraser.RawDataCategories);
            Assert.Equal(CategoryGuid, category.Guid);
            // A new category starts enabled and takes the plug-in's default retention of 45 days.
            Assert.True(category.IsEnabled);
            Assert.Equal(45, category.EffectivePeriodInDays);
            // The plug-in gets the host services of both context versions.
            Assert.IsAssignableFrom<IRawDataEraserContext2>(_eraser.Context);

            // RunNow goes through the scheduler, which here runs the job at once.
            service.RunNow(category);

            var erased = Assert.Single(_eraser.ErasedParameters);
            Assert.Equal(CategoryGuid, erased.Guid);
            Assert.Equal(45, erased.EffectiveRetentionPeriodInDays);
            // Only one service instance is asked for scheduled jobs, however many are created.
            _container.Resolve<RawDataEraserServiceHost>();
            Assert.Single(_scheduler.Factories);
        }

        [Fact]
        public void RunNow_SkipsDisabledAndUnknownCategories()
        {
            var service = _container.Resolve<RawDataEraserServiceHost>();

            // A disabled known category and an enabled unknown GUID both lead to no job.
            service.RunNow(new RawDataCategoryDatagram { Guid = CategoryGuid, IsEnabled = false, EffectivePeriodInDays = 10 });
            service.RunNow(new RawDataCategoryDatagram { Guid = Guid.NewGuid(), IsEnabled = true, EffectivePeriodInDays = 10 });

            Assert.Empty(_scheduler.ExecutedJobs);
            Assert.Empty(_eraser.ErasedParameters);
        }

        [Fact]
        public void UpdatedSettingsAreKept_AndScheduledJobsRunOnlyWhenActivatedAndEnabled()
        {
            var service = _container.Resolve<RawDataEraserServiceHost>();
            var overview = service.GetCurrentSettings();
            var category = overview.EraserSettings.Single().RawDataCategories.Single();
            // The changed retention must be the one the scheduled job later uses.
            category.EffectivePeriodInDays = 90;
            service.UpdateSettings(overview);

            // Never activates, whatever the categories say.
            Assert.Empty(service.GetJobs());

            // From second 57 onward, sleep past the minute boundary so that the hour and minute
            // set below are still the current time when the jobs are asked for.
            if (DateTime.Now.Second >= 57)
                System.Threading.Thread.Sleep(4000);
            var now = DateTime.Now;
            overview.ActivationSettings.DeletionInterval = DeletionInterval.EveryDay;
            overview.ActivationSettings.TimeOfDayHour = (short)now.Hour;
            overview.ActivationSettings.TimeOfDayMinute = (short)now.Minute;
            service.UpdateSettings(overview);

            // Resolved anew: this instance sees the settings that UpdateSettings kept, not only
            // the first instance's state.
            var job = Assert.Single(_container.Resolve<RawDataEraserServiceHost>().GetJobs());
            job.Erase();
            // The job erases with the updated 90-day period.
            Assert.Equal(90, Assert.Single(_eraser.ErasedParameters).EffectiveRetentionPeriodInDays);

            // Disabling the only category removes the job even though the interval is still
            // active.
            category.IsEnabled = false;
            service.UpdateSettings(overview);
            Assert.Empty(service.GetJobs());
        }

        [Fact]
        public void BackupDirectory_IsReportedInvalidOrMissing_UntilCreated()
        {
            var service = _container.Resolve<RawDataEraserServiceHost>();

            // A whitespace-only path is invalid, not just missing.
            Assert.Equal(CheckDirectoryErrorType.PathInvalid, Assert.Single(service.CheckBackupDirectory("  ")).Type);
            var path = Path.Combine(_tempDirectory, "DeletedData");
            Assert.Equal(CheckDirectoryErrorType.DirectoryDoesNotExist, Assert.Single(service.CheckBackupDirectory(path)).Type);

            var created = service.CreateBackupDirectory(path);

            // The created directory comes back as a full path.
            Assert.Equal(Path.GetFullPath(path), created);
            Assert.Empty(service.CheckBackupDirectory(created));
        }

        [Fact]
        public void NamespaceLocatorFacade_OfTheServersRegistrations_StoresTypedMetadataForAGuid_AndLoadsItBack()
        {
            // A separate container with the server's own registrations instead of the fakes above.
            using (var server = new OwsContainer())
            {
                var factory = new BootstrapperConfigurationFactory(new[] { typeof(NamespaceRepository).Assembly, typeof(FileKeyValueStore).Assembly });
                foreach (var configuration in factory.GetMappings(new ClientRoleRequirement(RestRole.Service), new ShellLayerRequirement()))
                    configuration.ConfigureContainer(server);
                // The media share points at the temp folder, so stored metadata ends up there and
                // is removed with it.
                server.RegisterSingletonInstance(ProxyFake<IMediaShare>.Create(("get_UncPath", args => _tempDirectory)));
                server.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                new OwsModuleLoader(new ModuleInitializationService()).LoadModules(server, new[] { typeof(RawDataEraserServiceHost).Assembly }, new ModuleFilter(), "Server");
                var target = Guid.NewGuid();

                server.Resolve<INamespaceLocatorFacade>().GetNamespaceFor("probe-namespace").StoreMetadataFor<IRawDataEraser, ProbeMetadata>(target, new ProbeMetadata { Note = "kept" });

                Assert.Equal("kept", server.Resolve<INamespaceLocatorFacade>().GetNamespaceFor("probe-namespace").TryLoadMetadataFor<IRawDataEraser, ProbeMetadata>(target).Note);
                // Metadata goes under "Metadata" plus the first four characters of the GUID's "D"
                // form, such as "6a1d" for 6a1d3c57-0a42-...
                Assert.True(Directory.Exists(Path.Combine(_tempDirectory, "Metadata", target.ToString("D").Substring(0, 4))));
            }
        }

        public sealed class ProbeMetadata
        {
            public string Note { get; set; }
        }

        /// <summary>
        /// Describes one category with a 45-day default and records every erase call's parameters.
        /// </summary>
        private sealed class FakeEraser : IRawDataEraser
        {
            public IRawDataEraserContext Context { get; private set; }

            public List<CategoryEraseParameters> ErasedParameters { get; } = new List<CategoryEraseParameters>();

            public EraserDescription GetDescription() => new EraserDescription
            {
                Guid = EraserGuid,
                Title = "Old scans",
                DataCategories = { new DataCategoryDescription { Guid = CategoryGuid, Title = "Scans", DefaultRetentionPeriodInDays = 45 } },
            };

            /// <summary>
            /// Kept so the test can check which context versions the plug-in received.
            /// </summary>
            public void Initialize(IRawDataEraserContext context) => Context = context;

            public void Erase(IList<CategoryEraseParameters> parameters) => ErasedParameters.AddRange(parameters);
        }

        /// <summary>Runs queued jobs at once.</summary>
        private sealed class RecordingScheduler : IRawDataEraserScheduler
        {
            public List<IEraserSchedulerJobFactory> Factories { get; } = new List<IEraserSchedulerJobFactory>();

            public List<IEraserJob> ExecutedJobs { get; } = new List<IEraserJob>();

            public void RegisterJobFactory(IEraserSchedulerJobFactory factory) => Factories.Add(factory);

            /// <summary>
            /// Runs the job synchronously, so RunNow's effects are visible as soon as it returns.
            /// </summary>
            public void ExecuteJob(IEraserJob job)
            {
                ExecutedJobs.Add(job);
                job.Erase();
            }

            public void TriggerShutdown()
            {
            }

            public void WaitForShutdownCompletion()
            {
            }
        }

        /// <summary>
        /// Answers every host facade with empty results. GetNamespaceFor returns null, and Resolve
        /// returns the type's default.
        /// </summary>
        private sealed class HostServices : IPatientManagerFacade, IMediaSummaryGatewayFacade, INamespaceLocatorFacade, IMetadataFacade, ILoggerFacade, IOwsContainerFacade
        {
            public IEnumerable<Guid> GetPatientGuids() => new Guid[0];

            public IList<Guid> GetMediaGuidsOfPatient(Guid patientGuid) => new List<Guid>();

            public INamespaceFacade GetNamespaceFor(string name) => null;

            public Stream TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath) => null;

            public void SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath, Stream stream)
            {
            }

            public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath) => false;

            public void DeleteMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
            {
            }

            public void Info(string message)
            {
            }

            public void Warn(string message)
            {
            }

            public void Error(string message, Exception exception)
            {
            }

            public T Resolve<T>() => default(T);
        }
    }
}
