namespace VelnoLin.Business.Provisioning.JobEngine
{
    /// <summary>
    /// What the job list of the wizard shows for one step: the step and its texts.
    /// </summary>
    public class JobStepUIDescriptor
    {
        public JobStepUIDescriptor(JobStepDescriptor descriptor, JobStepMessages messages)
        {
            Descriptor = descriptor;
            Messages = messages ?? new JobStepMessages();
        }

        public JobStepDescriptor Descriptor { get; }

        public JobStepMessages Messages { get; }
    }
}
