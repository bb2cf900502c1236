using JetBrains.Annotations;
using VelnoLin.Infrastructure.Core.Assertions;
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Provides a proxy device selection view associated with a FMX repeat. Its purpose is to hold
    /// back device selection until an acquisition object is requested or available.
    /// </summary>
    public sealed class FmxContinueOrRetakeDeviceSelectionWorkflowStep : IWorkflowStep<FmxContinueOrRetakePayload>
    {
        /// <summary>
        /// The context is resolved again on every call, and a null result is tolerated.
        /// </summary>
        private readonly Func<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext> _context;

        /// <inheritdoc />
        public event Action<object, EventArgs> CanPerformChanged;

        private void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FmxContinueOrRetakeDeviceSelectionWorkflowStep"/> class.
        /// </summary>
        /// <param name="context"></param>
        public FmxContinueOrRetakeDeviceSelectionWorkflowStep(Func<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext> context)
        {
            Assertion.NotNull(context, () => context);

            _context = context;
        }

        /// <inheritdoc cref="IWorkflowStep.CanPerform()"/>
        public bool CanPerform()
        {
            // Unlike the acquisition step, the parameterless form is allowed and passes a null
            // payload on to the context.
            return CanPerform(null);
        }

        /// <inheritdoc cref="IWorkflowStep.CanTerminate"/>
        public bool CanTerminate()
        {
            return true;
        }

        /// <inheritdoc cref="IWorkflowStep.OnTerminated"/>
        public void OnTerminated()
        {
        }

        /// <inheritdoc cref="IWorkflowStep.Perform"/>
        public void Perform()
        {
            // Passes null. The context must be able to handle a device selection without a
            // payload.
            Perform(null);
        }

        /// <inheritdoc cref="IWorkflowStep{TInput}.CanPerform(TInput)"/>
        public bool CanPerform([CanBeNull] FmxContinueOrRetakePayload payload)
        {
            // A missing context gives false instead of throwing.
            return _context.Invoke()
                ?.CanShowFmxContinueOrRetakeDeviceSelection(payload) ?? false;
        }

        /// <inheritdoc cref="IWorkflowStep{TInput}.Perform(TInput)"/>
        public void Perform([CanBeNull] FmxContinueOrRetakePayload payload)
        {
            // Silently does nothing when no context is available.
            _context.Invoke()
                ?.ShowFmxContinueOrRetakeDeviceSelection(payload);
        }
    }
}
