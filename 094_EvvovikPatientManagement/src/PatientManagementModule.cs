/*
 * Declares the patient management module, which the host loads after the four modules it names as
 * dependencies and then calls through its lifecycle hooks. Pre-initialization registers shared
 * singletons (transitory settings, the patient model, the facade exposed as the patient selection
 * step context, and the HIPAA configuration controller) so other modules can resolve them.
 * Initialization registers the views, view models and move-media workflow types.
 * Post-initialization binds the "/p" command-line switch to an interpreter over the model.
 * Start-up adds the patient settings section and resolves the facade and controller so they are
 * created.
 */
using System;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.PatientManagement.Contracts;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.View;
using Evvovik.PatientManagement.ViewModel;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using PatientResources = Evvovik.PatientManagement.Resources.Properties.Resources;
using PatientModuleResources = Evvovik.PatientManagement.Resources.Properties.ModuleResources;

namespace Evvovik.PatientManagement
{
  /// <summary>
  /// Module entry point for the patient management.
  /// </summary>
  [OwsModule(ModuleName = "Evvovik.PatientManagement", DependsOn = new string[] { "Business.Sidexis3GApp", "Evvovik.Exposure.Client", "Evvovik.MediaDisplay", "Business.MediaManagement" }, LoadOrder = 5, IsLegacy = false)]
  public class PatientManagementModule : OwsModuleBase
  {
    // Built once in the constructor and handed out unchanged by ModuleResourceDictionaryUri.
    private readonly Uri _moduleResourceDictionaryUri;

    /// <summary>
    /// Class constructor
    /// </summary>
    public PatientManagementModule()
    {
      // A WPF pack URI that points at a XAML resource compiled into this module's assembly.
      _moduleResourceDictionaryUri = new Uri("pack://application:,,,/Evvovik.PatientManagementModule;component/Resources/ModuleResourceDictionary.xaml");
    }

    /// <summary>
    /// Uri of the resource dictionary of this module
    /// </summary>
    public override Uri ModuleResourceDictionaryUri
    {
      get { return _moduleResourceDictionaryUri; }
    }

    /// <summary>
    /// Registers the singletons needed by the other modules.
    /// </summary>
    public override void OnPreInitialization(IOwsContainer container)
    {
      container.RegisterSingletonInstance<ITransitoryPatientManagementSettings, TransitoryPatientManagementSettings>();
      container.RegisterSingletonInstance<PatientManagementModel>();
      // Other modules depend on the interface; the concrete facade type is also resolved at
      // start-up.
      container.RegisterSingletonInstance<IPatientSelectionWorkflowStepContext, PatientManagementFacade>();
      container.RegisterSingletonInstance<HipaaConfigController, HipaaConfigController>();
    }

    /// <summary>
    /// Registers the views, view models and services of this module.
    /// </summary>
    public override void OnInitialization(IOwsContainer container)
    {
      container.RegisterSingletonInstance<PatientRegistrationDisplayView>();
      container.RegisterSingletonInstance<PatientRegistrationDisplayViewModel>();
      container.RegisterSingletonInstance<PatientManagementUiInteractionService>();
      container.Register<PatientManagementView>();
      container.Register<PatientManagementViewModel>();
      container.Register<LastMediaConfigModel>();
      container.Register<PatientEditorViewModel>();
      container.Register<PatientCardViewModel>();
      container.Register<MediaCollectionItemViewModel>();
      container.Register<MediaSessionViewModel>();
      container.Register<MoveMediaViewModel>();
      container.Register<IMoveMediaWorkflow, MoveMediaWorkflow>();
      container.Register<MoveMediaPatientSelectionStepViewModel>();
      container.Register<MediaMovedHelper>();
    }

    /// <summary>
    /// Registers the command line switch "/p patientid".
    /// </summary>
    public override void OnPostInitialization(IOwsContainer container)
    {
      // The interpreter gets the model singleton, so this relies on OnPreInitialization having
      // registered it first.
      var interpreter = new CommandLineInterpreter(container.Resolve<PatientManagementModel>());
      // Arguments that follow "/p" on the command line are passed to interpreter.Execute.
      container.Resolve<ICommandLineHandler>().RegisterCommand("/p", interpreter.Execute);
    }

    /// <summary>
    /// Creates the settings section and starts the services of this module.
    /// </summary>
    public override void OnStartUp(IOwsContainer container)
    {
      var settingsManager = container.Resolve<ISettingsManager>();
      // The section key and the resource title and icon decide how the patient workspace entry
      // appears in the settings UI.
      settingsManager.CreateSection("UiWorkspaceSelect_Patient", PatientResources.PatientSettingsTitle, PatientResources.PatientSettingsTitle, new Uri(PatientModuleResources.PatientSettingsIconUri), 2);

      // The returned instances are discarded; these calls only make the container create them at
      // start-up.
      container.Resolve<PatientManagementFacade>();
      container.Resolve<HipaaConfigController>();
    }
  }
}
