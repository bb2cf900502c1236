/*
 * Drives the welcome and summary steps of a server uninstall wizard by moving state between the
 * wizard-wide model and the active step's view model. Entering the welcome step from the initial
 * step runs an asynchronous prerequisites-retrieval transition step. Its completion callback
 * copies the result into the model and then into the view model. Entering from any other step just
 * reapplies the acquired state data. Leaving the summary step writes the view model's
 * SummaryStateData back into the model.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.StateData;
using System;
using System.Threading.Tasks;
using static VelnoLin.Business.Provisioning.WizardEngine.WizardEngine;

namespace Evvovik.Business.Provisioning.ServerUninstallWizard.Execution
{
    public static class ServerUnProvisioningExecutionLogic
    {
        public static async Task<Response> EnterWelcomeStep(
            WizardStepExecutionContext<LegacyServerUninstallModel> ctx,
            Func<IStateData> acquireStateData,
            WizardStepDescriptor sourceStepDescriptor)
        {
            Assertion.NotNull(acquireStateData, () => acquireStateData);


            // Only a move from the initial step triggers prerequisites retrieval, so returning to
            // the welcome step from a later step reuses state data without running the transition
            // step again.
            if (sourceStepDescriptor.Key == WizardStepDescriptor.Initial.Key)
            {
                // State data is acquired before the transition step starts so the request factory
                // closure below captures this instance.
                var currentStateData = acquireStateData().CastTo<WelcomeStateData>();
                var model = ctx.WizardStateData;
                var retrieveServerPrerequisitesResponse = await AsyncJobManager.ExecuteTransitionStepAsync(
                    ctx.TransitionStepProvider.ProvideTransitionStep(
                        TransitionStepKey.RetrieveServerPrerequisites,
                        () => model.GetRetrieveServerPrerequisitesRequest(currentStateData, sourceStepDescriptor),
                        jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                        (jsd, rsp) => ContinueEnteringWhenRetrievingPrerequisitesDone(ctx, jsd, rsp)));

                // Only success and error details are passed back here, because the view model is
                // filled by the completion callback, not by this method.
                return new Response { Succeeded = retrieveServerPrerequisitesResponse.Succeeded, ErrorDescriptor = retrieveServerPrerequisitesResponse.ErrorDescriptor };

            }
            else
            {
                var currentlyActiveStepViewModel = ctx.CurrentlyActiveWizardStepViewModel;
                currentlyActiveStepViewModel.SetStateData(acquireStateData());
                var response = new Response { Succeeded = true };
                // Only this branch sends the step-entered notification; the initial branch reports
                // through the transition-step starting and done notifications instead.
                ctx.WizardLocalizedInfoProvider.NotifyWhenWizardStepEntered(sourceStepDescriptor, currentlyActiveStepViewModel, response);
                return response;
            }
        }

        public static void ContinueEnteringWhenRetrievingPrerequisitesDone(
            WizardStepExecutionContext<LegacyServerUninstallModel> ctx,
            JobStepDescriptor stepDescriptor,
            IResponse<TransitionResponseData> response)
        {
            var currentStepViewModel = ctx.CurrentlyActiveWizardStepViewModel;
            // The finally block sends the done notification on every exit path, including both
            // early returns on failure and any exception from the assertion or the model update.
            try
            {
                Assertion.NotNull(response, () => response);
                if (!response.Succeeded) return;

                var model = ctx.WizardStateData;
                model.UpdateFrom(response);
                // Succeeded is checked again after UpdateFrom, so the view model only receives
                // welcome state data if the response still reports success after the model update.
                if (!response.Succeeded) return;

                currentStepViewModel.SetStateData(model.GetWelcomeStateData());
            }
            finally
            {
                ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(stepDescriptor, currentStepViewModel, response);
            }
        }

        /// <summary>
        /// Enters the summary step by applying the acquired state data to the currently active step.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="acquireStateData">The state acquisition.</param>
        /// <param name="sourceStepDescriptor">The source step descriptor.</param>
        public static async Task<Response> EnterSummaryStep(
            WizardStepExecutionContext<LegacyServerUninstallModel> executionContext,
            Func<IStateData> acquireStateData,
            WizardStepDescriptor sourceStepDescriptor)
        {
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            var currentStep = executionContext.CurrentlyActiveWizardStepViewModel;
            currentStep.SetStateData(acquireStateData());

            // Task.FromResult wraps an already completed result, since this method does no
            // asynchronous work.
            return await Task.FromResult(new Response
            {
                Succeeded = true
            });
        }

        /// <summary>
        /// Leaves the summary step.
        /// </summary>
        /// <param name="ctx">The execution context.</param>
        /// <param name="targetStep">The target step</param>
        public static async Task<StepRedirectionInfo> LeaveSummaryStep(
            WizardStepExecutionContext<LegacyServerUninstallModel> ctx,
            WizardStepDescriptor targetStep)
        {
            // The summary page's edits are copied into the wizard model before leaving. targetStep
            // is not consulted, so the same redirection info is returned whatever the destination.
            var updatedStateData = ctx.CurrentlyActiveWizardStepViewModel.GetStateData().CastTo<SummaryStateData>();
            ctx.WizardStateData.UpdateModel(updatedStateData);
            return await Task.FromResult(new StepRedirectionInfo(false, new Response { Succeeded = true }));
        }

    }
}
