using System;
using System.Threading.Tasks;
using VelnoLin.Services.Core;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.StateData;

namespace Evvovik.Business.Provisioning.ClientUninstallWizard.Execution
{
	public static class ClientUnProvisioningExecutionLogic
	{
		/// <summary>
		/// Only an entry coming from the initial step retrieves prerequisites; later entries just
		/// reapply the acquired state data and report success.
		/// </summary>
		public static async Task<Response> EnterWelcomeStep(
			WizardStepExecutionContext<LegacyClientUninstallModel> ctx,
			Func<IStateData> acquireStateData,
			WizardStepDescriptor sourceStepDescriptor)
		{
			// Checked before the branch because both paths invoke the delegate.
			Assertion.NotNull(acquireStateData, () => acquireStateData);

			if (sourceStepDescriptor.Key == WizardStepDescriptor.Initial.Key)
			{
				// The current model does not have any stepData since it hasn't been initialized yet.
				// So, we cast the stepData (WelcomeStateData), retrieve the model, and invoke the transition step to retrieve
				//   client unprovisioning prerequisites and load them into the model.
				var currentStateData = acquireStateData().CastTo<WelcomeStateData>();
				var model = ctx.WizardStateData;

				var transitionResponse = await
					AsyncJobManager.ExecuteTransitionStepAsync(
						ctx.TransitionStepProvider.ProvideTransitionStep(
							TransitionStepKey.RetrieveClientUnprovisioningPrerequisites,
							() => model.GetRetrieveClientPrerequisitesRequest(
								currentStateData,
								sourceStepDescriptor),
							jsd =>
							{
								ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(
									jsd,
									ctx.CurrentlyActiveWizardStepViewModel);
							},
							(jsd, rsp) => ContinueEnteringWhenRetrievingPrerequisitesDone(ctx, jsd, rsp)));

				// Only succeeded and errorDescriptor of the transition response are returned.
				return new Response
				{
					Succeeded = transitionResponse.Succeeded,
					ErrorDescriptor = transitionResponse.ErrorDescriptor
				};
			}

			var wizardStepViewModel = ctx.CurrentlyActiveWizardStepViewModel; // static wizard only has one step view, so re-entering the same
			wizardStepViewModel.SetStateData(acquireStateData()); // must be done to properly change state data

			// A fresh successful response is passed on because re-entering runs no transition step
			// that could fail.
			var cachedResponse = new Response { Succeeded = true };
			ctx.WizardLocalizedInfoProvider.NotifyWhenWizardStepEntered(sourceStepDescriptor, wizardStepViewModel, cachedResponse);

			return cachedResponse;
		}

		public static void ContinueEnteringWhenRetrievingPrerequisitesDone(
			WizardStepExecutionContext<LegacyClientUninstallModel> ctx,
			JobStepDescriptor stepDescriptor,
			IResponse<TransitionResponseData> response)
		{
			var wizardStepViewModel = ctx.CurrentlyActiveWizardStepViewModel;

			// The finally guarantees the done notification for every outcome, including a failed
			// response, an early return or an exception, so the view always sees the step finish.
			try
			{
				Assertion.NotNull(response, () => response);

				// On failure the model and view model state stay untouched; the error reaches the
				// view only through the response given to the notification.
				if (!response.Succeeded)
				{
					return;
				}

				var model = ctx.WizardStateData;

				model.UpdateFrom(response); // mutation is intentional (otherwise viewModel stepState will remain uninitialized).

				if (!response.Succeeded)
				{
					return;
				}

				wizardStepViewModel.SetStateData(model.GetWelcomeStateData());
			}
			finally
			{
				ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(
					stepDescriptor,
					wizardStepViewModel,
					response);
			}
		}

		/// <summary>
		/// Always reports success; Task.FromResult keeps the async signature although nothing is
		/// awaited.
		/// </summary>
		public static async Task<Response> EnterSummaryStep(
			WizardStepExecutionContext<LegacyClientUninstallModel> executionContext,
			Func<IStateData> acquireStateData,
			WizardStepDescriptor sourceStepDescriptor)
		{
			Assertion.NotNull(acquireStateData, () => acquireStateData);

			executionContext.CurrentlyActiveWizardStepViewModel.SetStateData(acquireStateData()); // This will set the uiState, e.g. disabled execute button, etc.

			var errorDescriptor = new Response { Succeeded = true };

			return await Task.FromResult(errorDescriptor);
		}
	}
}
