using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// Base of the transition steps that take one request type.
    /// </summary>
    public abstract class TransitionStep<TRequest> : ITransitionStep where TRequest : class, ITransitionRequest
    {
        public IResponse<TransitionResponseData> Execute(ITransitionRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A request of another ITransitionRequest type is rejected with an ArgumentException
            // that names both types. Subclasses only get a non-null TRequest.
            if (!(request is TRequest typedRequest))
            {
                throw new ArgumentException($"{GetType().Name} expects a request of type '{typeof(TRequest).Name}' but got '{request.GetType().Name}'.", nameof(request));
            }

            return Execute(typedRequest);
        }

        protected abstract IResponse<TransitionResponseData> Execute(TRequest request);
    }
}
