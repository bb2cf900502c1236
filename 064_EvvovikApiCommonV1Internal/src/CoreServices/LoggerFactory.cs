using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// The first API version's logger factory: the second version's.
    /// </summary>
    internal class LoggerFactory : V2.Internal.CoreServices.LoggerFactory, ILoggerFactory
    {
        public LoggerFactory(ILoggerService loggerService)
            : base(loggerService)
        {
        }
    }
}
