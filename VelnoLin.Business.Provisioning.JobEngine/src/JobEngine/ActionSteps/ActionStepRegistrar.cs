using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
    /// <summary>
    /// Holds the action steps a job can be configured from, under their keys. Each key can be
    /// registered once; one step type may serve several keys with different request selectors.
    /// </summary>
    public class ActionStepRegistrar<TActionStepExecutionContext>
    {
        private readonly Dictionary<string, ActionStepPrototype<TActionStepExecutionContext>> _prototypes =
            new Dictionary<string, ActionStepPrototype<TActionStepExecutionContext>>();

        /// <summary>
        /// Registers a step. The factory builds a new step per run; the selector returns the method
        /// that builds the step's request, called only when the step runs.
        /// </summary>
        public ActionStepRegistrar<TActionStepExecutionContext> Register(
            string key,
            string name,
            JobStepMessages messages,
            Func<TActionStepExecutionContext, IActionStep> stepFactory,
            Func<TActionStepExecutionContext, Func<object>> requestSelector)
        {
            if (_prototypes.ContainsKey(key ?? throw new ArgumentNullException(nameof(key))))
            {
                throw new InvalidOperationException($"Action step '{key}' is already registered.");
            }

            _prototypes.Add(key, new ActionStepPrototype<TActionStepExecutionContext>(new JobStepDescriptor(key, name), messages, stepFactory, requestSelector));
            return this;
        }

        public ActionStepPrototype<TActionStepExecutionContext> Get(string key)
        {
            if (key == null || !_prototypes.TryGetValue(key, out var prototype))
            {
                throw new KeyNotFoundException($"No action step is registered under '{key}'.");
            }

            return prototype;
        }
    }
}
