/*
 * Exposes three read-only GET endpoints, each forwarding to the injected environment information
 * service and returning its value as the response body. No state is kept besides that service.
 */
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Environment.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Environment.WebApi
{
    [ApiController]
    [Route("[controller]/[action]")]
    public class EnvironmentInformationServiceController : ControllerBase
    {
        private readonly IEnvironmentInformationService _environmentInformationService;

        public EnvironmentInformationServiceController(IEnvironmentInformationService environmentInformationService)
        {
            _environmentInformationService = environmentInformationService;
        }

        [HttpGet]
        [ActionName("GetServerId")]
        [ProducesResponseType(200, Type = typeof(Guid))]
        public async Task<Guid> GetServerId(CancellationToken cancellationToken = default)
        {
            return await _environmentInformationService.GetServerIdAsync(cancellationToken).ConfigureAwait(false);
        }

        [HttpGet]
        [ActionName("GetServerTarget")]
        [ProducesResponseType(200, Type = typeof(string))]
        public async Task<string> GetServerTarget(CancellationToken cancellationToken = default)
        {
            // Returns the service's string unchanged.
            return await _environmentInformationService.GetServerTargetAsync(cancellationToken).ConfigureAwait(false);
        }

        [HttpGet]
        [ActionName("GetServerUid")]
        [ProducesResponseType(200, Type = typeof(string))]
        public async Task<string> GetServerUid(CancellationToken cancellationToken = default)
        {
            return await _environmentInformationService.GetServerUidAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
