using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;

namespace Evvovik.PatientManagement
{
    /// <summary>
    /// The rules deciding whether the patient manager may delete, un-delete or save a patient, told
    /// as <see cref="BasicPatientManagementImpediments"/>.
    /// </summary>
    public static class PatientManagerImpedimentExtensions
    {
        /// <summary>
        /// Un-deleting a patient that is not marked deleted.
        /// </summary>
        public static readonly Impediment PatientIsNotDeleted = new Impediment("BasicPatientManagementImpediments.PatientIsNotDeleted");

        /// <summary>
        /// A patient can be deleted if there is one and it is not marked deleted yet.
        /// </summary>
        public static bool CanDelete(this IPatientManager patientManager, IPatientModel patient, out ImpedimentSet impediments)
        {
            impediments = new ImpedimentSet();
            if (patient == null)
            {
                impediments.Add(BasicPatientManagementImpediments.NoPatient);
            }
            else if (patient.IsDeleted)
            {
                impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);
            }

            return impediments.IsEmpty();
        }

        /// <summary>
        /// A patient can be un-deleted if there is one and it is marked deleted.
        /// </summary>
        public static bool CanUndelete(this IPatientManager patientManager, IPatientModel patient, out ImpedimentSet impediments)
        {
            impediments = new ImpedimentSet();
            if (patient == null)
            {
                impediments.Add(BasicPatientManagementImpediments.NoPatient);
            }
            else if (!patient.IsDeleted)
            {
                impediments.Add(PatientIsNotDeleted);
            }

            return impediments.IsEmpty();
        }

        /// <summary>
        /// The impediments to saving the edited patient: a birth date in the future (or the
        /// <see cref="DateTime.MaxValue"/> the editor sets for text it cannot read), a card id with
        /// other characters than letters and digits, a card id another patient has, or another
        /// patient of the same names and birth date. Missing values are the editor's own checks.
        /// </summary>
        public static async Task<ImpedimentSet> CanCreateOrUpdateAsync(this IPatientManager patientManager, IPatientEditModel editModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (patientManager == null) throw new ArgumentNullException(nameof(patientManager));
            if (editModel == null) throw new ArgumentNullException(nameof(editModel));

            var impediments = new ImpedimentSet();

            var birthDate = editModel.BirthDate.Get();
            if (birthDate.HasValue && birthDate.Value.Date > DateTime.Today)
            {
                impediments.Add(BasicPatientManagementImpediments.InvalidBirthDate);
            }

            var cardId = editModel.CardId.Get()?.Trim();
            if (!string.IsNullOrEmpty(cardId) && !cardId.All(char.IsLetterOrDigit))
            {
                impediments.Add(BasicPatientManagementImpediments.InvalidCardId);
            }

            if (patientManager is IExtendedPatientManager extended)
            {
                if (!string.IsNullOrEmpty(cardId) &&
                    await extended.GetPatientCountWithCardIdAsync(editModel, cancellationToken).ConfigureAwait(false) > 0)
                {
                    impediments.Add(BasicPatientManagementImpediments.PatientCardIdNotUnique);
                }

                if (!impediments.Contains(BasicPatientManagementImpediments.InvalidBirthDate) &&
                    await extended.GetDuplicateCountAsync(editModel, cancellationToken).ConfigureAwait(false) > 0)
                {
                    impediments.Add(BasicPatientManagementImpediments.PatientDuplicated);
                }
            }

            return impediments;
        }
    }
}
