using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
    /// <summary>
    /// Holds the transition steps of one wizard under their keys. Each key can be registered once.
    /// </summary>
    public class TransitionStepRegistrar
    {
        private readonly Dictionary<string, TransitionStepPrototype> _prototypes = new Dictionary<string, TransitionStepPrototype>();

        public TransitionStepRegistrar Register(string key, string name, JobStepMessages messages, Func<ITransitionStep> stepFactory)
        {
            // A null key throws ArgumentNullException before the lookup. A duplicate key throws
            // instead of replacing the earlier step.
            if (_prototypes.ContainsKey(key ?? throw new ArgumentNullException(nameof(key))))
            {
                throw new InvalidOperationException($"Transition step '{key}' is already registered.");
            }

            _prototypes.Add(key, new TransitionStepPrototype(new JobStepDescriptor(key, name), messages, stepFactory));
            // Returns itself so that registrations can be chained.
            return this;
        }

        public TransitionStepPrototype Get(string key)
        {
            // A null key is reported as KeyNotFoundException like an unknown key, not as the
            // ArgumentNullException that the dictionary would raise.
            if (key == null || !_prototypes.TryGetValue(key, out var prototype))
            {
                throw new KeyNotFoundException($"No transition step is registered under '{key}'.");
            }

            return prototype;
        }
    }
}
