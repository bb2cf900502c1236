namespace Evvovik.Api.Common.V2.Runtime
{
    /// <summary>
    /// Provides functionality to register additional probing assemblies.
    /// </summary>
    public interface IRuntimeRegistrar
    {
        /// <summary>
        /// Registers a path for probing assemblies and sub-paths.
        /// </summary>
        /// <param name="path">The additional path to probe for assemblies.</param>
        void AddProbingPath(string path);

        /// <summary>
        /// Registers an assembly as known assembly to the runtime.
        /// </summary>
        /// <param name="fullFileName">The path to the assembly with its file extension.</param>
        void AddProbingAssembly(string fullFileName);
    }
}
