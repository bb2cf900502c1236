/*
 * Handles entry into the client provisioning wizard's welcome and summary steps. Entering the
 * welcome step from the Initial pseudo-step runs the RetrieveClientPrerequisites transition step.
 * The completion callback of that step updates the shared wizard model from the response and gives
 * fresh welcome state data to the active view model. Entering from any other step, and entering
 * the summary step, just hands the supplied state data to the active view model.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Business.Provisioning.Keys;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.StateData;
using System;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.Execution
{
    public static class ClientProvisioningExecutionLogic
    {
        /// <summary>
        /// Does any meaningful work which is necessary  immediately after any wizard step is entered.
        /// </summary>
        public static async Task<VelnoLin.Services.Core.Response> EnterWelcomeStep(
            WizardStepExecutionContext<LegacyClientProvisioningModel> ctx,
            Func<IStateData> acquireStateData,
            WizardStepDescriptor sourceStepDescriptor)
        {
            // The delegate is asserted before either branch calls it.
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            // NOTE: If the given source step is the Initial pseudo-step,
            //       allow to skip the execution of the transition step and directly deliver a completed response
            //       with no transition step data provided (as, obviously, no transition step has been executed yet.)
            if (sourceStepDescriptor.Key == WizardStepDescriptor.Initial.Key)
            {
                // Only this branch casts the acquired state data to WelcomeStateData; the lambda
                // below captures it to build the request.
                var currentStateData = acquireStateData().CastTo<WelcomeStateData>();

                var model = ctx.WizardStateData;

                // The provider receives three lambdas: a request builder, a starting notification,
                // and the completion callback that applies the response to the model and the view
                // model.
                var res = await AsyncJobManager.ExecuteTransitionStepAsync(
                    ctx.TransitionStepProvider.ProvideTransitionStep(
                        TransitionStepKey.RetrieveClientPrerequisites,
                        () => model.GetRetrieveClientPrerequisitesRequest(currentStateData, sourceStepDescriptor),
                        jsd => ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepStarting(jsd, ctx.CurrentlyActiveWizardStepViewModel),
                        (jsd, rsp) => ContinueEnteringWhenRetrievingPrerequisitesDone(ctx, jsd, rsp)));

                // Only Succeeded and ErrorDescriptor are copied out. The transition data reaches
                // the model and the view model through the completion callback instead.
                return new VelnoLin.Services.Core.Response()
                {
                    Succeeded = res.Succeeded,
                    ErrorDescriptor = res.ErrorDescriptor
                };
            }
            else
            {
                var tmvm = ctx.CurrentlyActiveWizardStepViewModel;

                tmvm.SetStateData(acquireStateData());

                var res = new VelnoLin.Services.Core.Response() { Succeeded = true };

                // The notifier receives the same success response that is returned to the caller.
                ctx.WizardLocalizedInfoProvider.NotifyWhenWizardStepEntered(sourceStepDescriptor, tmvm, res);

                return res;
            }
        }

        /// <summary>
        /// Does any meaningful work which is necessary  immediately after any wizard step is entered.
        /// </summary>
        public static async Task<VelnoLin.Services.Core.Response> EnterSummaryStep(
            WizardStepExecutionContext<LegacyClientProvisioningModel> executionContext,
            Func<IStateData> acquireStateData,
            WizardStepDescriptor sourceStepDescriptor)
        {
            Assertion.NotNull(acquireStateData, () => acquireStateData);

            executionContext.CurrentlyActiveWizardStepViewModel.SetStateData(acquireStateData());

            // There is no asynchronous work here; the task is already complete with a success
            // response.
            return await Task.FromResult(new VelnoLin.Services.Core.Response() { Succeeded = true });
        }

        public static void ContinueEnteringWhenRetrievingPrerequisitesDone(
            WizardStepExecutionContext<LegacyClientProvisioningModel> ctx,
            JobStepDescriptor stepDescriptor,
            VelnoLin.Services.Core.IResponse<TransitionResponseData> response)
        {
            var tmvm = ctx.CurrentlyActiveWizardStepViewModel;

            // The finally block makes sure the done notification is sent on every exit: success,
            // either early return, or a failing assertion.
            try
            {
                Assertion.NotNull(response, () => response);

                if (!response.Succeeded)
                {
                    return;
                }

                var model = ctx.WizardStateData;

                model.UpdateFrom(response);

                // Succeeded is read again after UpdateFrom, so welcome state data reaches the view
                // model only if it still reads true.
                if (!response.Succeeded)
                {
                    return;
                }

                tmvm.SetStateData(model.GetWelcomeStateData());
            }
            finally
            {
                ctx.WizardLocalizedInfoProvider.NotifyWhenTransitionStepDone(stepDescriptor, tmvm, response);
            }
        }
    }
}
