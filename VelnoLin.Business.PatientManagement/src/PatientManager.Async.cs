using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// The members of <see cref="IExtendedPatientManager"/>: edit models, counting, and the
    /// asynchronous forms of reading, saving and deleting.
    /// </summary>
    public partial class PatientManager : IExtendedPatientManager
    {
        public IPatientEditModel GetEditModel(IPatientModel patient)
        {
            var editModel = CreateEditModel();
            // Without a patient, the edit model starts from a blank, unsaved patient whose entry
            // date is already set to now.
            editModel.InitializeFrom(patient ?? CreateModel(new PatientDto { EntryDate = DateTime.Now }));
            return editModel;
        }

        public IPatientModel TryGetPatient(int patientId, bool includeDeleted)
        {
            var dto = PatientData.GetByKey(patientId);
            // A deleted patient counts as not found unless includeDeleted is set. A found one
            // replaces the cached model.
            if (dto == null || (dto.IsDeleted && !includeDeleted))
            {
                return null;
            }

            return Remember(CreateModel(dto));
        }

        public Task<IPatientModel> TryGetPatientAsync(Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken)
        {
            // This lookup never reads the cache. The token only prevents the start; a lookup
            // already running finishes.
            return Task.Run(() => TryGetPatient(patientGuid, includeDeleted), cancellationToken);
        }

        public Task<int> GetPatientCountAsync(QueryList query, CancellationToken cancellationToken)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));

            return Task.Run(() => PatientData.PostPatientQueryCount(query), cancellationToken);
        }

        public Task<int> GetPatientCountWithCardIdAsync(IPatientEditModel patientEditModel, CancellationToken cancellationToken)
        {
            if (patientEditModel == null) throw new ArgumentNullException(nameof(patientEditModel));

            string cardId = NormalizeCardId(patientEditModel.CardId.Get());
            // Leaves the edited patient out of its own count. A new patient, or an edit model of
            // another type, uses Guid.Empty.
            Guid editedGuid = (patientEditModel as PatientEditModel)?.PatientGuid ?? Guid.Empty;
            if (cardId == null)
            {
                // Patients without a card id never collide.
                return Task.FromResult(0);
            }

            return Task.Run(() =>
            {
                var query = new AndQueryList();
                query.AddQueryEntry(nameof(PatientDto.CardId), cardId);
                // The card id is compared again, trimmed and ignoring case, so the count does not
                // depend on how the store compares text.
                return (PatientData.SearchPatients(query, 0, 0, false) ?? Enumerable.Empty<PatientDto>())
                    .Count(dto => dto != null && dto.Guid != editedGuid
                                  && string.Equals(dto.CardId?.Trim(), cardId, StringComparison.OrdinalIgnoreCase));
            }, cancellationToken);
        }

        public Task<int> GetDuplicateCountAsync(IPatientEditModel patientEditModel, CancellationToken cancellationToken)
        {
            if (patientEditModel == null) throw new ArgumentNullException(nameof(patientEditModel));

            string firstName = patientEditModel.FirstName.Get()?.Trim();
            string lastName = patientEditModel.LastName.Get()?.Trim();
            DateTime? birthDate = patientEditModel.BirthDate.Get()?.Date;
            Guid editedGuid = (patientEditModel as PatientEditModel)?.PatientGuid ?? Guid.Empty;
            if (string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName) || !birthDate.HasValue)
            {
                // Incomplete data is reported as such, not as a duplicate.
                return Task.FromResult(0);
            }

            return Task.Run(() =>
            {
                var query = new AndQueryList();
                // Only the birth date goes into the query; names are compared below, as in
                // GetPatients.
                query.AddQueryEntry(nameof(PatientDto.BirthDate), birthDate.Value);
                return (PatientData.SearchPatients(query, 0, 0, false) ?? Enumerable.Empty<PatientDto>())
                    .Count(dto => dto != null && dto.Guid != editedGuid
                                  && string.Equals(dto.FirstName?.Trim(), firstName, StringComparison.OrdinalIgnoreCase)
                                  && string.Equals(dto.LastName?.Trim(), lastName, StringComparison.OrdinalIgnoreCase)
                                  && dto.BirthDate.HasValue && dto.BirthDate.Value.Date == birthDate.Value);
            }, cancellationToken);
        }

        public int GetPatientDisplayableMediaCount(IPatientModel patientModel, bool includeDeleted)
        {
            if (patientModel == null) throw new ArgumentNullException(nameof(patientModel));

            // A model without a key is looked up by Guid. A patient unknown to the store has no
            // media.
            int patientKey = patientModel.Key != 0 ? patientModel.Key : PatientData.GetByGuid(patientModel.Guid)?.Key ?? 0;
            if (patientKey == 0)
            {
                return 0;
            }

            var mediaBaseDataService = _mediaBaseDataService() ?? throw new InvalidOperationException("No media data service is available.");
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);
            // Hidden media are never counted, unlike in GetPatientMediaCount.
            query.AddQueryEntry(nameof(MediaBaseDto.IsHidden), false);
            if (!includeDeleted)
            {
                query.AddQueryEntry(nameof(MediaBaseDto.IsDeleted), false);
            }

            return (mediaBaseDataService.GetIds(query) ?? Enumerable.Empty<int>()).Count();
        }

        public Task<MemoryStream> TryGetPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // Uses the cache and includes deleted patients, so a deleted patient's photo can
                // still be read.
                var patient = TryGetPatientModel(patientGuid, true, true);
                return patient == null ? null : patient.TryGetPatientImage();
            }, cancellationToken);
        }

        public Task<IPatientModel> CreateOrUpdateAsync(IPatientEditModel patientEditModel, CancellationToken cancellationToken)
        {
            // Checked before Task.Run, so a null argument throws at the call instead of faulting
            // the task.
            if (patientEditModel == null) throw new ArgumentNullException(nameof(patientEditModel));

            return Task.Run(() => CreateOrUpdate(patientEditModel), cancellationToken);
        }

        public Task DeletePatientAsync(IPatientModel patientModel, CancellationToken cancellationToken)
        {
            if (patientModel == null) throw new ArgumentNullException(nameof(patientModel));

            return Task.Run(() => DeletePatientModel(patientModel), cancellationToken);
        }
    }
}
