/*
 * Registers the patient-management types with the container across the module's lifecycle phases,
 * then wires them together at start-up. OnPreInitialization registers the management model, the
 * patient management service, the screen facade and the HIPAA configuration controller.
 * OnInitialization registers views, view models and the move-media types. OnPostInitialization
 * binds the "/p" command-line switch, and OnStartUp creates the settings section, registers the
 * display view and starts the screen facade. Later phases resolve types that earlier phases
 * registered, so those registrations must already exist when OnPostInitialization and OnStartUp
 * run.
 */
namespace Evvovik.Presentation.PatientManagement
{
    using System;

    using VelnoLin.Business.MediaManagement;
    using VelnoLin.Business.UserManagement;
    using VelnoLin.Presentation.PatientManagement;
    using VelnoLin.Presentation.PatientManagement.Contracts;
    using VelnoLin.Shell.Contracts.Settings;
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;

    using Evvovik.Business.PatientManagement;
    using Evvovik.Business.PatientManagement.Contracts;
    using Evvovik.Business.Sidexis3GApp.Contracts;
    using Evvovik.PatientManagement.Resources.Properties;
    using Evvovik.Presentation.PatientManagement.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
    using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

    /// <summary>
    /// Defines the patient management module.
    /// </summary>
    [OwsModule(
        ModuleName = "Presentation.PatientManagement",
        DependsOn = new string[] { "Presentation.Sidexis3GApp", "Evvovik.Exposure.Client", "Presentation.MediaDisplay", "Business.MediaManagement" },
        LoadOrder = 5,
        IsLegacy = false)]
    public class PatientManagementModule : OwsModuleBase
    {
        /// <inheritdoc />
        public override Uri ModuleResourceDictionaryUri { get; } = new Uri("pack://application:,,,/Evvovik.Presentation.PatientManagementModule;component/Resources/ModuleResourceDictionary.xaml");

        /// <inheritdoc />
        public override void OnPreInitialization(IOwsContainer container)
        {
            // Each Fluent call hands a configuration callback below to the container, which maps
            // the concrete type to its role interface.
            container.Fluent(this.RegisterPatientManagementModel);
            container.Fluent(this.RegisterPatientManagement);
            container.Fluent(this.RegisterPatientScreenFacade);

            // IPatientManagement is also registered here with Register, in addition to the fluent
            // per-request mapping made just above.
            container.Register<IPatientManagement, PatientManagement>();
            container.RegisterSingletonInstance<IPatientSelectionWorkflowStepContext, PatientScreenFacade>();

            // The controller is built through the constructor that takes a settings manager, a
            // HIPAA configuration gateway and a HIPAA configuration writer, each resolved from the
            // container.
            container.RegisterSingletonInstance<HipaaConfigController>(
                new OwsInjectionConstructor(
                    typeof(ISettingsManager),
                    typeof(IHipaaConfigurationGateway),
                    typeof(IHipaaConfigurationWriter)));
        }

        /// <inheritdoc />
        public override void OnInitialization(IOwsContainer container)
        {
            container.Register<IPatientDisplayView, PatientDisplayView>();
            container.Register<IPatientDisplayViewModel, PatientDisplayViewModel>();

            // The management view and view model are registered as singleton instances, while the
            // editor and list view models below use plain Register.
            container.RegisterSingletonInstance<IPatientManagementView, PatientManagementView>();
            container.RegisterSingletonInstance<IPatientManagementViewModel, PatientManagementViewModel>();
            container.Register<IPatientEditorViewModel, PatientEditorViewModel>();
            container.Register<IPatientListSelectionViewModel, PatientListSelectionViewModel>();
            container.Register<ILastMediaConfigModel, LastMediaConfigModel>();
            container.Register<IPatientCardViewModel, PatientCardViewModel>();
            // OnPostInitialization and OnStartUp both resolve this display model, so it has to be
            // registered in this phase.
            container.RegisterSingletonInstance<IPatientDisplayModel, PatientDisplayModel>();

            container.Register<IMoveMediaViewModel, MoveMediaViewModel>();
            container.Register<IMoveMediaView, MoveMediaView>();
            container.Register<IMoveMediaWorkflow, MoveMediaWorkflow>();
            container.Register<MediaMovedHelper>();
        }

        /// <inheritdoc />
        public override void OnPostInitialization(IOwsContainer container)
        {
            var processManager = container.Resolve<ICommandLineHandler>();
            // Execute on a new CommandLineInterpreter becomes the handler for "/p"; it receives
            // the patient management from pre-initialization and the display model from
            // initialization.
            processManager.RegisterCommand("/p", new CommandLineInterpreter(container.Resolve<IPatientManagement>(), container.Resolve<IPatientDisplayModel>()).Execute);
        }

        /// <inheritdoc />
        public override void OnStartUp(IOwsContainer container)
        {
            var settingsManager = container.Resolve<ISettingsManager>();
            // The same resource string is passed as both the title arguments of the section.
            settingsManager.CreateSection(
                "UiWorkspaceSelect_Patient",
                Resources.PatientSettingsTitle,
                Resources.PatientSettingsTitle,
                new Uri(ModuleResources.PatientSettingsIconUri),
                2);

            var patientDisplayModel = container.Resolve<IPatientDisplayModel>();
            var patientManager = container.Resolve<IPatientManagement>();

            // Hands the resolved display model to the patient management so the display view is
            // known before the screen facade starts.
            patientManager.RegisterPatientDisplayView(patientDisplayModel);

            var patientManagementModel = container.Resolve<PatientManagementModel>();
            var screenFacade = container.Resolve<PatientScreenFacade>();
            // The facade starts with the concrete PatientManagementModel, which is resolved by its
            // class rather than through IPatientManagementModel.
            screenFacade.Start(patientManagementModel);
            // The result is discarded; resolving it here only makes the container construct the
            // controller at start-up.
            container.Resolve<HipaaConfigController>();
        }

        private void RegisterPatientManagement(IContainerConfiguration container)
        {
            container.RegisterType<PatientManagement>().SetRole<IPatientManagement>().PerRequest();
        }

        private void RegisterPatientScreenFacade(IContainerConfiguration container)
        {
            container.RegisterType<PatientScreenFacade>().SetRole<IPatientSelectionWorkflowStepContext>().Singleton();
        }

        // Maps PatientManagementModel to IPatientManagementModel with per-request lifetime, the
        // interface that PatientEditorViewModel.Model is typed as.
        private void RegisterPatientManagementModel(IContainerConfiguration container)
        {
            container.RegisterType<PatientManagementModel>()
                .SetRole<IPatientManagementModel>()
                .PerRequest();
        }
    }
}
