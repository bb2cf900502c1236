using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// Base of the action steps that take one request type.
    /// </summary>
    public abstract class ActionStep<TRequest> : IActionStep where TRequest : class
    {
        /// <summary>
        /// The engine holds steps untyped. Subclasses implement the typed overload and never
        /// receive null.
        /// </summary>
        public IResponse Execute(object request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A request of an unrelated type gets an ArgumentException that names both types, not
            // an InvalidCastException.
            if (!(request is TRequest typedRequest))
            {
                throw new ArgumentException($"{GetType().Name} expects a request of type '{typeof(TRequest).Name}' but got '{request.GetType().Name}'.", nameof(request));
            }

            return Execute(typedRequest);
        }

        protected abstract IResponse Execute(TRequest request);
    }
}
