using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    /// <summary>
    /// Runs transition steps (checks between wizard pages) and jobs (the action steps at the end of
    /// a wizard).
    /// </summary>
    public static class AsyncJobManager
    {
        public static Task<IResponse<TransitionResponseData>> ExecuteTransitionStepAsync(AsyncTransitionStep transitionStep)
        {
            if (transitionStep == null)
            {
                throw new ArgumentNullException(nameof(transitionStep));
            }

            return transitionStep.ExecuteAsync();
        }

        /// <summary>
        /// Runs the steps one after the other, in the given order. The first failing step ends the
        /// job: the steps after it do not run, and the result carries that step's error and hints.
        /// </summary>
        public static async Task<Response> ExecuteActionStepsAsync(
            IEnumerable<AsyncActionStep> steps,
            Action<JobStepDescriptor> notifyWhenStarting = null,
            Action<JobStepDescriptor, IResponse> notifyWhenDone = null)
        {
            if (steps == null)
            {
                throw new ArgumentNullException(nameof(steps));
            }

            // Materialized once: the providers build new step instances on each enumeration.
            foreach (var step in steps.ToList())
            {
                notifyWhenStarting?.Invoke(step.Descriptor);

                var response = await step.ExecuteAsync();

                notifyWhenDone?.Invoke(step.Descriptor, response);

                if (!response.Succeeded)
                {
                    var failed = new Response { Succeeded = false, ErrorDescriptor = response.ErrorDescriptor };
                    foreach (var hint in response.Hints)
                    {
                        failed.Hints.Add(hint);
                    }

                    failed.AppendError("Job step '{0}' failed.", step.Descriptor.Key);
                    return failed;
                }
            }

            return new Response { Succeeded = true };
        }
    }
}
