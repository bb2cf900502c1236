/*
 * Plugs the export feature into the module host in three phases. Before initialization it
 * registers the export's shared services as container singletons. During initialization it
 * registers the e-mail, raster image and STL export plugins with the plugin factory. At startup it
 * builds an application-wide command that moves the workflow to the output overview step, which
 * needs the workflow and command managers resolved from the container.
 */
using System;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Presentation.Common.Converters;
using Evvovik.ExportModule.EMailExport;
using Evvovik.ExportModule.ExportOverview;
using Evvovik.ExportModule.RasterImageExport;
using Evvovik.ExportModule.StlExport;
using Evvovik.ExportModule.Util;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using VelnoLin.Business.Model.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;


namespace Evvovik.ExportModule
{
	[OwsModule(ModuleName = "ExportModule", IsLegacy = false, LoadOrder = 100000)]
	public class ExportModule : OwsModuleBase
	{

		private IOwsCommand _command;

		#region OwsModuleBase implementation

		public override Uri ModuleResourceDictionaryUri
		{
			// Builds a pack URI to the XAML resource dictionary compiled into this module's
			// assembly; every read returns a new Uri instance.
			get { return new Uri("pack://application:,,,/Evvovik.ExportModule;component/Resources/ModuleResourceDictionary.xaml"); }
		}

		public override void OnPreInitialization(IOwsContainer container)
		{
			container.RegisterSingletonInstance<ExportSettingsRepository>();
			// Every resolution of the step context interface yields the same
			// ExportOverviewViewModel instance.
			container.RegisterSingletonInstance<IOutputOverviewWorkflowStepContext, ExportOverviewViewModel>();
			container.RegisterSingletonInstance<Export2DLocator>();
			container.RegisterSingletonInstance<ExportScript>();
			container.RegisterSingletonInstance<IDDRasterImageExportOptions, DDRasterImageExportOptions>();

		}

		public override void OnInitialization(IOwsContainer container)
		{
			var pluginsFactory = container.Resolve<IExportPluginsFactory>();
			// The factory is resolved here, so it must be registered before this phase runs; each
			// plugin type goes under its own string key.
			pluginsFactory.RegisterExportPlugin<EMailExportPlugin>("EMailExportPlugin");
			pluginsFactory.RegisterExportPlugin<RasterImageExportPlugin>("RasterImageExportPlugin");
			pluginsFactory.RegisterExportPlugin<StlExportPlugin>("StlExportPlugin");
		}

		public override void OnPostInitialization(IOwsContainer container)
		{ }

		public override void OnStartUp(IOwsContainer container)
		{
			var workflowManager = container.Resolve<IWorkflowManager>();
			var commandManager = container.Resolve<IOwsCommandManager>();
			RegisterCommand(workflowManager, commandManager);
		}

		#endregion

		private void RegisterCommand(IWorkflowManager workflowManager, IOwsCommandManager commandManager)
		{
			// Execute performs the OutputOverviewWorkflowStep, and CanExecute asks the workflow
			// manager whether that step may run now; the command state argument is ignored in
			// both.
			_command = commandManager.CreateCommand(
				"ExportModule_GoToOutputPhaseCommand",
				ContextCategory.Application,
				state => workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>(),
				state => workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>()
				);
			// Shortcuts come from a localized resource string and are converted before the command
			// is registered.
			_command.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.GoToOutputPhase);
			commandManager.RegisterCommand(_command, Guid.Empty);
		}
	}
}
