using VelnoLin.Data.PatientManagement.Contracts;

namespace Evvovik.PatientManagement.Contracts
{
    /// <inheritdoc />
    public class PatientManagementImpediments : BasicPatientManagementImpediments
    {
        /// <summary>
        /// If the patient is already registered in a database and no further changes are allowed.
        /// </summary>
        public static readonly VelnoLin.Fundamentals.Contracts.Impediment PatientIsRegistered;

        /// <summary>
        /// If the current user does not have sufficient permissions for this action.
        /// </summary>
        public static readonly VelnoLin.Fundamentals.Contracts.Impediment InsufficientPermissions;

        /// <summary>
        /// If the application is blocked by a others process (e.g. downloading)
        /// </summary>
        public static readonly VelnoLin.Fundamentals.Contracts.Impediment WorkflowBlocked;

        /// <summary>
        /// If the selected patient does not have any media.
        /// </summary>
        public static readonly VelnoLin.Fundamentals.Contracts.Impediment PatientHasNoMedia;

        /// <summary>
        /// If the patient does not have any medias in the collection.
        /// </summary>
        public static readonly VelnoLin.Fundamentals.Contracts.Impediment NoMedia;

        /// <summary>
        /// If the media is marked as deleted.
        /// </summary>
        public static readonly VelnoLin.Fundamentals.Contracts.Impediment MediaIsDeleted;

        public static readonly VelnoLin.Fundamentals.Contracts.Impediment MediaNotLoadable;

        /// <summary>
        /// The static constructor runs once, before the first use of any member of this class. Each
        /// readonly field is assigned only here, so every caller shares the same Impediment
        /// instance.
        /// </summary>
        static PatientManagementImpediments()
        {
            // Each key follows the pattern "PatientManagementImpediments." plus the field name.
            // The keys must stay distinct from each other. A new field needs its own line here, or
            // it stays null.
            PatientIsRegistered = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.PatientIsRegistered");
            InsufficientPermissions = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.InsufficientPermissions");
            WorkflowBlocked = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.WorkflowBlocked");
            PatientHasNoMedia = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.PatientHasNoMedia");
            NoMedia = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.NoMedia");
            MediaIsDeleted = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.MediaIsDeleted");
            MediaNotLoadable = new VelnoLin.Fundamentals.Contracts.Impediment("PatientManagementImpediments.MediaNotLoadable");
        }
    }
}
