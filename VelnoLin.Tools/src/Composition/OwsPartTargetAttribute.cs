using System;

namespace VelnoLin.Tools.Composition
{
    /// <summary>
    /// Where a composed part is meant to run.
    /// </summary>
    public enum ePartTarget
    {
        /// <summary>In the process that composes it.</summary>
        Local,

        /// <summary>In a remote (server) process.</summary>
        Remote,
    }

    /// <summary>
    /// Marks an exported part with the process it is meant to run in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OwsPartTargetAttribute : Attribute
    {
        public OwsPartTargetAttribute(ePartTarget target)
        {
            Target = target;
        }

        public ePartTarget Target { get; }
    }
}
