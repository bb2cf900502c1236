using System;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// The result of a transition step. It echoes the request (possibly with changed state data or
    /// another wizard step); derived classes add the step's findings.
    /// </summary>
    public class TransitionResponseData
    {
        public TransitionResponseData()
        {
        }

        public TransitionResponseData(ITransitionRequest request)
        {
            Request = request;
        }

        public ITransitionRequest Request { get; set; }

        /// <summary>
        /// Fails when the response carries no request or the request no wizard step.
        /// </summary>
        public virtual void Assert()
        {
            if (Request == null)
            {
                throw new InvalidOperationException($"{GetType().Name} carries no request.");
            }

            if (Request.WizardStep == null)
            {
                throw new InvalidOperationException($"The request of {GetType().Name} names no wizard step.");
            }
        }
    }
}
