using VelnoLin.Business.Provisioning.JobEngine;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning
{
    /// <summary>
    /// Factory methods for creating instances of type <see cref="JobStepMessages"/>.
    /// </summary>
    public static class JobStepMessagesFactory
    {
        /// <summary>
        /// Creates an instance of type <see cref="JobStepMessages"/> using the provided description.
        /// </summary>
        /// <param name="jobStepDescription">The job step description.</param>
        /// <returns>The message pack.</returns>
        public static JobStepMessages CreateJobStepMessagesByDescription(string jobStepDescription)
        {
            // The description is wrapped in single quotes, e.g. Backup becomes 'Backup'. Each
            // format pattern receives that quoted text as argument {0}.
            string stepDescription = "'" + jobStepDescription + "'";
            return new JobStepMessages()
            {
                StepDescription = stepDescription,
                StepLongDescription = stepDescription,
                StepStarting = string.Format(Resources.ProvisioningStepStartingFormatPattern, stepDescription),
                StepDoneSuccess = string.Format(Resources.ProvisioningStepDoneSuccessFormatPattern, stepDescription),
                StepDoneError = string.Format(Resources.ProvisioningStepDoneErrorFormatPattern, stepDescription)
            };
        }
    }
}
