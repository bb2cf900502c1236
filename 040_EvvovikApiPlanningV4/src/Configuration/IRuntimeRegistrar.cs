namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Lets an extension module name the places its own dependencies are loaded from.
    /// </summary>
    public interface IRuntimeRegistrar
    {
        /// <summary>
        /// Adds a folder whose assemblies may be loaded.
        /// </summary>
        void AddProbingPath(string path);

        /// <summary>
        /// Adds one assembly by its full file name.
        /// </summary>
        void AddProbingAssembly(string fullFileName);
    }
}
