using JetBrains.Annotations;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Provides a FMX acquisition view for a new or repeated FMX series.
    /// </summary>
    public sealed class FmxContinueOrRetakeAcquisitionWorkflowStep : IWorkflowStep<FmxContinueOrRetakePayload>
    {
        /// <summary>
        /// A factory rather than an instance, so the context is resolved on each call and may be
        /// null.
        /// </summary>
        private readonly Func<IFmxContinueOrRetakeAcquisitionWorkflowStepContext> _context;

        /// <inheritdoc />
        public event Action<object, EventArgs> CanPerformChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="FmxContinueOrRetakeAcquisitionWorkflowStep"/> class with the provided <paramref name="context"/>.
        /// </summary>
        /// <param name="context">Provides the required access to the context.</param>
        public FmxContinueOrRetakeAcquisitionWorkflowStep(Func<IFmxContinueOrRetakeAcquisitionWorkflowStepContext> context)
        {
            // Only the factory must be non-null. What it returns is checked on each use.
            Assertion.NotNull(context, () => context);

            _context = context;
        }

        /// <inheritdoc cref="IWorkflowStep.CanPerform()"/>
        public bool CanPerform()
        {
            // Throws on purpose: this step can only be judged against a concrete payload.
            throw new OwsInvalidOperationException("A workflow step of type " + GetType().FullName + " can only be checked for a possible execution using the context of a valid payload.");
        }

        /// <inheritdoc cref="IWorkflowStep{TInput}.CanPerform(TInput)"/>
        public bool CanPerform([NotNull] FmxContinueOrRetakePayload payload)
        {
            // A null context means the step cannot run, so the result is false rather than an
            // exception.
            return _context.Invoke()
                ?.CanShowFmxContinueOrRetakeAcquisition(payload) ?? false;
        }

        /// <inheritdoc cref="IWorkflowStep.CanTerminate"/>
        public bool CanTerminate()
        {
            // The step can always be terminated, unlike the close step.
            return true;
        }

        /// <inheritdoc cref="IWorkflowStep.OnTerminated"/>
        public void OnTerminated()
        {
        }
        /// <inheritdoc cref="IWorkflowStep.Perform"/>
        public void Perform()
        {
            // Throws for the same reason as CanPerform(): the step needs a concrete payload.
            throw new OwsInvalidOperationException("A workflow step of type " + GetType().FullName + " can only be performed with a valid payload.");
        }

        /// <inheritdoc cref="IWorkflowStep{TInput}.Perform(TInput)"/>
        public void Perform([NotNull] FmxContinueOrRetakePayload payload)
        {
            // Does nothing when the context resolves to null, so a call may have no visible
            // effect.
            _context.Invoke()
                     ?.ShowFmxContinueOrRetakeAcquisition(payload);
        }

        /// <summary>Raises the <see cref="CanPerformChanged" /> event.</summary>
        public void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, new EventArgs());
        }
    }
}
