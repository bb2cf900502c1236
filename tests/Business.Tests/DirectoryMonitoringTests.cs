using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.PatientManagement;
using Evvovik.DirectoryMonitoring.Configuration;
using Evvovik.DirectoryMonitoring.InteractiveFileImport;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
using Evvovik.DirectoryMonitoring.Monitoring;
using Evvovik.DirectoryMonitoring.Tools;
using Evvovik.SettingsExplorer.Client;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Unity;
using Xunit;
using SidexisImport = Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Business.Tests
{
    public class DirectoryMonitoringTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// The module's start as the program runs it: the monitors of the stored configuration watch their folders, and
        /// a file dropped into a monitored folder reaches the import interaction, which takes it for the current patient.
        /// The patient chosen in the import view's patient list is stored with it, and the import or its cancel ends the
        /// interaction. (The module's initialization registers the WPF import views first, which do not load under Mono;
        /// its two registrations of the monitoring are then made here as it makes them. The import view model's types
        /// are WPF's too: what its commands do with the model is done here as they do it.)
        /// </summary>
        [Fact]
        public void ModuleStart_WatchesTheStoredFolders_ImportsADroppedFileForTheChosenPatient_AndEndsTheInteraction()
        {
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }

            var folder = CreateFolder();
            var store = new StationStore();
            store.StoreStationSpecificConfigurationFor(Configuration(Monitor(folder, true, false, "*.tif")));
            var patient = new PatientData { Guid = Guid.NewGuid() };
            var chosen = new PatientData { Guid = Guid.NewGuid() };
            var worker = new RecordingImportWorker();
            var workflowEnabled = 0;
            var aggregator = new OwsEventAggregator();
            var gathered = new System.Collections.Concurrent.BlockingCollection<SidexisImport.IMediaImportItem>();
            aggregator.GetEvent<UpdateImportItemsEvent>().Subscribe(items => items.ToList().ForEach(gathered.Add), true);
            // The platform's services and those of the other parts (the patient manager with the current patient, the
            // import's gathering, which takes any file here, and the shell's), as the start has them registered.
            var container = new OwsContainer();
            container.RegisterSingletonInstance<ILoggerService>(new PatientManagementTests.NullLoggerService());
            container.RegisterSingletonInstance<IOwsEventAggregator>(aggregator);
            container.RegisterSingletonInstance<IOwsCategorizedConfiguration>(store);
            container.RegisterSingletonInstance(ProxyFake<IPatientManager>.Create(("get_CurrentPatientModel", a => patient), ("GetAllPatientModels", a => new IPatientModel[] { chosen })));
            container.RegisterSingletonInstance(ProxyFake<ILayoutManager>.Create(("CreateLayoutableView", a => new LayoutableView(new object()))));
            container.RegisterSingletonInstance(ProxyFake<IWorkflowManager>.Create(("EnableWorkflow", a => workflowEnabled++)));
            container.RegisterSingletonInstance(ProxyFake<IUserInputController>.Create());
            container.RegisterSingletonInstance(ProxyFake<IPatientClosable>.Create());
            container.RegisterSingletonInstance<IImportWorkerInternal>(worker);
            container.RegisterSingletonInstance<IImporterExporterLocator>(new Locator());
            container.RegisterSingletonInstance(new MediaImportListener(new PatientManagementTests.NullLoggerService(), ProxyFake<IMediaSummaryGateway>.Create(),
                ProxyFake<IMediaSummaryContainerBuilder>.Create(("BuildTypedTree", a => new IRootTreeNode<TypedMediaSummary>[0])), null, null, null, null,
                ProxyFake<SidexisImport.IImportFinishedRegistrar>.Create(), null, null, null, null, null));
            var mono = Type.GetType("Mono.Runtime") != null;
            var module = new ImportPresentationModule();
            try
            {
                try
                {
                    module.OnInitialization(container);
                }
                catch (FileNotFoundException) when (mono)
                {
                    container.RegisterSingletonInstance<DirectoryMonitorDeviceRegistrar>();
                    container.RegisterSingletonInstance<DirectoryMonitoringConfigurationModel>();
                }

                module.OnPostInitialization(container);
                try
                {
                    module.OnStartUp(container);
                }
                catch (ResolutionFailedException) when (mono)
                {
                    // The settings page, created last, goes into a settings section, whose WPF icon type does not
                    // load under Mono; the settings manager is not registered here.
                }

                var scan = Path.Combine(folder, "scan.tif");
                File.WriteAllText(scan, "x");
                var item = Next(gathered);
                Assert.Equal(scan, item.MediaInfo.Filepath);
                Assert.Same(patient, item.AssignedPatient);

                // The import view model's patient list; its chosen patient is assigned (AssignImportPatientCommand),
                // then the import command confirms the item, and the stored import ends the interaction.
                var list = new PatientListViewModel(container.Resolve<IPatientManager>(), null, null);
                list.InitializeAsync(PatientListConfiguration.IMPORT_VIEW_CLASS).Wait();
                item.AssignedPatient = list.SelectedPatient;
                var model = container.Resolve<IImportModel>();
                model.ConfirmImport(new[] { item }, false, false);
                Assert.Same(chosen, Assert.Single(worker.Stored).AssignedPatient);
                Assert.Equal(1, workflowEnabled);
                Assert.False(model.IsImportRunning);

                // The next drop starts an interaction again, which the cancel command ends.
                File.WriteAllText(Path.Combine(folder, "next.tif"), "x");
                Next(gathered);
                model.CancelItemSelection();
                Assert.Equal(2, workflowEnabled);
            }
            finally
            {
                container.Resolve<DirectoryMonitorDeviceRegistrar>().Dispose();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void BackgroundMonitor_ImportsNewFilesOfItsTypesWithoutInteraction_UntilUnregistered()
        {
            var folder = CreateFolder();
            var worker = new RecordingImportWorker();
            var interaction = new RecordingImportModel();
            var registrar = new DirectoryMonitorDeviceRegistrar(interaction, worker, new ImportConfiguration { ImportDuplicates = true }, new PatientManagementTests.NullLoggerService());
            try
            {
                registrar.RegisterDirectoryMonitorDevices(Configuration(Monitor(folder, false, false, "*.dcm")));

                File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");
                var scan = Path.Combine(folder, "scan.DCM");
                File.WriteAllText(scan, "x");

                var call = Next(worker.Calls);
                Assert.Equal(new[] { scan }, call.Files);
                Assert.True(call.DeleteFiles);
                Assert.True(call.ImportDuplicates);
                Assert.Null(call.Patient);
                Assert.Empty(interaction.Calls);

                registrar.UnregisterDirectoryMonitorDevices();
                File.WriteAllText(Path.Combine(folder, "later.dcm"), "x");
                Assert.False(worker.Calls.TryTake(out _, TimeSpan.FromSeconds(2)));
            }
            finally
            {
                registrar.Dispose();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void InteractiveMonitor_HandsFilesInSubfoldersToTheImportInteraction()
        {
            var folder = CreateFolder();
            var sub = Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName;
            var worker = new RecordingImportWorker();
            var interaction = new RecordingImportModel();
            var registrar = new DirectoryMonitorDeviceRegistrar(interaction, worker, new ImportConfiguration(), new PatientManagementTests.NullLoggerService());
            try
            {
                registrar.RegisterDirectoryMonitorDevices(Configuration(Monitor(folder, true, true, "DICOMDIR")));

                var dicomDir = Path.Combine(sub, "DICOMDIR");
                File.WriteAllText(dicomDir, "x");

                var call = Next(interaction.Calls);
                Assert.Equal(new[] { dicomDir }, call.Items);
                Assert.Equal(true, call.DeleteOverride);
                Assert.Empty(worker.Calls);
            }
            finally
            {
                registrar.Dispose();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SaveMonitors_StoresThemAndWatchesOnlyTheSavedSet()
        {
            var first = CreateFolder();
            var second = CreateFolder();
            var store = new StationStore();
            var worker = new RecordingImportWorker();
            var registrar = new DirectoryMonitorDeviceRegistrar(new RecordingImportModel(), worker, new ImportConfiguration(), new PatientManagementTests.NullLoggerService());
            var model = new DirectoryMonitoringConfigurationModel(new DirectoryMonitoringConfigurationProvider(store), registrar, new Locator());
            try
            {
                Assert.Empty(model.GetMonitors());

                model.SaveMonitors(new[] { Monitor(first, false, false, "*.tif") });
                model.SaveMonitors(new[] { Monitor(second, false, false, "*.tif") });

                Assert.Equal(second, Assert.Single(store.Stored.Monitors).Directory);
                File.WriteAllText(Path.Combine(first, "old.tif"), "x");
                var image = Path.Combine(second, "new.tif");
                File.WriteAllText(image, "x");
                Assert.Equal(new[] { image }, Next(worker.Calls).Files);
                Assert.False(worker.Calls.TryTake(out _, TimeSpan.FromSeconds(2)));
            }
            finally
            {
                registrar.Dispose();
                Directory.Delete(first, true);
                Directory.Delete(second, true);
            }
        }

        /// <summary>
        /// The monitored folders' settings page in the settings explorer (144): opening it resets it, its save stores
        /// the edited monitors and re-registers them, and closing it drops its view model. (The settings controller
        /// puts the page into a settings section, whose WPF icon type Mono cannot load, and its view is WPF's: the page
        /// is built here with the controller's callbacks, the view factory making the view model as the controller's.)
        /// </summary>
        [Fact]
        public void SettingsPage_OpenedByTheExplorer_SavesAndReregistersTheMonitors_AndDropsItsViewModelOnClose()
        {
            var folder = CreateFolder();
            var store = new StationStore();
            var worker = new RecordingImportWorker();
            var registrar = new DirectoryMonitorDeviceRegistrar(new RecordingImportModel(), worker, new ImportConfiguration(), new PatientManagementTests.NullLoggerService());
            var model = new DirectoryMonitoringConfigurationModel(new DirectoryMonitoringConfigurationProvider(store), registrar, new Locator());
            DirectoryMonitoringConfigurationViewModel viewModel = null;
            Content page = null;
            page = new Content(
                () => viewModel = new DirectoryMonitoringConfigurationViewModel(model, new MonitoringConfigurationValidator(), error => page.ValidationError = error, modified => page.IsModified = modified),
                settings => viewModel.SaveConfiguration(),
                null,
                settings => viewModel = null);
            var category = new CategoryViewModel(ProxyFake<ICategory>.Create(("get_StationSpecificContent", _ => page), ("get_ResetOnActivation", _ => true)));
            try
            {
                category.LazyInitialize();
                viewModel.AddMonitorCommand.Execute(null);
                viewModel.SelectedMonitor.Directory = folder;
                viewModel.SelectedFileExtension = "*.tif";
                viewModel.AddFileExtensionCommand.Execute(null);
                viewModel.AutomaticAssociation = true;
                Assert.True(category.IsModified && category.IsValid);

                category.Save();

                Assert.Equal(folder, Assert.Single(store.Stored.Monitors).Directory);
                var image = Path.Combine(folder, "scan.tif");
                File.WriteAllText(image, "x");
                Assert.Equal(new[] { image }, Next(worker.Calls).Files);

                category.Deinitialize();
                Assert.Null(viewModel);
                Assert.Null(page.View);
            }
            finally
            {
                registrar.Dispose();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ConfigurationModel_OffersTheMonitorableTypesAndAllowsBackgroundImportOnlyForDicomAndTiff()
        {
            var model = new DirectoryMonitoringConfigurationModel(null, null, new Locator());

            Assert.Equal(new[] { "*.dcm", "*.tif", "DICOMDIR" }, model.GetSupportedFileExtensions().ToArray());
            Assert.True(model.BackgroundImportAllowed(new[] { "*.DCM", "DICOMDIR", "*.tiff" }));
            Assert.False(model.BackgroundImportAllowed(new[] { "*.dcm", "*.png" }));
            Assert.False(model.BackgroundImportAllowed(new string[0]));
        }

        [Fact]
        public void NewMonitor_IsNumberedAfterTheHighestDefaultName()
        {
            var model = new DirectoryMonitoringConfigurationModel(null, null, new Locator());
            var existing = new[] { "Undefined 2", "Undefined 5x", "Scanner" }
                .Select(name => new DirectoryMonitorConfiguration { Name = name });

            var monitor = model.CreateMonitorConfiguration(existing);

            Assert.Equal("Undefined 6", monitor.Name);
            Assert.True(monitor.InteractiveAssociation);
            Assert.Empty(monitor.FileExtensions);
            Assert.Equal("Undefined 1", model.CreateMonitorConfiguration(new DirectoryMonitorConfiguration[0]).Name);
        }

        private static T Next<T>(System.Collections.Concurrent.BlockingCollection<T> calls)
        {
            Assert.True(calls.TryTake(out var call, Timeout), "No import within the timeout.");
            return call;
        }

        private static string CreateFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dirmon-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static DirectoryMonitorConfiguration Monitor(string folder, bool interactive, bool includeSubfolders, params string[] extensions)
        {
            return new DirectoryMonitorConfiguration
            {
                Guid = Guid.NewGuid(),
                Name = Path.GetFileName(folder),
                Directory = folder,
                InteractiveAssociation = interactive,
                IncludeSubfolders = includeSubfolders,
                DeleteSourceFiles = true,
                FileExtensions = extensions.ToList()
            };
        }

        private static DirectoryMonitoringConfiguration Configuration(params DirectoryMonitorConfiguration[] monitors)
        {
            return new DirectoryMonitoringConfiguration { Monitors = monitors.ToList() };
        }

        private sealed class WorkerCall
        {
            public List<string> Files;
            public IPatientModel Patient;
            public bool DeleteFiles;
            public bool ImportDuplicates;
        }

        private sealed class RecordingImportWorker : IImportWorkerInternal
        {
            public System.Collections.Concurrent.BlockingCollection<WorkerCall> Calls { get; } = new System.Collections.Concurrent.BlockingCollection<WorkerCall>();

            public void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel, bool deleteFilesAfterImport, bool wrapAndGoHack, bool importDuplicates, Action<SidexisImport.IImportResult> finishedCallback)
            {
                Calls.Add(new WorkerCall { Files = files.ToList(), Patient = patientModel, DeleteFiles = deleteFilesAfterImport, ImportDuplicates = importDuplicates });
            }

            public List<SidexisImport.IMediaImportItem> GatherAllImportItems(IList<IStreamProvider> streamProviders, bool combinePackages, CancellationToken cancellationToken) =>
                streamProviders.Select(p => (SidexisImport.IMediaImportItem)new SidexisImport.MediaImportItemSlim(new MediaInfo(null, p.Filepath, "IOPA", null, 1, null, null, null))).ToList();

            public List<SidexisImport.IMediaImportItem> Stored { get; } = new List<SidexisImport.IMediaImportItem>();

            public void QueueForStorage(IList<SidexisImport.IMediaImportItem> mediaImportItems, bool deleteFilesAfterImport, bool importDuplicates, Action<SidexisImport.IImportResult> finishedCallback)
            {
                Stored.AddRange(mediaImportItems);
                finishedCallback(new Evvovik.Business.Import.ImportResult());
            }

            public SidexisImport.StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel) => throw new NotSupportedException();
        }

        private sealed class InteractionCall
        {
            public List<string> Items;
            public bool? DeleteOverride;
        }

        private sealed class RecordingImportModel : IImportModel
        {
            public System.Collections.Concurrent.BlockingCollection<InteractionCall> Calls { get; } = new System.Collections.Concurrent.BlockingCollection<InteractionCall>();

            public void AddItems(IEnumerable<string> importItems, bool? deleteOverride = null)
            {
                Calls.Add(new InteractionCall { Items = importItems.ToList(), DeleteOverride = deleteOverride });
            }

            public bool IsImportRunning => false;
            public bool ImportDuplicatesDefault => false;
            public bool DeleteFilesDefault => false;
            public bool CanDragDropToList { get; set; }
            public SidexisImport.ImportLimitConfiguration Configuration => null;
            public bool CanImport => true;
            public void ConfirmImport(IList<SidexisImport.IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplikates) => throw new NotSupportedException();
            public void CancelItemSelection() => throw new NotSupportedException();
        }

        private sealed class Locator : IImporterExporterLocator
        {
            public IEnumerable<IMediaFileImporter> Importers { get; } = new IMediaFileImporter[]
            {
                new Importer(true, ".tif", ".dcm"),
                new Importer(true, "DICOMDIR", ".dcm"),
                new Importer(false, ".png")
            };

            public object GetExporter(string formatExtension) => null;
        }

        private sealed class Importer : IMediaFileImporter
        {
            private readonly List<string> _extensions;

            public Importer(bool monitorable, params string[] extensions)
            {
                CanFilesBeDirectoryMonitored = monitorable;
                _extensions = extensions.ToList();
            }

            public bool CanFilesBeDirectoryMonitored { get; }

            public List<string> GetSupportedFileExtensions() => _extensions;

            public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider) => null;
        }

        private sealed class StationStore : IOwsCategorizedConfiguration
        {
            public DirectoryMonitoringConfiguration Stored { get; private set; }

            public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration => (Stored ?? new DirectoryMonitoringConfiguration()) as T;
            public void StoreStationSpecificConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration => Stored = configuration as DirectoryMonitoringConfiguration;
            public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration => throw new NotSupportedException();
            public void StoreGlobalConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration => throw new NotSupportedException();
            public void StoreGlobalConfigurationFor(Stream data, string key) => throw new NotSupportedException();
            public void StoreStationSpecificConfigurationFor(Stream data, string key) => throw new NotSupportedException();
            public Stream TryLoadGlobalConfigurationFor(string key) => throw new NotSupportedException();
            public Stream TryLoadStationSpecificConfigurationFor(string key) => throw new NotSupportedException();
            public Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
            public Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
            public Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
            public Task StoreGlobalConfigurationForAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
            public Task StoreStationSpecificConfigurationAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => throw new NotSupportedException();
        }
    }
}
