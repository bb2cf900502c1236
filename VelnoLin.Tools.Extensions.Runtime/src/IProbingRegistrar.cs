namespace VelnoLin.Tools.Extensions.Runtime
{
    /// <summary>
    /// Collects the places outside the application folder where assemblies are looked for (the folders of extension
    /// modules and single assembly files); the <see cref="ExternalAssemblyResolver"/> resolves from them.
    /// </summary>
    public interface IProbingRegistrar
    {
        /// <summary>
        /// Adds a folder whose assemblies (*.dll, *.exe) may be resolved.
        /// </summary>
        void AddProbingPath(string path);

        /// <summary>
        /// Adds one assembly file (full file name) that may be resolved.
        /// </summary>
        void AddProbingAssembly(string fullFileName);
    }
}
