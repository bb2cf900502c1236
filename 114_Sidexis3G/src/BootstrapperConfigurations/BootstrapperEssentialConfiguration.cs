/*
 * Fills the application's dependency container and then starts a few of the registered components.
 * ConfigureContainer maps interfaces to concrete classes; most go through
 * RegisterSingletonInstance and some through plain Register, and a few media frame view models are
 * registered under names. InitializeComponents must run after ConfigureContainer, because it
 * resolves types registered there. It first asks the package manager to check the server for
 * updates and adds a settings section. It then resolves several objects only to have them
 * constructed, and starts the license event bridge last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Business.Model.UserIdleStateDetector;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Presentation.Model;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Memory.Contracts;
using Sidexis3G.CommandLine;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Configuration.LegacyVoidPlugins;
using Evvovik.Sidexis.Business.Common.Configuration.SidexisStartup;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Installation;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.License;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Sidiin;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Export;
using Evvovik.Sidexis.Business.Common.Import;
using Evvovik.Sidexis.Business.Common.Installation;
using Evvovik.Sidexis.Business.Common.License;
using Evvovik.Sidexis.Business.Common.Media;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaManagement;
using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Printing;
using Evvovik.Sidexis.Business.Common.Reporting;
using Evvovik.Sidexis.Business.Common.Sidiin;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Business.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Workflow;
using Evvovik.Sidexis.Business.ConfirmMessage;
using Evvovik.Sidexis.Business.KeyboardCommandManager;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages;
using Evvovik.Sidexis.Presentation.Common.MediaManagement;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspceNavigation;
using Evvovik.Sidexis.Presentation.Common.PatientSession;
using Evvovik.Sidexis.Presentation.Common.ProgressMessages;
using Evvovik.Sidexis.Presentation.Common.Reporting;
using Evvovik.Sidexis.Security;
using Evvovik.Sidexis.Security.Revocation;
using Sidexis3G.Maintenance.SoftwareUpdateChecker;

namespace Sidexis3G.BootstrapperConfigurations
{
	/// <summary>
	/// Used as the essential configuration of the bootstrapper; both members override hooks of
	/// OwsBootstrapperConfigurationBase.
	/// </summary>
	public class BootstrapperEssentialConfiguration : OwsBootstrapperConfigurationBase
	{
        /// <summary>
        /// Only records registrations and creates no service objects itself, apart from reading
        /// Application.Current at the end, so the order of the calls here does not decide when
        /// objects are built.
        /// </summary>
        public override void ConfigureContainer(IOwsContainer container)
		{
			// Application context and feature info come first, as services that other components
			// are likely to depend on.
			container.RegisterSingletonInstance<IApplicationContext, SidexisApplicationContext>();
			container.RegisterSingletonInstance<VelnoLin.Tools.Base.IApplicationFeatureInfoProvider, SidexisFeatureInfoProvider>();

			// These two concrete types are registered without an interface, so they can only be
			// resolved by their own class, as InitializeComponents does for the update checker.
			container.RegisterSingletonInstance<AvailableDiskSpaceWatchdog>();
			container.RegisterSingletonInstance<ShutdownSoftwareUpdateChecker>();

			container.RegisterSingletonInstance<ILegacyVoidPluginRegistrar, LegacyVoidPluginRegistrar>();
			container.RegisterSingletonInstance<ICommandLineHandler, CommandLineHandler>();
			container.RegisterSingletonInstance<IDockHostAdapter, DockHostAdapter>();
			container.RegisterSingletonInstance<IRevocationManager, RevocationManager>();
			container.RegisterSingletonInstance<ISidexisStartupConfigurationProvider, SidexisStartupConfigurationProvider>();

			container.RegisterSingletonInstance<IWorkflowManager, WorkflowManager>();
			container.RegisterSingletonInstance<IKeyWorkflow, KeyWorkflow>();
		    
			container.RegisterSingletonInstance<IConfirmMessageController, ConfirmMessageController>();
			container.RegisterSingletonInstance<ConfirmMessageHandler>();

			// Progress views and view models use plain Register, while the controller and model
			// that drive them use RegisterSingletonInstance.
			container.Register<IProgressMessagesView, ProgressMessagesView>();
			container.Register<IProgressMessagesViewModel, ProgressMessagesViewModel>();
			container.Register<IProgressOverlayView, ProgressOverlayView>();
		    container.RegisterSingletonInstance<IProgressMessagesController, ProgressMessagesController>();

			container.RegisterSingletonInstance<IProgressMessagesModel, ProgressMessagesModel>();

			container.RegisterSingletonInstance<IMediaSaver, MediaSaver>();

			// The namespace is written out in full for this workflow, as the file imports more
			// than one media session namespace.
			container.RegisterSingletonInstance<Evvovik.Sidexis.Business.Common.MediaSession.RestoreSessionClientWorkflow>();

			container.RegisterSingletonInstance<ShowCurrentWorkspaceWorkflow>();

			container.RegisterSingletonInstance<IMediaEraserWorkflow, MediaEraserWorkflow>();
			container.RegisterSingletonInstance<IHideMediaWorkflow, HideMediaWorkflow>();

			// Import pipeline: the listener and worker use RegisterSingletonInstance, while item
			// processors and duplicate checkers use plain Register.
			container.RegisterSingletonInstance<IMediaImportListener, MediaImportListener>();
			container.Register<IMediaImportItemProcessor, MediaImportItemProcessor>();
			container.RegisterSingletonInstance<IImportWorker, ImportWorker>();
			container.Register<IDuplicateChecker, DuplicateChecker>();
			container.RegisterSingletonInstance<ImportContractsChecker>();

			container.RegisterSingletonInstance<IInstallationInfoProvider, InstallationInfoProvider>();

			container.RegisterSingletonInstance<IExportPluginsFactory, ExportPluginsFactory>();
			container.Register<HighLevelImporter>();

			container.RegisterSingletonInstance<IPrintActionLocator, PrintActionLocator>();
			// Requests for IEnumerable<IPrintAction> are mapped to the array type IPrintAction[];
			// layoutable frame adapters are registered the same way further down.
			container.Register<IEnumerable<IPrintAction>,	IPrintAction[]>();
			container.RegisterSingletonInstance<IReportService, ReportService>();
			container.Register<IBitmapPrinter, BitmapPrinter>();

			container.RegisterSingletonInstance<ISaveSessionInteractionHandler, SaveSessionInteractionHandler>();

			container.RegisterSingletonInstance<IViewsetChangedBroker, ViewsetChangedBroker>();
			container.RegisterSingletonInstance<IUserIdleStateDetector, UserIdleStateDetector>();
			container.RegisterSingletonInstance<ILicenseEventBridge, LicenseEventBridge>();

			// SidexisWidgetOrderRule is registered twice, once per interface, in two separate
			// calls; the fluent registration at the end of this method instead attaches two roles
			// to a single registration.
			container.RegisterSingletonInstance<ISidexisWidgetOrderRule, SidexisWidgetOrderRule>();
			container.RegisterSingletonInstance<IWidgetOrderRule, SidexisWidgetOrderRule>();

			container.RegisterSingletonInstance<IMediaWorkspaceNavigationRegistrar, MediaWorkspaceNavigationRegistrar>();
			container.RegisterSingletonInstance<IMediaFrameRegistrationAlgorithm, DummyMediaFrameRegistrationAlgorithm>();
			container.RegisterSingletonInstance<IMediaFrameManipulationManager, MediaFrameManipulationManager>();
			container.RegisterSingletonInstance<IMediaFrameManipulationDialogHelper, MediaFrameManipulationDialogHelper>();
			container.RegisterSingletonInstance<ChangeViewContextMenuHelper>();

			container.RegisterSingletonInstance<MediaFrameHacks>();

            container.RegisterSingletonInstance<ISidexisMediaFrameFactory, SidexisMediaFrameFactory>();

			container.RegisterSingletonInstance<MFTypeConfiguration>();
		    container.Register<ISidexisMediaFrameSlice, SidexisMediaFrameSlice>();	
		    // Named registrations use a model type's full name as the key, pairing each
		    // IMediaFrameViewModel with a model: the SidexisMediaFrameSlice name maps to
		    // MediaFrameVolSliceViewModel here, and the MediaFramePanoramaInspectorModel name maps
		    // to MediaFrameVolPanoramaViewModel two lines down.
		    container.Register<IMediaFrameVolSliceModel, SidexisMediaFrameSlice>(typeof(SidexisMediaFrameSlice).FullName);
		    // IMediaFrameViewModel is registered here and again below; the two differ only by
		    // name, so a caller must resolve by name to get a specific one.
		    container.Register<IMediaFrameViewModel, MediaFrameVolSliceViewModel>(typeof(SidexisMediaFrameSlice).FullName);
		    container.Register<IMediaFramePanoramaInspectorModel, MediaFramePanoramaInspectorModel>();
			container.Register<IMediaFrameViewModel, MediaFrameVolPanoramaViewModel>(typeof(MediaFramePanoramaInspectorModel).FullName);

			container.Register<IMediaFrameVolProjectionMapper, MediaFrameVolProjectionMapper>();

			container.Register<IEnumerable<ILayoutableFrameAdapter>, ILayoutableFrameAdapter[]>();

			container.RegisterSingletonInstance<IKeyboardCommandDispatcher, KeyboardCommandDispatcher>();
			container.RegisterSingletonInstance<TimeoutRunnerFactory>();
			container.RegisterSingletonInstance<IMemoryInfo, MemoryInfo>();

			container.RegisterSingletonInstance<AppCloseManager>();

			// One registration of CategoryAwareMediaWorkspaceSorter serves both sorter interfaces
			// and is marked Singleton.
			container.Fluent(c =>
				{
					c.RegisterType<CategoryAwareMediaWorkspaceSorter>()
						.SetRole<ICategoryAwareMediaWorkspaceSorter>()
                        .SetRole<IMediaWorkspaceSorter>()
                        .Singleton();

				});

		    container.Fluent(c =>
		    {
		        // Application.Current is read when this line runs, so the WPF Application object
		        // must already exist at that point; otherwise null is what gets registered.
		        c.RegisterSingletonInstance(Application.Current).SetRole<Application>();
		    });
		}

	    /// <summary>
	    /// Runs after all registrations are in place. The order here is the order in which startup
	    /// side effects happen.
	    /// </summary>
	    public override void InitializeComponents(IOwsContainer container)
	    {
		    var clientPackageManager = container.Resolve<IClientPackageManager>();
		    // The server package update check is the first thing triggered, before any other
		    // component is resolved here.
		    clientPackageManager.CheckServerForPackageUpdates();

			var settingsManager = container.Resolve<ISettingsManager>();
            // Adds the exposure settings section under the key "UiWorkspaceSelect_Exposure", with
            // a title from the resources, an empty third argument, an icon from a pack URI in the
            // resources assembly, and the number 3.
            settingsManager.CreateSection("UiWorkspaceSelect_Exposure", Resources.ExposureSettings, string.Empty, new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconAcquisition.png"), 3);

			// These results are discarded. The calls exist so that the objects are constructed now
			// instead of on first use, and whatever their constructors set up is in place once
			// startup finishes.
			container.Resolve<ConfirmMessageHandler>();
		    container.Resolve<IConfirmMessageController>();
		    container.Resolve<ShutdownSoftwareUpdateChecker>();
		    container.Resolve<MediaFrameHacks>();
            // This resolves the concrete MediaImportListener class, while the registration above
            // is made under IMediaImportListener.
            container.Resolve<MediaImportListener>();


            // The license event bridge is started last, after the components above have been
            // constructed.
            var bridge = container.Resolve<ILicenseEventBridge>();
		    bridge.Start();
	    }

	}
}
