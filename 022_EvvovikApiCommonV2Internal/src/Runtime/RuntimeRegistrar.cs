/*
 * Forwards probing-path and probing-assembly registrations unchanged to the injected
 * IProbingRegistrar. It adds no checks, state or call-order rules of its own, and only exposes
 * that registrar through IRuntimeRegistrar.
 */
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Common.V2.Runtime;

namespace Evvovik.Api.Common.V2.Internal.Runtime
{
    internal class RuntimeRegistrar : IRuntimeRegistrar
    {
        private readonly IProbingRegistrar _probingRegistrar;

        public RuntimeRegistrar(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        /// <inheritdoc />
        public void AddProbingPath(string path)
        {
            _probingRegistrar.AddProbingPath(path);
        }

        /// <inheritdoc />
        public void AddProbingAssembly(string fullFileName)
        {
            _probingRegistrar.AddProbingAssembly(fullFileName);
        }
    }
}
