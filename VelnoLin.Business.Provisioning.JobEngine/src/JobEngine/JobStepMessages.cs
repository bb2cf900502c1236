namespace VelnoLin.Business.Provisioning.JobEngine
{
    /// <summary>
    /// The localized texts shown for one job step: its description and the messages for start,
    /// success and failure.
    /// </summary>
    public class JobStepMessages
    {
        public string StepDescription { get; set; }

        public string StepLongDescription { get; set; }

        public string StepStarting { get; set; }

        public string StepDoneSuccess { get; set; }

        public string StepDoneError { get; set; }
    }
}
