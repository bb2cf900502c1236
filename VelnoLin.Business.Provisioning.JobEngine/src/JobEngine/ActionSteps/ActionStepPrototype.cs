using System;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// A registered action step: its descriptor and texts, the factory of the step and the selector
    /// that picks the step's request from the execution context.
    /// </summary>
    public class ActionStepPrototype<TActionStepExecutionContext>
    {
        public ActionStepPrototype(
            JobStepDescriptor descriptor,
            JobStepMessages messages,
            Func<TActionStepExecutionContext, IActionStep> stepFactory,
            Func<TActionStepExecutionContext, Func<object>> requestSelector)
        {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            Messages = messages;
            StepFactory = stepFactory ?? throw new ArgumentNullException(nameof(stepFactory));
            RequestSelector = requestSelector ?? throw new ArgumentNullException(nameof(requestSelector));
        }

        public JobStepDescriptor Descriptor { get; }

        public JobStepMessages Messages { get; }

        public Func<TActionStepExecutionContext, IActionStep> StepFactory { get; }

        public Func<TActionStepExecutionContext, Func<object>> RequestSelector { get; }

        public JobStepUIDescriptor GetUIDescriptor()
        {
            return new JobStepUIDescriptor(Descriptor, Messages);
        }
    }
}
