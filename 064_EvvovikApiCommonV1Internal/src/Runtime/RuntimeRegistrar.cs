using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Common.V1.Runtime;

namespace Evvovik.Api.Common.V1.Internal.Runtime
{
    /// <summary>
    /// The first API version's runtime registrar: the second version's.
    /// </summary>
    internal class RuntimeRegistrar : V2.Internal.Runtime.RuntimeRegistrar, IRuntimeRegistrar
    {
        public RuntimeRegistrar(IProbingRegistrar probingRegistrar)
            : base(probingRegistrar)
        {
        }
    }
}
