/*
 * Records a failed facade consumer: its type, assembly name, the exception it threw, and the
 * initialization stage at which it failed.
 */
using System;
using VelnoLin.Tools.Extensions.Modularity;

namespace Evvovik.Api.Common.V2.Internal
{
    class FacadeConsumerInitializationError
    {
        public Type Type { get; set; }

        public string AssemblyFullName { get; set; }

        public Exception Exception { get; set; }

        public InitializationStage InitializationStage { get; set; }
    }
}
