using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;

namespace VelnoLin.Data.PatientManagement.Contracts
{
    /// <summary>
    /// Stores, deletes and restores patients and their images.
    /// </summary>
    public interface IPatientStorageService
    {
        Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default);

        Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken);

        Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken);

        /// <summary>
        /// Stores the patient image; a null stream is sent as a request without a body.
        /// </summary>
        Task SavePatientImageAsync(Guid patientGuid, Stream patientImage, CancellationToken cancellationToken);

        Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken);

        Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default);

        Task<PatientImagePathInfoDto> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default);

        /// <summary>
        /// The patient image, or null when the patient has none; the caller disposes the stream.
        /// </summary>
        Task<Stream> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken);
    }
}
