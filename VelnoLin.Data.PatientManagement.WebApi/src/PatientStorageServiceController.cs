using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.PatientManagement.Contracts;

namespace VelnoLin.Data.PatientManagement.WebApi
{
    /// <summary>
    /// The patient storage service: the calls the patient storage client (076) sends to PatientStorageService/{action},
    /// the patient by its guid in the query (the permanent deletion by its key).
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class PatientStorageServiceController : ControllerBase
    {
        private readonly IPatientStorageService _patientStorageService;

        public PatientStorageServiceController(IPatientStorageService patientStorageService)
        {
            _patientStorageService = patientStorageService ?? throw new ArgumentNullException(nameof(patientStorageService));
        }

        /// <summary>
        /// The permanent deletion goes by the patient's key, while the soft Delete and Restore
        /// below go by the guid.
        /// </summary>
        [HttpDelete]
        [Route("DeletePatientPermanently")]
        public Task DeletePatientPermanently([FromQuery] int patientId, CancellationToken cancellationToken)
        {
            return _patientStorageService.DeletePatientPermanentlyAsync(patientId, cancellationToken);
        }

        [HttpGet]
        [Route("PDataPath")]
        public Task<PatientPDataPathOperationResultDto> PDataPath([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            return _patientStorageService.GetPDataPathAsync(patientGuid, cancellationToken);
        }

        [HttpPost]
        [Route("SavePatient")]
        public Task<PatientCompactOperationResultDto> SavePatient([FromBody] PatientCompactDto patient, CancellationToken cancellationToken)
        {
            return _patientStorageService.SavePatientAsync(patient, cancellationToken);
        }

        /// <summary>
        /// Stores the patient image sent as the request's body; a request without a body stores none.
        /// </summary>
        [HttpPost]
        [Route("Save")]
        public Task Save([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            // Only a stated length of 0 counts as no image. Without a Content-Length (null), as
            // with a chunked request, the body stream is still passed on.
            var image = Request.ContentLength == 0 ? null : Request.Body;
            return _patientStorageService.SavePatientImageAsync(patientGuid, image, cancellationToken);
        }

        [HttpPut]
        [Route("Delete")]
        public Task<PatientCompactOperationResultDto> Delete([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            // Soft deletion, which Restore undoes; DeletePatientPermanently removes the patient.
            return _patientStorageService.SoftDeletePatientCascadeAsync(patientGuid, cancellationToken);
        }

        [HttpPut]
        [Route("Restore")]
        public Task<PatientCompactOperationResultDto> Restore([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            return _patientStorageService.SoftRestorePatientCascadeAsync(patientGuid, cancellationToken);
        }

        [HttpGet]
        [Route("PatientImagePath")]
        public Task<PatientImagePathInfoDto> PatientImagePath([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            return _patientStorageService.TryGetPatientImagePathAsync(patientGuid, cancellationToken);
        }

        /// <summary>
        /// The patient image; no content when the patient has none.
        /// </summary>
        [HttpGet]
        [Route("PatientImage")]
        public async Task<IActionResult> PatientImage([FromQuery] Guid patientGuid, CancellationToken cancellationToken)
        {
            var image = await _patientStorageService.TryLoadPatientImageAsync(patientGuid, cancellationToken).ConfigureAwait(false);
            // The cast gives both branches one type. File hands the stream to a result that
            // disposes it after writing.
            return image == null ? NoContent() : (IActionResult)File(image, "application/octet-stream");
        }
    }
}
