/*
 * Builds the fixed, ordered list of server uninstall steps from a registrar and can drop the
 * server job data deletion step. The list is exposed either as async steps made by the injected
 * factory or as UI descriptors. Both public methods go through the same filtering overload, so for
 * the same flag the executed steps and the displayed steps match.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.Provisioning.Keys;

namespace Evvovik.Business.Provisioning.ServerUninstallWizard.Execution
{
    public class ServerUnProvisioningActionStepsConfigurator<TActionStepExecutionContext>
    {
        private readonly AsyncActionStepFactory<TActionStepExecutionContext> _factory;

        public ServerUnProvisioningActionStepsConfigurator(AsyncActionStepFactory<TActionStepExecutionContext> factory)
        {
            _factory = factory;
        }

        public IEnumerable<AsyncActionStep> ProvideConfiguration(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, bool serverJobIsMissing)
        {
            // Lazy Select: the factory creates steps only when the result is enumerated, and
            // creates new ones on each enumeration.
            return GetServerUninstallJobPrototypes(actionRegistrar, serverJobIsMissing).Select(prototype => _factory.CreateAsyncActionStep(prototype));
        }

        public IEnumerable<JobStepUIDescriptor> GetServerJobUiDescriptors(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, bool serverJobIsMissing)
        {
            return GetServerUninstallJobPrototypes(actionRegistrar, serverJobIsMissing)
               .Select(prototype => prototype.GetUIDescriptor());
        }

        /// <summary>
        /// When serverJobIsMissing is true, the DeleteServerJobData step is removed and the other
        /// seven steps keep their relative order.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetServerUninstallJobPrototypes(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, bool serverJobIsMissing)
        {
            var prototypes = GetServerUninstallJobPrototypes(actionRegistrar);

            if (serverJobIsMissing)
            {
                // Matching is by Key equality, so every prototype registered under that key is
                // excluded.
                return prototypes.Where(x => !x.Descriptor.Key.Equals(
                    ProvisioningStepKey.DeleteServerJobData));
            }

            return prototypes;
        }
        /// <summary>
        /// The list order is the execution and display order, from SqlServerBackup first to
        /// DeleteWindowsUser last. All eight registrar lookups run eagerly on each call.
        /// </summary>
        private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetServerUninstallJobPrototypes(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
        {
            return new List<ActionStepPrototype<TActionStepExecutionContext>>
            {
                actionRegistrar.Get(ProvisioningStepKey.SqlServerBackup),
                actionRegistrar.Get(ProvisioningStepKey.ServicesUrlReservation),
                actionRegistrar.Get(ProvisioningStepKey.FirewallRules),
                actionRegistrar.Get(ProvisioningStepKey.UnregisterLegacyStation),
                actionRegistrar.Get(ProvisioningStepKey.DeleteServerJobData),
                actionRegistrar.Get(ProvisioningStepKey.DeleteWindowsService),
                actionRegistrar.Get(ProvisioningStepKey.UninstallCertificate),
                actionRegistrar.Get(ProvisioningStepKey.DeleteWindowsUser)
            };
        }
    }
}
