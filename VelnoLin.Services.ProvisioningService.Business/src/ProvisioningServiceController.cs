using System;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
    /// <summary>
    /// The provisioning service on the data services' address: routes resolve as /ProvisioningService/{action}, the
    /// calls of the provisioning tools' <c>ProvisioningServiceProxy</c>. Each answers the service's response as JSON.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class ProvisioningServiceController : ControllerBase
    {
        private readonly ProvisioningService _service;

        public ProvisioningServiceController(IProvisioningService service)
        {
            _service = service as ProvisioningService
                       ?? throw new ArgumentException("The provisioning service of the server is needed.", nameof(service));
        }

        [HttpPost]
        public Response<ProvisioningJobDescriptor> GetServerInitialJob([FromBody] GetServerProvisioningJobRequest request) => _service.GetServerInitialJob(request);

        [HttpPost]
        public Response<ProvisioningJobDescriptor> GetClientInitialJob([FromBody] GetClientProvisioningJobRequest request) => _service.GetClientInitialJob(request);

        [HttpGet]
        public Response<LegacyDataDescriptor> GetLegacyData() => _service.GetLegacyData();

        [HttpPost]
        public Response SaveJob([FromBody] ProvisioningJobDescriptor job) => _service.SaveJob(job);

        [HttpPost]
        public Response Delete([FromBody] DeleteProvisioningJobRequest request) => _service.Delete(request);

        [HttpPost]
        public Response RegisterLegacyStation([FromBody] RegisterLegacyStationRequest request) => _service.RegisterLegacyStation(request);

        [HttpPost]
        public Response UnregisterLegacyStation([FromBody] UnregisterLegacyStationRequest request) => _service.UnregisterLegacyStation(request);
    }
}
