/*
 * Builds the step catalogue and wiring that a server provisioning wizard needs to run its job
 * against a LegacyServerProvisioningModel. GetJobStepProvider turns the wizard's execution context
 * into an action-step context, wraps it in a step configurator, and hands back a JobStepProvider
 * that combines the action-step registrar with two callbacks for UI descriptors and configuration.
 * ProvideActionSteps maps each ProvisioningStepKey to a display name, resource-based messages, a
 * step factory and a selector for that step's request in the shared state data.
 * ProvideTransitionSteps builds a separate registrar of validation and prerequisite steps keyed by
 * TransitionStepKey, which GetJobStepProvider does not include.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;

using Evvovik.Business.Provisioning.Jobs;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Execution
{
    /// <summary>
    /// Static and stateless: every call builds new registrars, contexts and configurators, so
    /// nothing is shared between two wizard runs unless a caller keeps the returned objects.
    /// </summary>
    public static class ServerProvisioningWizardEngineConfigurator
    {
        /// <summary>
        /// The wizard context must carry a non-null Logger and WizardStateData, since both are read
        /// straight away without checks. The returned provider holds the registrar from
        /// ProvideActionSteps plus two lambdas that close over the configurator and prototype
        /// context built here, so those objects live as long as the provider does.
        /// </summary>
        public static JobStepProvider<ActionStepExecutionContext<LegacyServerProvisioningModel>> GetJobStepProvider(WizardStepExecutionContext<LegacyServerProvisioningModel> execCtx)
        {
            // The action-step context is built from the same Logger and WizardStateData object as
            // the wizard context, so steps that read state through it work on the wizard's own
            // model instance, not on a separate one.
            var actionStepExecCtx = new ActionStepExecutionContext<LegacyServerProvisioningModel>(execCtx.Logger, execCtx.WizardStateData);

            // The configurator is tied to an async step factory bound to the action-step context
            // made just above. That binding is how the configuration and UI descriptor callbacks
            // reach the wizard state, so this line must run after that context exists.
            var actionStepConfigurator = new ServerProvisioningActionStepsConfigurator<ActionStepExecutionContext<LegacyServerProvisioningModel>>(new AsyncActionStepFactory<ActionStepExecutionContext<LegacyServerProvisioningModel>>(actionStepExecCtx));

            // The prototype context is filled once, when the provider is built, and later reads
            // use these copied values. The local-host test on the SQL Server setting runs only
            // here, so if the user changes the SQL Server after this call,
            // IsSqlServerInstanceOnLocalHost keeps the old answer until GetJobStepProvider is
            // called again.
            var jobStepPrototypeContext = new ServerProvisioningJobStepPrototypeContext
            {
                ProvisioningMode = execCtx.WizardStateData.ProvisioningMode,
                ImportDemoDataRequested = execCtx.WizardStateData.ImportDemoData,
                IsSqlServerInstanceOnLocalHost = NetworkHostHandler.IsOnLocalHost(execCtx.WizardStateData.SqlServer)
            };

            // The registrar is built from the wizard context's Logger, so the RabbitMQ step gets
            // the same logger as the rest of the run. Both callbacks get the value the provider
            // passes as asr and forward it, together with the one shared prototype context, to the
            // configurator. One call yields the UI descriptors and the other the configuration.
            return new JobStepProvider<ActionStepExecutionContext<LegacyServerProvisioningModel>>(
                ProvideActionSteps(execCtx.Logger),
                asr => actionStepConfigurator.GetServerJobUiDescriptors(asr, jobStepPrototypeContext),
                asr => actionStepConfigurator.ProvideConfiguration(asr, jobStepPrototypeContext)
            );
        }

        /// <summary>
        /// The logger parameter is captured only by the RabbitMQ server configuration step's
        /// factory. The server configuration file step instead takes its logger from the execution
        /// context passed in when that step is created. Changing where one of them gets its logger
        /// does not affect the other.
        /// </summary>
        public static ActionStepRegistrar<ActionStepExecutionContext<LegacyServerProvisioningModel>> ProvideActionSteps(ILogger logger)
        {
            // Each Register call takes five things: the key, a literal display name, messages
            // built from a resource description, a factory lambda, and a selector that reads this
            // step's request from ActionStepStateData. The factories make a new step instance each
            // time they are invoked, and most ignore their context argument. CreateDatabaseStep
            // serves both CreateDatabase and CreateLegacyDatabase, and HibernateConfigurationStep
            // serves both Hibernate keys. Those pairs differ only in the request their selector
            // picks, so to add a variant of an existing step, register a new key with its own
            // request selector.
            return new ActionStepRegistrar<ActionStepExecutionContext<LegacyServerProvisioningModel>>()
                .Register(
                    ProvisioningStepKey.ServicesUrlReservation,
                    "Application Services URL Reservation",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepApplicationServicesUrlReservationDescription),
                    execCtx => new UrlReservationStep(),
                    execCtx => execCtx.ActionStepStateData.GetServicesUrlReservationRequest)
                .Register(
                    ProvisioningStepKey.ComUnregistration,
                    "COM Unregistration",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepComUnregistrationDescription),
                    execCtx => new ComUnregistrationStep(),
                    execCtx => execCtx.ActionStepStateData.GetComUnregistrationRequest)
                .Register(
                    ProvisioningStepKey.ConfigurationFile,
                    "Configuration File Provisioning",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepConfigurationFileDescription),
                    execCtx => new ConfigurationFileStep(),
                    execCtx => execCtx.ActionStepStateData.GetConfigurationFileRequest)
                .Register(
                    ProvisioningStepKey.ServerConfigurationFile,
                    "Server Configuration File Provisioning",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepServerConfigurationFileDescription),
                    execCtx => new ServerConfigurationFileStep(execCtx.Logger),
                    execCtx => execCtx.ActionStepStateData.GetAdjustServerConfigurationFilesRequest)
                .Register(ProvisioningStepKey.RabbitMQServerConfiguration, "RabbitMQ Server Configuration", JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepRabbitMQServerConfigurationDescription), execCtx => new RabbitMQServerConfigurationStep(logger), execCtx => execCtx.ActionStepStateData.GetRabbitMqServerConfigurationRequest)
                .Register(
                    ProvisioningStepKey.CreateDatabase,
                    "Create Database",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepCreateDatabaseDescription),
                    execCtx => new CreateDatabaseStep(),
                    execCtx => execCtx.ActionStepStateData.GetCreateDatabaseRequest)
                .Register(
                    ProvisioningStepKey.CreateLegacyDatabase,
                    "Create Legacy Database",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepCreateLegacyDatabaseDescription),
                    execCtx => new CreateDatabaseStep(),
                    execCtx => execCtx.ActionStepStateData.GetCreateLegacyDatabaseRequest)
                .Register(
                    ProvisioningStepKey.FirewallRules,
                    "Firewall Rules",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepFirewallDescription),
                    execCtx => new FirewallRulesStep(),
                    execCtx => execCtx.ActionStepStateData.GetFirewallRulesRequest)
                .Register(
                    ProvisioningStepKey.HibernateConfiguration,
                    "Hibernate Configuration",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepHibernateConfigurationDescription),
                    execCtx => new HibernateConfigurationStep(),
                    execCtx => execCtx.ActionStepStateData.GetHibernateConfigurationRequest)
                .Register(
                    ProvisioningStepKey.HibernateAdminConfiguration,
                    "Hibernate Admin Configuration",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepHibernateAdminConfigurationDescription), execCtx => new HibernateConfigurationStep(),
                    execCtx => execCtx.ActionStepStateData.GetHibernateAdminConfigurationRequest)
                .Register(ProvisioningStepKey.ImportDemoData,
                    "Import Demo Data",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepImportDemoDataDescription),
                    execCtx => new ImportDemoDataStep(),
                    execCtx => execCtx.ActionStepStateData.GetImportDemoDataRequest)
                .Register(ProvisioningStepKey.InstallCertificate,
                    "Install Certificate",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepInstallCertificateDescription),
                    execCtx => new InstallCertificateStep(),
                    execCtx => execCtx.ActionStepStateData.GetInstallCertificateRequest)
                .Register(ProvisioningStepKey.MediaShare,
                    "Media Share Provisioning",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepMediaShareDescription),
                    execCtx => new MediaShareStep(),
                    execCtx => execCtx.ActionStepStateData.GetMediaShareRequest)
                .Register(ProvisioningStepKey.PersistMigrationStatus,
                    "Persist Migration Status",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepPersistMigrationStatusDescription),
                    execCtx => new PersistMigrationStatusStep(),
                    execCtx => execCtx.ActionStepStateData.GetPersistMigrationStatusRequest)
                .Register(ProvisioningStepKey.PersistServerJobData,
                    "Persist Server Job",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepPersistServerJobDataDescription),
                    execCtx => new PersistJobDataStep(),
                    execCtx => execCtx.ActionStepStateData.GetPersistJobDataRequest)
                .Register(
                    ProvisioningStepKey.PopulateDatabase,
                    "Populate Database",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepPopulateDatabaseDescription),
                    execCtx => new PopulateDatabaseStep(),
                    execCtx => execCtx.ActionStepStateData.GetPopulateDatabaseRequest)
                .Register(
                    ProvisioningStepKey.PopulateLegacyDatabase,
                    "Populate Legacy Database",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepPopulateLegacyDatabaseDescription),
                    execCtx => new PopulateLegacyDatabaseStep(),
                    execCtx => execCtx.ActionStepStateData.GetPopulateLegacyDatabaseRequest)
                .Register(
                    ProvisioningStepKey.PopulateMediaShare,
                    "Populate Media Share",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepPopulateMediaShareDescription),
                    execCtx => new PopulateMediaShareStep(),
                    execCtx => execCtx.ActionStepStateData.GetPopulateMediaShareRequest)
                .Register(
                    ProvisioningStepKey.RegisterLegacyStation,
                    "Register Legacy Station",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepRegisterLegacyStationDescription),
                    execCtx => new RegisterLegacyStationStep(),
                    execCtx => execCtx.ActionStepStateData.GetRegisterLegacyStationRequest)
                .Register(
                    ProvisioningStepKey.SqlServerBackup,
                    "SQL Server Backup Provisioning",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepSqlServerBackupDescription),
                    execCtx => new CreateSqlServerBackupWindowsTaskStep(),
                    execCtx => execCtx.ActionStepStateData.GetCreateSqlServerBackupWindowsTaskRequest)
                .Register(
                    ProvisioningStepKey.LocalSqlServerInstanceTcpPortAdjustment,
                    "Local SQL Server instance tcp port adjustment",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepLocalSqlServerInstanceTcpPortAdjustmentDescription),
                    execCtx => new LocalSqlServerInstanceTcpPortAdjustmentStep(),
                    execCtx => execCtx.ActionStepStateData.GetLocalSqlServerInstanceTcpPortAdjustmentRequest)
                .Register(
                    ProvisioningStepKey.SqlServerLoginAdjustment,
                    "SQL Server login adjustment",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepSqlServerLoginAdjustmentDescription),
                    execCtx => new SqlServerLoginAdjustmentStep(),
                    execCtx => execCtx.ActionStepStateData.GetSqlServerLoginAdjustmentRequest)
                .Register(
                    ProvisioningStepKey.WindowsService,
                    "Windows Service Provisioning",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepWindowsServiceDescription),
                    execCtx => new WindowsServiceStep(),
                    execCtx => execCtx.ActionStepStateData.GetWindowsServiceRequest)
                .Register(
                    ProvisioningStepKey.WindowsUser,
                    "Windows User Provisioning",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepWindowsUserDescription),
                    execCtx => new WindowsUserStep(),
                    execCtx => execCtx.ActionStepStateData.GetWindowsUserRequest)
                .Register(
                    ProvisioningStepKey.WriteDeploymentShareRegistryValue,
                    "Write Deployment Share Registry Value",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepWriteDeploymentShareRegistryValueDescription),
                    execCtx => new WriteDeploymentShareRegistryValueStep(),
                    execCtx => execCtx.ActionStepStateData.GetWriteDeploymentShareRegistryValueRequest)
                .Register(
                    ProvisioningStepKey.WriteServiceDiscoveryFile,
                    "Write Service Discovery File",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepWriteServiceDiscoveryFileDescription),
                    execCtx => new WriteServiceDiscoveryFileStep(),
                    execCtx => execCtx.ActionStepStateData.GetWriteServiceDiscoveryFileRequest)
                .Register(
                    ProvisioningStepKey.XgServerConfigurationMigration,
                    "XG Server Configuration Migration",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepXgServerConfigurationMigrationDescription),
                    execCtx => new XgServerConfigurationMigrationStep(),
                    execCtx => execCtx.ActionStepStateData.GetXgServerConfigurationMigrationRequest
                )
                .Register(
                    ProvisioningStepKey.XgVirtualization,
                    "XG Virtualization",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepXgVirtualizationDescription),
                    execCtx => new XgVirtualizationStep(),
                    execCtx => execCtx.ActionStepStateData.GetXgVirtualizationRequest
                )
                .Register(ProvisioningStepKey.RestartSidexisWindowsService,
                    "Restart sidexis windows service",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.ProvisioningStepRestartWindowsServiceDescription),
                    execCtx => new RestartWindowsServiceStep(),
                    execCtx => execCtx.ActionStepStateData.GetRestartWindowsServiceRequest
                    );

        }

        /// <summary>
        /// Transition steps are built without an execution context: their factories take no
        /// arguments, so state has to reach them some other way than through this registrar. The
        /// logger is captured only by the prerequisites retrieval step.
        /// </summary>
        public static TransitionStepRegistrar ProvideTransitionSteps(ILogger logger)
        {
            // Three keys are registered: database server validation, media share validation and
            // server prerequisite retrieval. Each has a literal display name, resource-based
            // messages and a parameterless factory that returns a new step instance on every
            // invocation.
            return new TransitionStepRegistrar()
                .Register(
                    TransitionStepKey.Database,
                    "Database Server Validation",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.TransitionStepDatabaseServerValidationDescription),
                    () => new DatabaseServerValidationStep()
                )
                .Register(
                    TransitionStepKey.MediaShare,
                    "Media Share Validation",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.TransitionStepMediaShareValidationDescription),
                    () => new MediaShareValidationStep()
                )
                .Register(
                    TransitionStepKey.RetrieveServerPrerequisites,
                    "Retrieve Server Prerequisites",
                    JobStepMessagesFactory.CreateJobStepMessagesByDescription(Resources.TransitionStepRetrieveServerPrerequisitesDescription),
                    () => new RetrieveServerPrerequisitesStep(logger)
                );
        }
    }
}
