/*
 * Builds the ordered list of action-step prototypes for a client provisioning job from a
 * provisioning mode, then turns that list either into executable async steps through the injected
 * factory or into UI descriptors. Both public methods go through the same private selector, which
 * picks one fixed per-mode list from the registrar. For a given registrar and mode, the executed
 * steps and the displayed steps therefore come out in the same order. The registrar is passed on
 * each call, and only the factory is kept as instance state.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.Provisioning.Execution
{
    /// <summary>
    /// Configures the chronological order of the action steps within the client provisioning job.
    /// </summary>
    public class ClientProvisioningActionStepsConfigurator<TActionStepExecutionContext>
    {
        /// <summary>
        /// Held for the instance's lifetime and used only by ProvideConfiguration; the UI
        /// descriptor path never touches it.
        /// </summary>
        private readonly AsyncActionStepFactory<TActionStepExecutionContext> _factory;

        public ClientProvisioningActionStepsConfigurator(AsyncActionStepFactory<TActionStepExecutionContext> factory)
        {
            _factory = factory;
        }

        public IEnumerable<AsyncActionStep> ProvideConfiguration(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar,
            ProvisioningMode provisioningMode)
        {
            // The prototype lookup and the mode check run as soon as this method is called, so an
            // unknown mode throws here, before any enumeration.
            var prototypes = GetClientJobPrototypes(
                actionRegistrar,
                provisioningMode);

            // Select defers the factory calls: each prototype is passed to CreateAsyncActionStep
            // only when the result is enumerated, and again on every further enumeration.
            return prototypes.Select(prototype => _factory.CreateAsyncActionStep(prototype));
        }

        public IEnumerable<JobStepUIDescriptor> GetClientJobUiDescriptors(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar,
            ProvisioningMode provisioningMode)
        {
            var prototypes = GetClientJobPrototypes(
                actionRegistrar,
                provisioningMode);

            // Deferred in the same way, and in the same order as ProvideConfiguration for the same
            // mode; XgMigration, for example, yields 12 descriptors.
            return prototypes.Select(prototype => prototype.GetUIDescriptor());
        }

        /// <summary>
        /// Copies the chosen mode's list into a fresh list, so callers get a new collection on
        /// every call.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetClientJobPrototypes(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar,
            ProvisioningMode provisioningMode)
        {
            var steps = new List<ActionStepPrototype<TActionStepExecutionContext>>();

            switch (provisioningMode)
            {
                case ProvisioningMode.FirstInstallation:
                    steps.AddRange(GetFirstInstallationJobPrototypes(actionRegistrar));
                    break;

                case ProvisioningMode.Update:
                    steps.AddRange(GetUpdateJobPrototypes(actionRegistrar));
                    break;

                case ProvisioningMode.XgMigration:
                    steps.AddRange(GetXgMigrationPrototypes(actionRegistrar));
                    break;
                case ProvisioningMode.Repair:
                    steps.AddRange(GetRepairPrototypes(actionRegistrar));
                    break;
                default:
                    // Any mode value other than the four handled cases ends here with an
                    // InvalidOperationException that names the value.
                    throw new InvalidOperationException(string.Format("Unexpected provisioning mode '{0}' on configuring server provisioning job.", provisioningMode));
            }

            return steps;
        }

        /// <summary>
        /// Ten steps, with the same keys in the same order as the first-installation list.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetRepairPrototypes(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
        {
            // The registrar's Get is called for every key while the list is built, not lazily.
            return new List<ActionStepPrototype<TActionStepExecutionContext>>()
                    {
                     actionRegistrar.Get(ProvisioningStepKey.OdbcDatasource),
                     actionRegistrar.Get(ProvisioningStepKey.RegisterLegacyStation),
                     actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile),
                     actionRegistrar.Get(ProvisioningStepKey.RabbitMQClientConfiguration),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX64Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX32Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.ComRegistration),

                     actionRegistrar.Get(ProvisioningStepKey.LegacyConfigurationFile),
                     actionRegistrar.Get(ProvisioningStepKey.DeployViewerSetup),
                     actionRegistrar.Get(ProvisioningStepKey.PersistClientJobData),
                    };
        }

        /// <summary>
        /// Twelve steps. ComUnregistration runs directly before ComRegistration.
        /// XgClientConfigurationMigration and XgVirtualization take the place that
        /// LegacyConfigurationFile has in the other lists.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetXgMigrationPrototypes(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
        {
            return new List<ActionStepPrototype<TActionStepExecutionContext>>()
                    {
                     actionRegistrar.Get(ProvisioningStepKey.OdbcDatasource),
                     actionRegistrar.Get(ProvisioningStepKey.RegisterLegacyStation),
                     actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile),
                     actionRegistrar.Get(ProvisioningStepKey.RabbitMQClientConfiguration),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX64Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX32Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.ComUnregistration),
                     actionRegistrar.Get(ProvisioningStepKey.ComRegistration),

                     actionRegistrar.Get(ProvisioningStepKey.XgClientConfigurationMigration),
                     actionRegistrar.Get(ProvisioningStepKey.XgVirtualization),
                     actionRegistrar.Get(ProvisioningStepKey.DeployViewerSetup),
                     actionRegistrar.Get(ProvisioningStepKey.PersistClientJobData),
                    };
        }

        /// <summary>
        /// Nine steps. This list omits OdbcDatasource and RegisterLegacyStation and starts with
        /// ConfigurationFile. It puts RestoreLegacyFolder and LegacyConfigurationFile ahead of the
        /// permission steps.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetUpdateJobPrototypes(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
        {
            return new List<ActionStepPrototype<TActionStepExecutionContext>>()
                    {
                    actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile),
                    actionRegistrar.Get(ProvisioningStepKey.RabbitMQClientConfiguration),
                    actionRegistrar.Get(ProvisioningStepKey.RestoreLegacyFolder),
                     actionRegistrar.Get(ProvisioningStepKey.LegacyConfigurationFile),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX64Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX32Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.ComRegistration),
                     actionRegistrar.Get(ProvisioningStepKey.DeployViewerSetup),
                     actionRegistrar.Get(ProvisioningStepKey.PersistClientJobData),
                    };
        }

        /// <summary>
        /// Ten steps. Like every other mode, it ends with DeployViewerSetup followed by
        /// PersistClientJobData.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetFirstInstallationJobPrototypes(
            ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
        {
            return new List<ActionStepPrototype<TActionStepExecutionContext>>()
                    {
                     actionRegistrar.Get(ProvisioningStepKey.OdbcDatasource),
                     actionRegistrar.Get(ProvisioningStepKey.RegisterLegacyStation),
                     actionRegistrar.Get(ProvisioningStepKey.ConfigurationFile),
                     actionRegistrar.Get(ProvisioningStepKey.RabbitMQClientConfiguration),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX64Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.InstallLocationX32Permissions),
                     actionRegistrar.Get(ProvisioningStepKey.ComRegistration),
                     actionRegistrar.Get(ProvisioningStepKey.LegacyConfigurationFile),
                     actionRegistrar.Get(ProvisioningStepKey.DeployViewerSetup),
                     actionRegistrar.Get(ProvisioningStepKey.PersistClientJobData),
                    };
        }
    }
}
