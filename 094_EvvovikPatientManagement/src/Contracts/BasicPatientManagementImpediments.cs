using VelnoLin.Fundamentals.Contracts;

namespace Evvovik.PatientManagement
{
    /// <summary>
    /// The reasons that keep a patient from being shown, edited or saved, shared by every patient
    /// management; a module adds its own in a derived class.
    /// </summary>
    public class BasicPatientManagementImpediments
    {
        /// <summary>No patient is given (or selected).</summary>
        public static readonly Impediment NoPatient = new Impediment("BasicPatientManagementImpediments.NoPatient");

        /// <summary>The patient is marked as deleted.</summary>
        public static readonly Impediment PatientIsDeleted = new Impediment("BasicPatientManagementImpediments.PatientIsDeleted");

        /// <summary>The patient is locked by another user or station.</summary>
        public static readonly Impediment PatientIsLocked = new Impediment("BasicPatientManagementImpediments.PatientIsLocked");

        /// <summary>The patient is managed by an external system and can't be changed here.</summary>
        public static readonly Impediment PatientIsExternal = new Impediment("BasicPatientManagementImpediments.PatientIsExternal");

        /// <summary>A patient with the same data exists already.</summary>
        public static readonly Impediment PatientDuplicated = new Impediment("BasicPatientManagementImpediments.PatientDuplicated");

        /// <summary>Another patient has the same card id.</summary>
        public static readonly Impediment PatientCardIdNotUnique = new Impediment("BasicPatientManagementImpediments.PatientCardIdNotUnique");

        /// <summary>The card id is not valid.</summary>
        public static readonly Impediment InvalidCardId = new Impediment("BasicPatientManagementImpediments.InvalidCardId");

        /// <summary>The birth date is not valid.</summary>
        public static readonly Impediment InvalidBirthDate = new Impediment("BasicPatientManagementImpediments.InvalidBirthDate");

        protected BasicPatientManagementImpediments()
        {
        }
    }
}
