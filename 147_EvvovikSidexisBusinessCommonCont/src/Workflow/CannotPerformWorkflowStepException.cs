using System;
using System.Runtime.Serialization;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Thrown when a workflow step is to be performed but cannot be, e.g. because it is already
    /// performing or what it needs is no longer available.
    /// </summary>
    [Serializable]
    public class CannotPerformWorkflowStepException : OwsInvalidOperationException
    {
        public CannotPerformWorkflowStepException()
        {
        }

        public CannotPerformWorkflowStepException(string message) : base(message)
        {
        }

        public CannotPerformWorkflowStepException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected CannotPerformWorkflowStepException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
