using System.Collections.Generic;
using System.Reflection;
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Planning.V5.Configuration;

namespace Evvovik.Api.Planning.V5.Internal.Other
{
    /// <summary>
    /// Forwards extension requests for extra assembly search locations to the probing registrar unchanged;
    /// <see cref="Probe"/> loads the single assemblies registered so far.
    /// </summary>
    internal class RuntimeRegistrar : IRuntimeRegistrar
    {
        private readonly IProbingRegistrar _probingRegistrar;
        private readonly List<string> _probingAssemblies = new List<string>();

        public RuntimeRegistrar(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        public void AddProbingPath(string path)
        {
            _probingRegistrar.AddProbingPath(path);
        }

        /// <summary>
        /// Registers one assembly by its full file name, while AddProbingPath registers a whole
        /// directory.
        /// </summary>
        public void AddProbingAssembly(string fullFileName)
        {
            _probingRegistrar.AddProbingAssembly(fullFileName);
            _probingAssemblies.Add(fullFileName);
        }

        /// <summary>
        /// Loads the registered assemblies, each once.
        /// </summary>
        internal void Probe()
        {
            foreach (var fullFileName in _probingAssemblies)
            {
                Assembly.LoadFrom(fullFileName);
            }

            _probingAssemblies.Clear();
        }
    }
}
