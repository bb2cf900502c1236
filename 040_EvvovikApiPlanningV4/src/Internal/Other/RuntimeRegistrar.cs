/*
 * Exposes probing registration through the runtime interface by passing each directory path or
 * assembly file name straight to the injected probing registrar, with no checks of its own.
 */
namespace Evvovik.Api.Planning.V4.Internal.Other
{
    using VelnoLin.Tools.Extensions.Runtime;
    using Planning.V4.Configuration;

    internal class RuntimeRegistrar : IRuntimeRegistrar
    {
        private readonly IProbingRegistrar _probingRegistrar;

        public RuntimeRegistrar(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        #region Implementation of IRuntimeRegistrar

        public void AddProbingPath(string path)
        {
            _probingRegistrar.AddProbingPath(path);
        }

        /// <summary>
        /// Takes a full file name, not a directory.
        /// </summary>
        public void AddProbingAssembly(string fullFileName)
        {
            _probingRegistrar.AddProbingAssembly(fullFileName);
        }

        #endregion
    }
}
