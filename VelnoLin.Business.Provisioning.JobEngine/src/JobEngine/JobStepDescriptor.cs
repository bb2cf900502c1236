using System;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    /// <summary>
    /// Names one registered job step (action or transition step) by its key.
    /// </summary>
    public class JobStepDescriptor
    {
        public JobStepDescriptor(string key, string name)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A job step needs a key.", nameof(key));
            }

            Key = key;
            Name = name;
        }

        public string Key { get; }

        /// <summary>
        /// The technical name, used in log messages.
        /// </summary>
        public string Name { get; }

        public override string ToString()
        {
            return $"{Key} ({Name})";
        }
    }
}
