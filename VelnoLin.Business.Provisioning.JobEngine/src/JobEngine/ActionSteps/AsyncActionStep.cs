using System;
using System.Threading.Tasks;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// One executable step of a job, bound to its execution context. The step instance and its
    /// request are made only when the step runs, so the request reflects the state data at that
    /// time.
    /// </summary>
    public class AsyncActionStep
    {
        private readonly Func<IActionStep> _createStep;
        private readonly Func<object> _acquireRequest;

        public AsyncActionStep(JobStepDescriptor descriptor, JobStepMessages messages, Func<IActionStep> createStep, Func<object> acquireRequest)
        {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            Messages = messages;
            _createStep = createStep ?? throw new ArgumentNullException(nameof(createStep));
            _acquireRequest = acquireRequest ?? throw new ArgumentNullException(nameof(acquireRequest));
        }

        public JobStepDescriptor Descriptor { get; }

        public JobStepMessages Messages { get; }

        /// <summary>
        /// Runs the step on a worker thread. A step that throws, or returns no response, gives a
        /// failed response.
        /// </summary>
        public async Task<IResponse> ExecuteAsync()
        {
            try
            {
                var response = await Task.Run(() =>
                {
                    var step = _createStep();
                    var request = _acquireRequest();
                    return step.Execute(request);
                });

                if (response == null)
                {
                    response = new Response { Succeeded = false };
                    response.AppendError("Action step '{0}' returned no response.", Descriptor.Key);
                }

                return response;
            }
            catch (Exception exception)
            {
                var response = new Response { Succeeded = false };
                response.AppendError(exception);
                return response;
            }
        }
    }
}
