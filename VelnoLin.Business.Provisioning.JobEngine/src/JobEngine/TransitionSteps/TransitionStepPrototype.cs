using System;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// A registered transition step: its descriptor, texts and the factory that builds a new step
    /// instance for each run.
    /// </summary>
    public class TransitionStepPrototype
    {
        private readonly Func<ITransitionStep> _stepFactory;

        public TransitionStepPrototype(JobStepDescriptor descriptor, JobStepMessages messages, Func<ITransitionStep> stepFactory)
        {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            // Messages may be null. Only the descriptor and the factory are required.
            Messages = messages;
            _stepFactory = stepFactory ?? throw new ArgumentNullException(nameof(stepFactory));
        }

        public JobStepDescriptor Descriptor { get; }

        public JobStepMessages Messages { get; }

        /// <summary>
        /// The factory is called on every call. A factory that returns null fails here, with the
        /// step's key, rather than later in the run.
        /// </summary>
        public ITransitionStep CreateStep()
        {
            var step = _stepFactory();
            if (step == null)
            {
                throw new InvalidOperationException($"The factory of transition step '{Descriptor.Key}' returned no step.");
            }

            return step;
        }

        public JobStepUIDescriptor GetUiDescriptor()
        {
            return new JobStepUIDescriptor(Descriptor, Messages);
        }
    }
}
