/*
 * Builds the ordered list of client uninstall step prototypes from a registrar. It turns them
 * either into runnable async steps through the injected factory or into UI descriptors. One
 * overload drops the client-job-data step, the legacy-station unregistration step or both,
 * depending on two flags. The stateless overloads always yield all four prototypes. The prototype
 * list is built when the method is called. The step creation is deferred through Select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using Evvovik.Business.Provisioning.Keys;

namespace Evvovik.Business.Provisioning.ClientUninstallWizard.Execution
{
	/// <summary>
	/// Configures action steps and their prototypes for client unprovisioning.
	/// </summary>
	public class ClientUnProvisioningActionStepsConfigurator<TActionStepExecutionContext>
	{
		#region Execution

		/// <summary>
		/// The only instance state. ProvideConfiguration and GetClientUninstallJob need it; the
		/// static UI-descriptor method does not.
		/// </summary>
		private readonly AsyncActionStepFactory<TActionStepExecutionContext> _factory;

		public ClientUnProvisioningActionStepsConfigurator(AsyncActionStepFactory<TActionStepExecutionContext> factory)
		{
			_factory = factory;
		}

		/// <summary>
		/// Provides the technical configuration for all action steps (prototypes) to be executed.
		/// </summary>
		public IEnumerable<AsyncActionStep> ProvideConfiguration(
			ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar, 
			bool clientJobIsMissing,
			bool appServerIsMissing)
		{
			// Because Select is lazy, the factory runs each time the result is enumerated, so each
			// pass creates fresh step objects.
			return GetClientUninstallJobPrototypes(actionRegistrar, clientJobIsMissing, appServerIsMissing).Select(prototype =>
			{
				return _factory.CreateAsyncActionStep(prototype);
			});
		}

		public IEnumerable<JobStepUIDescriptor> GetClientJobUiDescriptors(
			ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar,
			bool clientJobIsMissing,
			bool appServerIsMissing)
		{
			// Uses the same filtering as ProvideConfiguration, so the UI descriptors match the
			// steps that will run when the same flags are passed.
			return GetClientUninstallJobPrototypes(actionRegistrar, clientJobIsMissing, appServerIsMissing).Select(prototype => prototype.GetUIDescriptor());
		}

		private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetClientUninstallJobPrototypes(
			ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar,
			bool clientJobIsMissing,
			bool appServerIsMissing)
		{
			// ToList gives a mutable copy, so RemoveAll can drop entries while the base order is
			// kept. For example, with both flags true only DeleteOdbcDatasource and then
			// ComUnregistration remain.
			var all = GetClientUninstallJobPrototypes(actionRegistrar).ToList();

			if (clientJobIsMissing)
			{
				// Every prototype whose key equals the step key is removed, not only the first.
				all.RemoveAll(prototype => prototype.Descriptor.Key.Equals(ProvisioningStepKey.DeleteClientJobData));
			}

			if (appServerIsMissing)
			{
				all.RemoveAll(prototype => prototype.Descriptor.Key.Equals(ProvisioningStepKey.UnregisterLegacyStation));
			}

			return all;
		}

		#endregion Execution

		#region Stateless

		/// <summary>
		/// Applies no flag filtering, so all four descriptors are returned.
		/// </summary>
		public static IEnumerable<JobStepUIDescriptor> GetClientJobUninstallUiDescriptors(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
		{
			return GetClientUninstallJobPrototypes(actionRegistrar).Select(prototype => prototype.GetUIDescriptor());
		}

		public IEnumerable<AsyncActionStep> GetClientUninstallJob(ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
		{
			return GetClientUninstallJobPrototypes(actionRegistrar).Select(prototype =>
			{
				return _factory.CreateAsyncActionStep(prototype);
			});
		}

		private static IEnumerable<ActionStepPrototype<TActionStepExecutionContext>> GetClientUninstallJobPrototypes(
			ActionStepRegistrar<TActionStepExecutionContext> actionRegistrar)
		{
			// The list order is the order the steps are handed out: legacy station, ODBC data
			// source, COM unregistration, then client job data.
			return new List<ActionStepPrototype<TActionStepExecutionContext>>
			{
				actionRegistrar.Get(ProvisioningStepKey.UnregisterLegacyStation),
				actionRegistrar.Get(ProvisioningStepKey.DeleteOdbcDatasource),
				actionRegistrar.Get(ProvisioningStepKey.ComUnregistration),
				actionRegistrar.Get(ProvisioningStepKey.DeleteClientJobData),
			};
		}

		#endregion
	}
}
