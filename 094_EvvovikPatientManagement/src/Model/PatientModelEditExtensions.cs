using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;

namespace Evvovik.PatientManagement.Model
{
    /// <summary>
    /// Editing a patient through the patient manager of the module's registered
    /// <see cref="PatientManagementModel"/>: take an edit instance, check it, and commit it. A null
    /// patient stands for a new one.
    /// </summary>
    public static class PatientModelEditExtensions
    {
        /// <summary>
        /// A new edit model holding the values of the patient (of a new patient for null). The
        /// patient is remembered as the one the edit model belongs to.
        /// </summary>
        public static IPatientEditModel GetEditInstance(this IPatientModel patient)
        {
            var editModel = PatientManagementModel.RegisteredPatientManager.GetEditModel(patient);
            PatientManagementModel.SetEditSource(editModel, patient);
            return editModel;
        }

        /// <summary>
        /// The impediments to storing the patient as it stands: a birth date in the future, a card
        /// id with special characters or used by another patient, or another patient with the same
        /// names and birth date.
        /// </summary>
        public static Task<ImpedimentSet> GetImpedimentsAsync(this IPatientModel patient)
        {
            var patientManager = PatientManagementModel.RegisteredPatientManager;
            return patientManager.CanCreateOrUpdateAsync(patientManager.GetEditModel(patient));
        }

        /// <summary>
        /// Checks whether the patient (a new one for null) can be stored with the values of the edit
        /// model; returns the impediments, empty if it can. With <paramref name="checkOtherPatients"/>
        /// false only the values themselves are checked (birth date, card id characters), not the
        /// card id and names of the other patients.
        /// </summary>
        public static Impediment[] TryUpdate(this IPatientModel patient, IPatientEditModel editModel, bool checkOtherPatients)
        {
            var impediments = PatientManagementModel.RegisteredPatientManager
                .CanCreateOrUpdateAsync(editModel)
                .GetAwaiter()
                .GetResult();

            return impediments
                .Where(impediment => checkOtherPatients
                                     || (!Equals(impediment, BasicPatientManagementImpediments.PatientCardIdNotUnique)
                                         && !Equals(impediment, BasicPatientManagementImpediments.PatientDuplicated)))
                .ToArray();
        }

        /// <summary>
        /// Commits the edit: the patient (a new one for null) is stored with the values of the edit
        /// model. The stored patient is returned.
        /// </summary>
        public static IPatientModel EndEdit(this IPatientModel patient, IPatientEditModel editModel)
        {
            var saved = PatientManagementModel.RegisteredPatientManager.CreateOrUpdate(editModel);
            if (patient != null && !ReferenceEquals(patient, saved) && patient.Guid == saved.Guid)
            {
                // The caller's instance shows the committed values as well.
                PatientManagementModel.ApplyValues(editModel, patient);
            }

            return saved;
        }
    }
}
