/*
 * Assembles the step setup that drives execution of the server uninstall wizard.
 * GetJobStepProvider turns the wizard's execution context into an action-step context and binds it
 * to an async action step factory inside a ServerUnProvisioningActionStepsConfigurator. It then
 * returns a JobStepProvider that pairs the action steps registered by ProvideActionSteps with two
 * callbacks, one for UI descriptors and one for configuration. ProvideTransitionSteps separately
 * builds the transition step registrar, which holds one step that retrieves the uninstall
 * prerequisites.
 */
namespace Evvovik.Business.Provisioning.ServerUninstallWizard.Execution;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.UnProvisioningSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using Jobs;
using Keys;
using Model;
using Resources = Evvovik.Provisioning.Common.Resources;
using System;

/// <summary>
///     Static class to setup the steps required for the server uninstall wizard execution
/// </summary>
public static class ServerUnProvisioningWizardEngineConfigurator
{
    /// <summary>
    ///     Provides all <see cref="LogicalStepRequest"/> and <see cref="ActionStepFactory"/> for
    ///     the execution of the server uninstall wizard
    /// </summary>
    public static JobStepProvider<ActionStepExecutionContext<LegacyServerUninstallModel>> GetJobStepProvider(WizardStepExecutionContext<LegacyServerUninstallModel> execCtx)
    {
        // The action-step context is built from the wizard context's logger and state data, so
        // action steps log through the same logger and read their requests from that state data
        // rather than from the wizard context itself.
        var acs = new ActionStepExecutionContext<LegacyServerUninstallModel>(execCtx.Logger, execCtx.WizardStateData);
        // The configurator receives a factory bound to acs, so every step it creates shares that
        // single action-step context instead of getting one per step.
        var actionStepConfigurator = new ServerUnProvisioningActionStepsConfigurator<ActionStepExecutionContext<LegacyServerUninstallModel>>(
            new AsyncActionStepFactory<ActionStepExecutionContext<LegacyServerUninstallModel>>(acs)
        );

        // Both callbacks capture execCtx and compare ServerJobId with Guid.Empty each time they
        // are invoked, not once here. A ServerJobId assigned after this provider is built
        // therefore changes the flag: it is true while the id is still all zeros and false once
        // any other Guid is stored.
        return new JobStepProvider<ActionStepExecutionContext<LegacyServerUninstallModel>>(
            ProvideActionSteps(),
            asr => actionStepConfigurator.GetServerJobUiDescriptors(asr, Guid.Empty.Equals(execCtx.WizardStateData.ServerJobId)),
            asr => actionStepConfigurator.ProvideConfiguration(asr, Guid.Empty.Equals(execCtx.WizardStateData.ServerJobId))
        );
    }

    /// <summary>
    ///     Provides all transition steps used in the server uninstall wizard
    /// </summary>
    public static TransitionStepRegistrar ProvideTransitionSteps()
    {
        // The registrar's Register calls chain fluently, and here only one transition step is
        // registered. Its factory lambda creates a new
        // RetriveServerUnprovisioningPrerequisitesStep each time it is invoked, and its messages
        // come from the resource description string.
        return new TransitionStepRegistrar()
            // Retrieve server prerequisites
            .Register(
                TransitionStepKey.RetrieveServerPrerequisites,
                "Retrieve Server Prerequisites",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.TransitionStepRetrieveServerUnprovisioningPrerequisitesDescription),
                () => new RetriveServerUnprovisioningPrerequisitesStep()
            );
    }

    /// <summary>
    ///     Provides all actions steps used in the server uninstall wizard
    /// </summary>
    static ActionStepRegistrar<ActionStepExecutionContext<LegacyServerUninstallModel>> ProvideActionSteps()
    {
        // Registers eight action steps by chaining Register calls. Each entry supplies a
        // ProvisioningStepKey, a display name and messages built from a resource description. It
        // also supplies a factory that ignores its context argument and returns a new step
        // instance, plus a selector that uses the context to fetch that step's request from
        // ActionStepStateData. Adding a step means adding another Register call with a matching
        // request getter on the state data.
        return new ActionStepRegistrar<ActionStepExecutionContext<LegacyServerUninstallModel>>()
            // Unregister the station
            .Register(
                ProvisioningStepKey.UnregisterLegacyStation,
                "Unregister Legacy Station",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepUnregisterLegacyStationDescription),
                execCtx => new UnregisterLegacyStationStep(),
                execCtx => execCtx.ActionStepStateData.GetUnregisterLegacyStationRequest
            )

            // Deregister windows service
            .Register(
                ProvisioningStepKey.DeleteWindowsService,
                "Delete Windows Service",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeleteWindowsServiceDescription),
                execCtx => new WindowsServiceUninstallStep(),
                execCtx => execCtx.ActionStepStateData.GetUninstallWindowsServiceRequest
            )

            // Delete windows user
            .Register(
                ProvisioningStepKey.DeleteWindowsUser,
                "Delete Windows User",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeleteWindowsUserDescription),
                execCtx => new WindowsUserUninstallStep(),
                execCtx => execCtx.ActionStepStateData.GetWindowsUserRequest
            )

            // Delete services URL reservation
            .Register(
                ProvisioningStepKey.ServicesUrlReservation,
                "Delete Services URL Reservation",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeleteApplicationServicesUrlReservationDescription),
                execCtx => new DeleteUrlReservationStep(),
                execCtx => execCtx.ActionStepStateData.GetServicesUrlReservationRequest
            )

            // Uninstall certificate
            .Register(
                ProvisioningStepKey.UninstallCertificate,
                "Uninstall Certificate",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepUninstallCertificateDescription),
                execCtx => new UninstallCertificateStep(),
                execCtx => execCtx.ActionStepStateData.GetUninstallCertificateRequest
            )

            // Remove firewall rules
            .Register(
                ProvisioningStepKey.FirewallRules,
                "Remove Firewall Rules",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeleteFirewallDescription),
                execCtx => new RemoveFirewallRulesStep(),
                execCtx => execCtx.ActionStepStateData.GetFirewallRulesRequest
            )

            // Delete the SQL Server Backup windows task
            .Register(
                ProvisioningStepKey.SqlServerBackup,
                "SQL Server Backup Provisioning",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeleteSqlServerBackupDescription),
                execCtx => new DeleteSqlServerBackupWindowsTaskStep(),
                execCtx => execCtx.ActionStepStateData.GetDeleteSqlServerBackupWindowsTaskRequest
            )

            .Register(
                ProvisioningStepKey.DeleteServerJobData,
                "Delete Server Job",
                JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.Properties.Resources.ProvisioningStepDeleteServerJobDataDescription),
                execCtx => new DeleteServerJobDataStep(),
                execCtx => execCtx.ActionStepStateData.GetDeleteServerJobRequest
            );
    }

}
