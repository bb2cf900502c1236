using System;
using System.Threading.Tasks;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// One run of a transition step: the step, how to get its request and whom to tell when it
    /// starts and ends. Run it through <see cref="AsyncJobManager.ExecuteTransitionStepAsync"/>.
    /// </summary>
    public class AsyncTransitionStep
    {
        private readonly ITransitionStep _step;
        private readonly Func<ITransitionRequest> _acquireRequest;
        private readonly Action<JobStepDescriptor> _notifyWhenStarting;
        private readonly Action<JobStepDescriptor, IResponse<TransitionResponseData>> _notifyWhenDone;

        public AsyncTransitionStep(
            JobStepDescriptor descriptor,
            ITransitionStep step,
            Func<ITransitionRequest> acquireRequest,
            Action<JobStepDescriptor> notifyWhenStarting,
            Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
        {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            _step = step ?? throw new ArgumentNullException(nameof(step));
            _acquireRequest = acquireRequest ?? throw new ArgumentNullException(nameof(acquireRequest));
            _notifyWhenStarting = notifyWhenStarting;
            _notifyWhenDone = notifyWhenDone;
        }

        public JobStepDescriptor Descriptor { get; }

        /// <summary>
        /// Tells the start, takes the request on the calling thread, runs the step on a worker
        /// thread and tells the end on the calling thread's context. A step that throws, or that
        /// returns no response, gives a failed response; the done notification gets it as well.
        /// </summary>
        public async Task<IResponse<TransitionResponseData>> ExecuteAsync()
        {
            _notifyWhenStarting?.Invoke(Descriptor);

            IResponse<TransitionResponseData> response;
            try
            {
                var request = _acquireRequest();
                response = await Task.Run(() => _step.Execute(request));

                if (response == null)
                {
                    response = new Response<TransitionResponseData> { Succeeded = false };
                    response.AppendError("Transition step '{0}' returned no response.", Descriptor.Key);
                }
            }
            catch (Exception exception)
            {
                response = new Response<TransitionResponseData> { Succeeded = false };
                response.AppendError(exception);
            }

            _notifyWhenDone?.Invoke(Descriptor, response);

            return response;
        }
    }
}
