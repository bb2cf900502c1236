using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Contains selection parameters for the patient workflow step
    /// </summary>
    public class PatientSelectionParameter
    {
        /// <summary>
        /// Creates a new <see cref="PatientSelectionParameter"/>. 
        /// </summary>
        /// <param name="attendingDoctorModel">The attending doctor model we are working on (This is not the current logged in user but the selected)</param>
        /// <param name="searchText">The selected text in the search box</param>
        public PatientSelectionParameter(IUserModel attendingDoctorModel, string searchText)
        {
            // Both values are stored as given without null checks. They cannot change after
            // construction because the setters are private.
            AttendingDoctorModel = attendingDoctorModel;
            SearchText = searchText;
        }

        public IUserModel AttendingDoctorModel { get; private set; }
        /// <summary>
        /// May be null or empty; nothing here validates it.
        /// </summary>
        public string SearchText { get; private set; }
    }
}
