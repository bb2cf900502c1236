/*
 * Fetches legacy data from the provisioning service over WCF. Each call builds a fresh client
 * proxy from the endpoint configured under the name "provisioningService". Failures are returned
 * as an error response rather than thrown.
 */
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Communication;
using VelnoLin.Tools.Extensions.Communication.WcfProxy;
using VelnoLin.Tools.WcfProxy;
using System;
using System.ServiceModel.Description;

namespace SIDEXISNG.OptMan.Services
{
    internal class ProvisioningServiceProxy
    {
        public static Response<LegacyDataDescriptor> GetLegacyData()
        {
            try
            {
                ServiceEndpoint serviceEndpoint = VelnoLin.Tools.WcfProxy.ServiceEndpointFactory.CreateServiceEndpoint<IProvisioningService>("provisioningService");
                IProvisioningService provisioningService = new WcfClientProxyGenerator(LoggerService.GetInstance()).Create<IProvisioningService>(new ServiceMetadata<IProvisioningService>(), serviceEndpoint);
                return provisioningService.GetLegacyData();
            }
            catch (Exception ex)
            {
                // Exceptions from endpoint creation, proxy generation or the remote call all end
                // here, so callers always receive a response object.
                return Response<LegacyDataDescriptor>.CreateErrorResponse(ex, "Error on retrieving legacy data.");
            }
        }
    }
}
