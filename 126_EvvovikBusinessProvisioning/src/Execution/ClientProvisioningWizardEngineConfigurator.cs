/*
 * Connects legacy client provisioning to the job engine by registering one transition step and a
 * fixed catalogue of action steps. Each action step pairs a step factory with a selector that
 * reads its request from the shared action-step state. GetJobStepProvider builds an action-step
 * context from the wizard's logger and state data. It passes that context, through an async step
 * factory, to a configurator. It then returns a provider that joins the action-step catalogue with
 * two configurator callbacks, both driven by the wizard's provisioning mode. The class is static
 * and keeps no state of its own, so every call builds fresh registrars.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Jobs;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Resources = Evvovik.Provisioning.Common.Resources;

namespace Evvovik.Business.Provisioning.Execution;

/// <summary>
/// Holds only factory methods. The wizard side supplies prerequisites through
/// ProvideTransitionSteps, and the job side supplies action steps through GetJobStepProvider.
/// </summary>
public static class ClientProvisioningWizardEngineConfigurator
{
    /// <summary>
    /// Builds the provider for one wizard execution. The result is tied to execCtx, whose logger
    /// and state data flow into the action-step context and whose provisioning mode is read by both
    /// callbacks.
    /// </summary>
    public static JobStepProvider<ActionStepExecutionContext<LegacyClientProvisioningModel>> GetJobStepProvider(WizardStepExecutionContext<LegacyClientProvisioningModel> execCtx)
    {
        // The action-step context is given the wizard's logger and state data, so steps run by the
        // job engine see the same data that the wizard collected.
        var actionStepExecCtx = new ActionStepExecutionContext<LegacyClientProvisioningModel>(execCtx.Logger, execCtx.WizardStateData);
        // The configurator creates steps only through this factory, which is bound to the context
        // built above.
        var stepConfigurator = new ClientProvisioningActionStepsConfigurator<ActionStepExecutionContext<LegacyClientProvisioningModel>>(new AsyncActionStepFactory<ActionStepExecutionContext<LegacyClientProvisioningModel>>(actionStepExecCtx));

        // The lambdas capture execCtx itself rather than a copy of ProvisioningMode, so each call
        // reads the mode as it stands in WizardStateData at that time.
        return new JobStepProvider<ActionStepExecutionContext<LegacyClientProvisioningModel>>(ProvideActionSteps(),

                                   // = Client Jobeditor UI
                                   asr => stepConfigurator.GetClientJobUiDescriptors(asr, execCtx.WizardStateData.ProvisioningMode),

                                   // & Possibly dynamic steps executed by the client job runner.
                                   asr => stepConfigurator.ProvideConfiguration(asr, execCtx.WizardStateData.ProvisioningMode));
    }

    /// <summary>
    /// Returns a new registrar with a single entry. The lambda only captures the logger, so a
    /// RetrieveClientPrerequisitesStep is created when the registrar invokes it, not at
    /// registration.
    /// </summary>
    public static TransitionStepRegistrar ProvideTransitionSteps(ILogger logger)
    {
        // Registration takes the key, a display name, step messages built from a localized
        // description, and a factory for the step.
        return new TransitionStepRegistrar()
                   .Register(TransitionStepKey.RetrieveClientPrerequisites,
                        "Retrieve Client Prerequisites",
                        JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.TransitionStepRetrieveClientPrerequisitesDescription),
                        () => new RetrieveClientPrerequisitesStep(logger));
    }

    /// <summary>
    /// Lists the action steps the job engine can resolve by ProvisioningStepKey. Every entry takes
    /// the same shape: key, display name, messages from a resource description, a step factory, and
    /// a request selector.
    /// </summary>
    private static ActionStepRegistrar<ActionStepExecutionContext<LegacyClientProvisioningModel>> ProvideActionSteps()
    {
        // Each step factory ignores its context and creates a parameterless step, so all per-run
        // input comes from the selector reading execCtx.ActionStepStateData. The x32 and x64
        // install location entries both use FolderPermissionStep. They differ only in their
        // request selector and description resource, so adding another folder permission target
        // means adding a key, a description and a state accessor, not a new step class.
        return new ActionStepRegistrar<ActionStepExecutionContext<LegacyClientProvisioningModel>>()
              .Register(ProvisioningStepKey.ComRegistration, "COM Registration", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepComRegistrationDescription),
                   execCtx => new ComRegistrationStep(), execCtx => execCtx.ActionStepStateData.GetComRegistrationRequest)
              .Register(ProvisioningStepKey.ComUnregistration, "COM Unregistration", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepComUnregistrationDescription),
                   execCtx => new ComUnregistrationStep(), execCtx => execCtx.ActionStepStateData.GetComUnregistrationRequest)
              .Register(ProvisioningStepKey.ConfigurationFile, "Configuration File Provisioning", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepConfigurationFileDescription),
                   execCtx => new ConfigurationFileStep(), execCtx => execCtx.ActionStepStateData.GetConfigurationFileRequest)
              .Register(ProvisioningStepKey.RabbitMQClientConfiguration, "RabbitMQ Client configuration", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepRabbitMQClientConfigurationDescription),
                   execCtx => new RabbitMQClientConfigurationStep(), execCtx => execCtx.ActionStepStateData.GetRabbitMqClientConfigurationRequest)
              .Register(ProvisioningStepKey.DeployViewerSetup, "Deploy Viewer Setup", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeployViewerSetupDescription),
                   execCtx => new DeployViewerSetupStep(), execCtx => execCtx.ActionStepStateData.GetDeployViewerSetupRequest)
              .Register(ProvisioningStepKey.InstallLocationX32Permissions, "Install Location x32 Permissions", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepLegacyFolderPermissionDescription),
                   execCtx => new FolderPermissionStep(), execCtx => execCtx.ActionStepStateData.GetInstallLocationX32PermissionRequest)
              .Register(ProvisioningStepKey.InstallLocationX64Permissions, "Install Location x64 Permissions", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepSidexisFolderPermisionDescription),
                   execCtx => new FolderPermissionStep(), execCtx => execCtx.ActionStepStateData.GetInstallLocationX64PermissionRequest)
              .Register(ProvisioningStepKey.LegacyConfigurationFile, "Legacy Configuration File Provisioning", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepLegacyConfigurationFileDescription),
                   execCtx => new LegacyConfigurationFileStep(), execCtx => execCtx.ActionStepStateData.GetLegacyConfigurationFileRequest)
              .Register(ProvisioningStepKey.PersistClientJobData, "Persist Client Job", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepPersistClientJobDataDescription),
                   execCtx => new PersistJobDataStep(), execCtx => execCtx.ActionStepStateData.GetPersistJobDataRequest)
              .Register(ProvisioningStepKey.OdbcDatasource, "ODBC Datasource", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepOdbcDatasourceDescription),
                   execCtx => new OdbcDatasourceStep(), execCtx => execCtx.ActionStepStateData.GetOdbcDatasourceRequest)
              .Register(ProvisioningStepKey.RegisterLegacyStation, "Register Legacy Station", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepRegisterLegacyStationDescription),
                   execCtx => new RegisterLegacyStationStep(), execCtx => execCtx.ActionStepStateData.GetRegisterLegacyStationRequest)
              .Register(ProvisioningStepKey.RestoreLegacyFolder, "Restore Legacy Folder", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepRestoreLegacyFolderDescription),
                   execCtx => new RestoreLegacyFolderStep(), execCtx => execCtx.ActionStepStateData.GetRestoreLegacyFolderRequest)
              .Register(ProvisioningStepKey.XgClientConfigurationMigration, "XG Client Configuration Migration", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepXgClientConfigurationMigrationDescription),
                   execCtx => new XgClientConfigurationMigrationStep(), execCtx => execCtx.ActionStepStateData.GetXgClientConfigurationMigrationRequest)
              .Register(ProvisioningStepKey.XgVirtualization, "XG Virtualization", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepXgVirtualizationDescription),
                   execCtx => new XgVirtualizationStep(), execCtx => execCtx.ActionStepStateData.GetXgVirtualizationRequest);
    }
}
