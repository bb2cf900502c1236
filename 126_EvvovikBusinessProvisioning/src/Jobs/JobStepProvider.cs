/*
 * Supplies action steps and their UI descriptors for one execution context type, all taken from a
 * single registrar. The two whole-set methods call factory delegates given at construction and
 * pass them the registrar on every call, so the sets are rebuilt each time. The per-key methods
 * look prototypes up in the registrar directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace Evvovik.Business.Provisioning.Jobs
{
    public class JobStepProvider<TActionStepExecutionContext> : IJobStepProvider
    {
        private readonly ActionStepRegistrar<TActionStepExecutionContext> _actionStepRegistrar;
        /// <summary>
        /// Produces the UI descriptors for the full step set from the registrar.
        /// </summary>
        private readonly Func<ActionStepRegistrar<TActionStepExecutionContext>, IEnumerable<JobStepUIDescriptor>> _jobStepUiDescriptorFactory;
        /// <summary>
        /// Produces the executable async steps for the full step set from the registrar.
        /// </summary>
        private readonly Func<ActionStepRegistrar<TActionStepExecutionContext>, IEnumerable<AsyncActionStep>> _jobActionFactory;


        public JobStepProvider(ActionStepRegistrar<TActionStepExecutionContext> actionStepRegistrar, Func<ActionStepRegistrar<TActionStepExecutionContext>, IEnumerable<JobStepUIDescriptor>> jobStepUiDescriptorFactory, Func<ActionStepRegistrar<TActionStepExecutionContext>, IEnumerable<AsyncActionStep>> jobActionFactory)
        {
            _actionStepRegistrar = actionStepRegistrar;
            _jobStepUiDescriptorFactory = jobStepUiDescriptorFactory;
            _jobActionFactory = jobActionFactory;
        }

        public IEnumerable<JobStepUIDescriptor> ProvideJobStepUiDescriptors()
        {
            return _jobStepUiDescriptorFactory.Invoke(_actionStepRegistrar);
        }
        public IEnumerable<AsyncActionStep> ProvideStepExecutionJobs()
        {
            return _jobActionFactory.Invoke(_actionStepRegistrar);
        }

        public IEnumerable<JobStepUIDescriptor> ProvideJobStepUiDescriptorsFor(IEnumerable<string> stepKeys)
        {
            // The Select is lazy: registrar lookups run when the result is enumerated and run
            // again on every enumeration. Output order follows stepKeys, and a repeated key yields
            // a repeated descriptor.
            return stepKeys.Select(key => _actionStepRegistrar.Get(key).GetUIDescriptor());
        }

        public JobStepUIDescriptor ProvideJobStepUiDescriptorFor(JobStepDescriptor descriptor)
        {
            // Resolves by the descriptor's Key alone; no other descriptor field is used.
            return _actionStepRegistrar.Get(descriptor.Key).GetUIDescriptor();
        }
    }
}
