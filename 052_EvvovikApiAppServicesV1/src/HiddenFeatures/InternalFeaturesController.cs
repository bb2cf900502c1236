using System;
using System.IO;
using System.Web.Http;
using System.Web.Http.Description;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V1.HiddenFeatures
{
    /// <summary>
    /// Internal routes of the version 1 services; not listed in API descriptions.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    public class InternalFeaturesController : ApiController
    {
        private readonly IProvisioningService _provisioningService;
        private readonly IPatientDataService _patientDataService;
        private readonly TargetVersionSettings _versionDescriptorSettings;

        public InternalFeaturesController(IProvisioningService provisioningService, IPatientDataService patientDataService)
        {
            _provisioningService = provisioningService;
            _patientDataService = patientDataService;
            // Read once, when the controller is built, and used for every provisioning lookup it
            // makes.
            _versionDescriptorSettings = new TargetVersionSettingsProvider().GetSettings();
        }

        /// <summary>
        /// The patient's folder on the media share: the PDATA path of the server's initial
        /// provisioning job joined with the patient's relative path.
        /// </summary>
        [Route("patient/{patient}/pdatapath")]
        [HttpGet]
        public string GetPDataPath(Guid patient)
        {
            var patientDto = _patientDataService.GetByGuid(patient);
            // An unknown patient is reported before provisioning is asked.
            if (patientDto == null)
                throw this.NotFoundException("Patient: " + patient);

            // The server's job is found by the package and version from the target version
            // settings.
            var request = new GetServerProvisioningJobRequest(_versionDescriptorSettings.PackageId, _versionDescriptorSettings.VersionId);
            // GetResult blocks the request thread until the provisioning service answers.
            var provisioningJob = _provisioningService.GetServerInitialJob(request).GetResult();
            // Without the initial job there is no PDATA root to join the patient's path to.
            if (provisioningJob == null)
                throw this.NotSupportedException("There is no PDATA path available. Has the server provision job been executed successfully?");

            return Path.Combine(provisioningJob.PdataPath, patientDto.GetPatientPath());
        }
    }
}
