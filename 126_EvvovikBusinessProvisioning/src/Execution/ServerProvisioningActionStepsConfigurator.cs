/*
 * Builds the ordered list of server provisioning step prototypes for a job and turns it into
 * either executable async action steps or UI descriptors. The static GetServerJobPrototypes picks
 * a fixed sequence of step keys from the context's provisioning mode and resolves each one through
 * the supplied registrar. ProvideConfiguration maps that sequence through the stored factory,
 * while GetServerJobUiDescriptors maps the same sequence to descriptors. Both therefore show the
 * same steps in the same order for a given registrar and context. The only state kept between
 * calls is the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models;

namespace Evvovik.Business.Provisioning.Execution
{
    /// <summary>
    /// Generic over the execution context so the registrar, prototypes and factory all agree on one
    /// context type. The class adds no behaviour of its own beyond choosing and ordering step keys
    /// per mode.
    /// </summary>
    public class ServerProvisioningActionStepsConfigurator<TActionStepExecutionContext>
    {
        /// <summary>
        /// Used only by ProvideConfiguration. The UI descriptor path and the static prototype
        /// builder never touch it.
        /// </summary>
        private readonly AsyncActionStepFactory<TActionStepExecutionContext> _factory;

        /// <summary>Initialization of a new <see cref="ServerProvisioningActionStepsConfigurator{TActionStepExecutionContext}" />.</summary>
        public ServerProvisioningActionStepsConfigurator(AsyncActionStepFactory<TActionStepExecutionContext> factory)
        {
            // The factory is stored without a null check. A null factory would surface only when
            // the sequence returned by ProvideConfiguration is enumerated, because the lambda
            // dereferences it then.
            _factory = factory;

            switch (InstallationType.Install)
            {
                case InstallationType.None:
                case InstallationType.Install:
                case InstallationType.Repair:
                case InstallationType.Update:
                case InstallationType.Uninstall:
                case InstallationType.Migration:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>Returns the action steps of the server job.</summary>
        public IEnumerable<AsyncActionStep> ProvideConfiguration(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, ServerProvisioningJobStepPrototypeContext context)
        {
            // Registrar lookups run immediately, since GetServerJobPrototypes returns a filled
            // List. Select is deferred, though, so CreateAsyncActionStep runs only when the caller
            // enumerates. It runs again on every enumeration, giving new step objects each time
            // unless the caller materializes the result.
            return GetServerJobPrototypes(actionRegistrar, context).Select(prototype => _factory.CreateAsyncActionStep(prototype));
        }

        /// <summary>Returns all UI descriptors for the given job configurator.</summary>
        public IEnumerable<JobStepUIDescriptor> GetServerJobUiDescriptors(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, ServerProvisioningJobStepPrototypeContext context)
        {
            // Builds the prototype list again on every call, just like ProvideConfiguration.
            // Descriptors come straight from each prototype with GetUIDescriptor, in the same
            // order the steps would be created.
            return GetServerJobPrototypes(actionRegistrar, context).Select(prototype => prototype.GetUIDescriptor());
        }

        /// <summary> Returns the server job prototype collection.</summary>
        public static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetServerJobPrototypes(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, ServerProvisioningJobStepPrototypeContext context)
        {
            // A new list is made on every call, so callers never share or change each other's
            // results.
            List<ActionStepPrototype<TActionStepExecutionContext>> provisioningStepPrototypes = new List<ActionStepPrototype<TActionStepExecutionContext>>();

            // The mode alone decides which steps are included and in what order. The only other
            // input that changes the result is ImportDemoDataRequested, and it is read only in the
            // FirstInstallation branch.
            switch (context.ProvisioningMode)
            {
                case ProvisioningMode.FirstInstallation:
                    // FirstInstallation yields 22 prototypes, or 23 when demo data is requested.
                    // The order in which keys are added is exactly the order consumers receive, so
                    // moving a line changes the sequence of steps.
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsUser));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.MediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateMediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.LocalSqlServerInstanceTcpPortAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerLoginAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateLegacyDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateLegacyDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.HibernateConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RegisterLegacyStation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServerConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServicesUrlReservation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.InstallCertificate));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.FirewallRules));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RabbitMQServerConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsService));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerBackup));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteServiceDiscoveryFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteDeploymentShareRegistryValue));

                    // Demo data import is optional only here, and it is placed after all setup
                    // steps and before PersistServerJobData. No other mode ever includes
                    // ImportDemoData.
                    if (context.ImportDemoDataRequested)
                    {
                        provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ImportDemoData));
                    }

                    // PersistServerJobData is the last entry in every branch. A new step added to
                    // any mode should go above it to keep that ordering.
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PersistServerJobData));
                    break;

                // Update yields 16 prototypes. Compared with FirstInstallation it leaves out
                // LocalSqlServerInstanceTcpPortAdjustment, CreateLegacyDatabase,
                // PopulateLegacyDatabase, RegisterLegacyStation, SqlServerBackup and
                // WriteDeploymentShareRegistryValue, and it never adds demo data.
                case ProvisioningMode.Update:
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsUser));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.MediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateMediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerLoginAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.HibernateConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServerConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServicesUrlReservation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.InstallCertificate));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.FirewallRules));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RabbitMQServerConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsService));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteServiceDiscoveryFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PersistServerJobData));
                    break;

                // XgMigration yields 27 prototypes. It is the Repair sequence with three extra
                // steps after WindowsService and PersistMigrationStatus just before
                // PersistServerJobData.
                case ProvisioningMode.XgMigration:
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsUser));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.MediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateMediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.LocalSqlServerInstanceTcpPortAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerLoginAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateLegacyDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateLegacyDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.HibernateConfiguration));
                    // HibernateAdminConfiguration appears only in the XgMigration and Repair
                    // branches, right after HibernateConfiguration.
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.HibernateAdminConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RegisterLegacyStation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServerConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServicesUrlReservation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.InstallCertificate));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.FirewallRules));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RabbitMQServerConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsService));
                    // ComUnregistration, XgServerConfigurationMigration and XgVirtualization are
                    // unique to this mode. They are added after WindowsService and before
                    // SqlServerBackup.
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ComUnregistration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.XgServerConfigurationMigration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.XgVirtualization));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerBackup));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteServiceDiscoveryFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteDeploymentShareRegistryValue));
                    // PersistMigrationStatus is unique to XgMigration and is added just before the
                    // shared final PersistServerJobData step.
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PersistMigrationStatus));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PersistServerJobData));
                    break;

                // Repair yields 23 prototypes. This is the FirstInstallation sequence without the
                // optional demo data, plus HibernateAdminConfiguration after
                // HibernateConfiguration.
                case ProvisioningMode.Repair:
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsUser));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.MediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateMediaShare));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.LocalSqlServerInstanceTcpPortAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerLoginAdjustment));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.CreateLegacyDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PopulateLegacyDatabase));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.HibernateConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.HibernateAdminConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RegisterLegacyStation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServerConfigurationFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.ServicesUrlReservation));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.InstallCertificate));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.FirewallRules));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.RabbitMQServerConfiguration));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WindowsService));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.SqlServerBackup));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteServiceDiscoveryFile));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.WriteDeploymentShareRegistryValue));
                    provisioningStepPrototypes.Add(actionRegistrar.Get(ProvisioningStepKey.PersistServerJobData));
                    break;

                // Any ProvisioningMode value without a branch above lands here. It throws instead
                // of returning an empty list, and the message includes the value. A new mode
                // therefore needs its own case before any job can be configured for it.
                default:
                    throw new InvalidOperationException($"Unexpected provisioning mode '{context.ProvisioningMode}' on configuring server provisioning job.");
            }

            // The caller receives the List instance itself, typed as IEnumerable. Both instance
            // methods enumerate it through Select.
            return provisioningStepPrototypes;
        }
    }
}
