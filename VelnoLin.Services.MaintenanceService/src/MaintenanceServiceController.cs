using System.Configuration;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Business.Provisioning.Configuration;

namespace VelnoLin.Services.MaintenanceService
{
    /// <summary>
    /// The server's maintenance service: routes resolve as /MaintenanceService/{action}, the address
    /// <c>MaintenanceManagerLight</c> of the clients asks at start-up.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class MaintenanceServiceController : ControllerBase
    {
        /// <summary>
        /// The version the server is installed in: the version of the "targetVersion" section of the server's
        /// configuration (written by installation, as on the clients), answered as a JSON string.
        /// </summary>
        [HttpGet]
        [Produces("application/json")]
        [ProducesResponseType(200, Type = typeof(string))]
        public string GetServerVersion()
        {
            var section = TargetVersionConfigurationSection.GetInstance()
                ?? throw new ConfigurationErrorsException($"The configuration section '{TargetVersionConfigurationSection.SectionName}' is missing.");
            return section.Version;
        }
    }
}
