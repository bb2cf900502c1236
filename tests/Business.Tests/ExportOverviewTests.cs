using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evvovik.Business.Export;
using Evvovik.MediaImExport.Registration;
using Evvovik.Presentation.Export;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using Evvovik.Presentation.Export.ExportPluginSettings;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Export;
using Evvovik.Sidexis.Business.Common.Workflow;
using VelnoLin.Business.MediaManagement.Export;
using VelnoLin.Business.MediaManagement.ImportExport;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Help;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The output overview and the exports of parts 032/033 as the program joins them: the start's platform
    /// registrations, the workflow steps of the application module, then the two export modules.
    /// </summary>
    public sealed class ExportOverviewTests : IDisposable
    {
        // Created on a pool thread: without a UI synchronization context, UI-thread subscribers run on the
        // publisher's thread.
        private readonly OwsEventAggregator _eventAggregator = Task.Run(() => new OwsEventAggregator()).Result;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ExportOverviewTests", Guid.NewGuid().ToString("N"));
        private readonly OwsContainer _container = new OwsContainer();

        public ExportOverviewTests()
        {
            Directory.CreateDirectory(_folder);
            // The pack scheme of the resource URIs, which a WPF application registers.
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }

            var container = _container;
            // What the bootstrapper adapter registers.
            container.RegisterSingletonInstance<ILoggerService>(new PatientManagementTests.NullLoggerService());
            container.RegisterSingletonInstance<IOwsEventAggregator>(_eventAggregator);
            // The WPF dispatcher does not run here: the calls are made on the calling thread.
            container.RegisterSingletonInstance<IUIDispatcherContext>(new DirectDispatcherContext());
            container.Register<IProgressSequence, ProgressSequence>();
            container.Register<INotifyPropertyChangedListener, NotifyPropertyChangedListener>();
            container.RegisterSingletonInstance<IModuleInitializationService>(new ModuleInitializationService(new PatientManagementTests.NullLoggerService()));
            // The platform mappings (the station's configurations kept in a folder of the test); of the shell's, the
            // two the export modules take (its dialog service is WPF's and does not load here).
            container.RegisterSingletonInstance<ISettingsManager, SettingsManager>();
            container.RegisterSingletonInstance<ILayoutManager>(new LayoutManager(container, _eventAggregator, new HelpManager()));
            container.RegisterSingletonInstance<IOwsCategorizedConfiguration>(new OwsCategorizedConfiguration(
                new CachingHelper<IVersionableConfiguration>(null), null, _folder, "Station"));
            new ImporterExporterLocatorBootstrapperConfiguration().ConfigureContainer(container);
            new MediaImExportBootstrapperConfiguration().ConfigureContainer(container);
            new MediaSessionBootstrapperConfiguration().ConfigureContainer(container);
            new ExportableImageViewProviderBootstrapperConfiguration().ConfigureContainer(container);
            // The program's essential configuration and the application module's workflow steps.
            container.RegisterSingletonInstance<IWorkflowManager, WorkflowManager>();
            container.RegisterSingletonInstance<IExportPluginsFactory, ExportPluginsFactory>();
            container.RegisterSingletonInstance<IWorkflowStep, OutputOverviewWorkflowStep>("OutputOverview");
            container.RegisterSingletonInstance<IWorkflowStep, RasterImageExportWorkfowStep>("RasterImageExport");
            container.RegisterSingletonInstance<IWorkflowStep, EMailExportWorkflowStep>("EMailExport");

            OwsModuleBase[] modules = { new ExportModule(), new ExportPluginSettingsModule() };
            foreach (var module in modules)
            {
                try
                {
                    module.OnPreInitialization(container);
                }
                catch (Exception exception) when ((exception is FileNotFoundException || exception is TypeLoadException) && Type.GetType("Mono.Runtime") != null)
                {
                    // The WPF views and the settings section, which the module registers after its models, cannot
                    // load under Mono.
                }
            }

            foreach (var module in modules) module.OnInitialization(container);
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The plug-ins take views and workers that are WPF's, so the plug-in list is not built here; the e-mail
        /// export's model is, over the overview as its export model and the stored default profiles.
        /// </summary>
        [Fact]
        public void Overview_IsTheExportModel_AndTheEMailExportStartsFromTheDefaultProfile()
        {
            var overview = _container.Resolve<IOutputOverviewWorkflowStepContext>();
            Assert.IsType<Evvovik.ExportModule.ExportOverview.ExportOverviewViewModel>(overview);
            Assert.Same(overview, _container.Resolve<IExportModel>());

            var model = _container.Resolve<IEMailExportModel>();
            var profiles = _container.Resolve<IOwsCategorizedConfiguration>().LoadGlobalConfigurationFor<ExportProfilesConfiguration>().OutputProfiles;
            Assert.Equal(new[] { ProfileType.DataTransfer, ProfileType.Volume }, profiles.Select(p => p.ProfileType).ToArray());
            Assert.Equal(profiles[1].ExportFormatGuid, model.ExportFormat.Key);
            Assert.Equal(".bmp", model.ExportFormat.SupportedFormatExtension);
        }

        /// <summary>
        /// The module's start adds the output section's pages (2D images, e-mail, profiles), whose section and views are
        /// WPF's and do not load here; the profiles page's view model does, over the module's profiles model as the
        /// start gives it: the page lists the stored profiles of the chosen type.
        /// </summary>
        [Fact]
        public void ProfilesPage_ListsTheStoredProfilesOfTheChosenType()
        {
            var viewModel = new ExportProfilesConfigViewModel(_container.Resolve<ExportProfilesConfigModel>());

            viewModel.SelectedProfileType = ProfileType.Volume;

            Assert.Equal(new[] { Evvovik.Export.Resources.Properties.Resources.EMailExportName }, viewModel.Profiles.Select(p => p.ProfileName));
        }

        [Fact]
        public void PrintPreview_GetsPastTheOutputOverview_OnceItsViewIsRegistered()
        {
            var overview = _container.Resolve<IOutputOverviewWorkflowStepContext>();
            // As the application module does at its start, before the modules report they are initialized.
            var workflowManager = _container.Resolve<IWorkflowManager>();
            workflowManager.SubscribeForWorkflowStepEvents();
            _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Publish(new ModulesInitializedEventArgs());

            _container.Resolve<ILayoutManager>().RegisterView(new LayoutableView(new object(), null, null, BasicResources.Print));

            Assert.True(overview.CanShowOutputOverview);
            Assert.True(workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>());
        }
    }
}
