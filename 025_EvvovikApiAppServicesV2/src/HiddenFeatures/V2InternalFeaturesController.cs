/*
 * Serves a hidden HTTP GET endpoint that returns a patient's full PDATA folder path. It joins the
 * storage root from the server's initial provisioning job with the patient's own relative path.
 * Package and version settings are read once, when the controller is constructed. Each request
 * then runs a patient lookup, a provisioning job lookup and a path join.
 */
using System;
using System.IO;
using System.Web.Http;
using System.Web.Http.Description;
using VelnoLin.Business.Provisioning.Configuration;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Fundamentals.Logging;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V2.HiddenFeatures
{
    /// <summary>
    /// Route prefix and the action route together give "v2/patient/{patient}/pdatapath".
    /// </summary>
    [RoutePrefix("v2")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class V2InternalFeaturesController : ApiController
    {
        private readonly IProvisioningService _provisioningService;
        private readonly IPatientDataService _patientDataService;
        /// <summary>
        /// Holds the package and version ids that select which provisioning job supplies the
        /// storage root.
        /// </summary>
        private readonly TargetVersionSettings _versionDescriptorSettings;

        public V2InternalFeaturesController(IProvisioningService provisioningService, IPatientDataService patientDataService)
        {
            _provisioningService = provisioningService;
            _patientDataService = patientDataService;

            // Logs the provider's description before reading, so the log shows the settings source
            // even if GetSettings throws.
            var provider = new TargetVersionSettingsProvider();
            LoggerService.GetInstance().GetLogger(typeof(V2InternalFeaturesController)).Info(provider.ToLogMessage());
            _versionDescriptorSettings = provider.GetSettings();
        }

        /// <summary>
        /// Gets the pdata path from storage, based on the given patient guid.
        /// </summary>
        /// <returns>The pdata path.</returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("patient/{patient}/pdatapath")]
        [HttpGet]
        public string GetPDataPath(Guid patient)
        {
            // The patient is checked first, so an unknown guid fails before any provisioning call
            // is made.
            var patientDto = _patientDataService.GetByGuid(patient);

            if (patientDto == null)
                throw this.NotFoundException("Patient: " + patient);

            var request = new GetServerProvisioningJobRequest(_versionDescriptorSettings.PackageId, _versionDescriptorSettings.VersionId);
            var provisioningJob = _provisioningService.GetServerInitialJob(request).GetResult();

            // A missing job means no storage root exists yet, so the path cannot be built.
            if (provisioningJob == null)
                throw this.NotSupportedException("There is no PDATA path available. Has the server provision job been executed successfully?");

            var pDataStoragePath = provisioningJob.PdataPath;
            var patientPath = patientDto.GetPatientPath();

            // Path.Combine adds a separator as needed: "D:\pdata" and "ab\cd" give
            // "D:\pdata\ab\cd". A rooted patient path would replace the root entirely.
            return Path.Combine(pDataStoragePath, patientPath);
        }
    }
}
