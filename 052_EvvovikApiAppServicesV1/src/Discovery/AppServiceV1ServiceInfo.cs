using System;
using Evvovik.Api.AppServicesTools;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Api.AppServices.V1.Discovery
{
    /// <summary>
    /// Discovery details for this service: fixed identity, version 1, plain HTTP; its routes sit
    /// directly under the app services' base address.
    /// </summary>
    public class AppServiceV1ServiceInfo : DiscoveryServiceInfoBase
    {
        /// <summary>
        /// This guid identifies the service in discovery and must stay stable.
        /// </summary>
        private readonly Guid _serviceGuid = new Guid("5b0f6a2e-3c1d-4e8a-9f47-1d2c6b8e0a31");

        public AppServiceV1ServiceInfo(ILoggerService loggerService)
            : base(loggerService)
        {
        }

        protected override Guid ServiceGuid => _serviceGuid;
        protected override string BaseAddressSuffix => string.Empty;
        protected override int Version => 1;
        protected override bool IsHttpsEnabled => false;
    }
}
