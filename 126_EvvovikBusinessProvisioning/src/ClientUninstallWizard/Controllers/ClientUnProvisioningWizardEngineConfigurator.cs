/*
 * Wires up the legacy client uninstall wizard's job engine. GetJobStepProvider wraps the wizard's
 * logger and state data in an action-step context. It builds a configurator over an async factory
 * bound to that context, and combines the configurator with the four action steps from
 * ProvideActionSteps into a JobStepProvider. ProvideTransitionSteps separately returns a registrar
 * holding the single prerequisites-retrieval transition step. The two flags passed to the
 * configurator come from the wizard state data: whether ClientJobId equals Guid.Empty, and whether
 * ApplicationServer is null or empty.
 */
using System;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Business.Provisioning.WizardEngine.Execution;
using VelnoLin.Business.Provisioning.UnProvisioningSteps;
using Evvovik.Business.Provisioning.ClientUninstallWizard.Execution;
using Evvovik.Business.Provisioning.Jobs;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.ClientUninstallWizard.Controllers
{
	public static class ClientUnProvisioningWizardEngineConfigurator
	{
		/// <summary>
		/// Each call builds a new context, factory, configurator and action-step registrar around
		/// the given wizard context.
		/// </summary>
		public static JobStepProvider<ActionStepExecutionContext<LegacyClientUninstallModel>> GetJobStepProvider(
			WizardStepExecutionContext<LegacyClientUninstallModel> execCtx)
		{
			// job step provider
			var jsProviderExecCtx = new ActionStepExecutionContext<LegacyClientUninstallModel>(execCtx.Logger,
				execCtx.WizardStateData);
			// The factory and configurator work against jsProviderExecCtx, the context built just
			// above, not against the wizard context itself.
			var actionStepConfigurator =
				new ClientUnProvisioningActionStepsConfigurator<ActionStepExecutionContext<LegacyClientUninstallModel>>(
					new AsyncActionStepFactory<ActionStepExecutionContext<LegacyClientUninstallModel>>(
						jsProviderExecCtx));

			// Both lambdas capture execCtx and read ClientJobId and ApplicationServer each time
			// they run, so the flags reflect the state data at call time rather than at
			// construction; for example, a ClientJobId still equal to Guid.Empty with an empty
			// ApplicationServer yields true, true.
			var jsProvider = new JobStepProvider<ActionStepExecutionContext<LegacyClientUninstallModel>>(
				ProvideActionSteps(),
				asr => actionStepConfigurator.GetClientJobUiDescriptors(asr, execCtx.WizardStateData.ClientJobId
					.Equals(Guid.Empty), string.IsNullOrEmpty(execCtx.WizardStateData.ApplicationServer)),
				
				asr => actionStepConfigurator.ProvideConfiguration(asr, execCtx.WizardStateData.ClientJobId.Equals(
					Guid.Empty), string.IsNullOrEmpty(execCtx.WizardStateData.ApplicationServer)));

			return jsProvider;
		}

		/// <summary>
		/// Returns a new registrar on every call, holding the one step keyed
		/// RetrieveClientUnprovisioningPrerequisites.
		/// </summary>
		public static TransitionStepRegistrar ProvideTransitionSteps()
		{
			var tsRegistrar = new TransitionStepRegistrar();

			// The last argument is a factory lambda, so a new
			// RetriveClientUnprovisioningPrerequisitesStep is created each time it is invoked
			// instead of one instance being shared.
			tsRegistrar.Register(
				TransitionStepKey.RetrieveClientUnprovisioningPrerequisites,
				"Retrieve Client Unprovisioning Prerequisites",
				JobStepMessagesFactory
					.CreateJobStepMessagesByDescription(
						Resources
							.TransitionStepRetrieveClientUnprovisioningPrerequisitesDescription),
				() => new RetriveClientUnprovisioningPrerequisitesStep());

			return tsRegistrar;
		}

		private static ActionStepRegistrar<ActionStepExecutionContext<LegacyClientUninstallModel>>
			ProvideActionSteps()
		{
			var asRegistrar =
				new ActionStepRegistrar<ActionStepExecutionContext<LegacyClientUninstallModel>>();

			// Each registration pairs a key, a display name and resource-based messages with a
			// lambda that creates a new step and a lambda that selects that step's request from
			// the context's ActionStepStateData.
			asRegistrar.Register(
				ProvisioningStepKey.UnregisterLegacyStation,
				"Unregister Legacy Station",
				JobStepMessagesFactory
					.CreateJobStepMessagesByDescription(
						Resources.ProvisioningStepUnregisterLegacyStationDescription),
				execCtx => new UnregisterLegacyStationStep(),
				execCtx => execCtx.ActionStepStateData.GetUnregisterLegacyStationRequest);

			asRegistrar.Register(
				ProvisioningStepKey.DeleteOdbcDatasource,
				"Delete ODBC Datasource",
				JobStepMessagesFactory.CreateJobStepMessagesByDescription(
					Resources.ProvisioningStepDeleteOdbcDatasourceDescription),
				execCtx => new DeleteOdbcDatasourceStep(),
				execCtx => execCtx.ActionStepStateData.GetOdbcDatasourceRequest);

			asRegistrar.Register(
				ProvisioningStepKey.ComUnregistration,
				"Unregister Sidexis 4 Com Server",
				JobStepMessagesFactory.CreateJobStepMessagesByDescription(
					Resources.ProvisioningStepComUnregistrationDescription),
				execCtx => new UnregisterS4ComServerStep(),
				execCtx => execCtx.ActionStepStateData.GetUnregisterS4ComServerRequest);

			asRegistrar.Register(
				ProvisioningStepKey.DeleteClientJobData,
				"Delete Client Job",
				JobStepMessagesFactory.CreateJobStepMessagesByDescription(
					Resources.ProvisioningStepDeleteClientJobDataDescription),
				execCtx => new DeleteClientJobDataStep(),
				execCtx => execCtx.ActionStepStateData.GetDeleteClientJobRequest);


			return asRegistrar;
		}
	}
}
