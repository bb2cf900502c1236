using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// The members of the patient manager that the patient list module (and its import and eraser
    /// clients) call besides <see cref="IPatientManager"/>: edit models, counting, asynchronous
    /// reading, saving and deleting. Callers reach them on an <see cref="IPatientManager"/> through
    /// <see cref="PatientManagerExtensions"/>.
    /// </summary>
    public interface IExtendedPatientManager : IPatientManager
    {
        /// <summary>
        /// An edit model holding the values of <paramref name="patient"/>; for null, the edit model
        /// of a new patient.
        /// </summary>
        IPatientEditModel GetEditModel(IPatientModel patient);

        /// <summary>
        /// The patient of the database key, or null; <paramref name="includeDeleted"/> also finds patients marked deleted.
        /// </summary>
        IPatientModel TryGetPatient(int patientId, bool includeDeleted);

        Task<IPatientModel> TryGetPatientAsync(Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken);

        /// <summary>
        /// The number of stored patients the query matches.
        /// </summary>
        Task<int> GetPatientCountAsync(QueryList query, CancellationToken cancellationToken);

        /// <summary>
        /// The number of stored patients (not marked deleted) other than the edited one with the card id of the edit model.
        /// </summary>
        Task<int> GetPatientCountWithCardIdAsync(IPatientEditModel patientEditModel, CancellationToken cancellationToken);

        /// <summary>
        /// The number of stored patients (not marked deleted) other than the edited one with the names and
        /// birth date of the edit model (names compared trimmed, ignoring case).
        /// </summary>
        Task<int> GetDuplicateCountAsync(IPatientEditModel patientEditModel, CancellationToken cancellationToken);

        /// <summary>
        /// The number of media of the patient that can be shown (not hidden; deleted ones only with
        /// <paramref name="includeDeleted"/>).
        /// </summary>
        int GetPatientDisplayableMediaCount(IPatientModel patientModel, bool includeDeleted);

        /// <summary>
        /// The patient's photo, or null when the patient has none.
        /// </summary>
        Task<MemoryStream> TryGetPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken);

        Task<IPatientModel> CreateOrUpdateAsync(IPatientEditModel patientEditModel, CancellationToken cancellationToken);

        Task DeletePatientAsync(IPatientModel patientModel, CancellationToken cancellationToken);
    }
}
