using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The card that shows the selected patient's data and media.
    /// </summary>
    public interface IPatientCardViewModel
    {
        /// <summary>
        /// Shows <paramref name="patient"/> (null: no patient).
        /// </summary>
        void SetTargetPatient(IPatientModel patient);
    }
}
