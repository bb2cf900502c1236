/*
 * Plugs the import feature into the host application in three stages. OnPreInitialization
 * registers the import view models, helpers, wizard and adapter as singletons. OnInitialization
 * wraps the shared SelectFilesModel in an ImportDevice and hands it to the device manager.
 * OnStartUp starts the WPF adapter and builds a CommandLineInterpreter from resolved services,
 * then registers its Execute method with the command-line handler.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.ImportModule.Device;
using Evvovik.ImportModule.Helper;
using Evvovik.ImportModule.PatientAssignment;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System;
using System.Collections.Generic;

namespace Evvovik.ImportModule;

[OwsModule(
    ModuleName = "ImportModule",
    DependsOn = new[] { "GrayScaleEditorModule", "CadCamEditorModule" },
    IsLegacy = false,
    LoadOrder = 100000
)]
public class ImportModule : OwsModuleBase
{
    public override Uri ModuleResourceDictionaryUri => new("pack://application:,,,/Evvovik.ImportModule;component/Resources/ModuleResourceDictionary.xaml");

    public override void OnPreInitialization(IOwsContainer container)
    {
        // These registrations must exist before OnInitialization and OnStartUp resolve
        // SelectFilesModel, ImportWizard and WpfEnvironmentToImportAdapter.
        container.RegisterSingletonInstance<ImportViewModel>();
        container.RegisterSingletonInstance<PatientSelectionScreenViewModel>();
        container.RegisterSingletonInstance<FoundPatientsListViewModel>();
        container.RegisterSingletonInstance<SelectFilesModel>();
        container.RegisterSingletonInstance<FileImportHelper>();
        container.RegisterSingletonInstance<ImportWizard>();
        container.RegisterSingletonInstance<WpfEnvironmentToImportAdapter>();
    }

    public override void OnInitialization(IOwsContainer container)
    {
        // Because SelectFilesModel is a singleton, the device works on the same instance as every
        // other resolver of that type.
        var device = new ImportDevice(container.Resolve<SelectFilesModel>());
        container.Resolve<IDeviceManager>().RegisterDevice(device);
    }

    public override void OnStartUp(IOwsContainer container)
    {
        container.Resolve<WpfEnvironmentToImportAdapter>().Run();

        // Only this delegate holds the interpreter built here, and it stays bound to that one
        // instance.
        Action<List<string>> execute =
            new CommandLineInterpreter(
                    container.Resolve<ImportWizard>(),
                    container.Resolve<IImportWorker>(),
                    container.Resolve<ILoggerService>(),
                    container.Resolve<IAppClosable>(),
                    container.Resolve<Func<IProgressSequence>>(),
                    container.Resolve<IOwsEventAggregator>(),
                    container.Resolve<IMediaImportListener>())
                .Execute;

        // The delegate is registered under the pattern "*" and receives the arguments as a list of
        // strings.
        container.Resolve<ICommandLineHandler>().RegisterCommand("*", execute);
    }
}
