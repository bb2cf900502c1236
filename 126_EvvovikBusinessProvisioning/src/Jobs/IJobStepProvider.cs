/*
 * Provides UI descriptors for job steps, either for one descriptor, for all steps, or for a set of
 * step keys, and supplies the async action steps that carry out the job.
 */
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Jobs
{
    public interface IJobStepProvider
    {
        JobStepUIDescriptor ProvideJobStepUiDescriptorFor(JobStepDescriptor descriptor);

        IEnumerable<JobStepUIDescriptor> ProvideJobStepUiDescriptors();

        IEnumerable<JobStepUIDescriptor> ProvideJobStepUiDescriptorsFor(IEnumerable<string> stepKeys);

        IEnumerable<AsyncActionStep> ProvideStepExecutionJobs();
    }
}
