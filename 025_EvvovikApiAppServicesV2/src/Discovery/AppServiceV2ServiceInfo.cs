/*
 * Supplies fixed discovery values for the version 2 service through overridden base properties: a
 * constant service identifier, the "/v2" address suffix, version number 2 and HTTPS turned off.
 */
using System;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Api.AppServicesTools;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Api.AppServices.V2.Discovery
{
    public class AppServiceV2ServiceInfo : DiscoveryServiceInfoBase
    {
        /// <summary>
        /// Fixed in code, so every instance reports the same identifier.
        /// </summary>
        private readonly Guid _serviceGuid = new Guid("34cae3d8-a93b-4a10-ba74-2d3f9d94f2e1");

        public AppServiceV2ServiceInfo(IProvisioningService provisioningService, ILoggerService loggerService)
            : base(loggerService)
        {
        }

        protected override Guid ServiceGuid => _serviceGuid;
        protected override string BaseAddressSuffix => "/v2";
        protected override int Version => 2;
        protected override bool IsHttpsEnabled => false;
    }
}
