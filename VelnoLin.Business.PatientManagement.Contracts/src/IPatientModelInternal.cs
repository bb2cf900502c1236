using VelnoLin.Data.Dto;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// The side of a stored patient model that the patient management works with: the stored
    /// record and copies for editing.
    /// </summary>
    public interface IPatientModelInternal : IPatientModel
    {
        /// <summary>
        /// The stored record of the patient.
        /// </summary>
        PatientDto Patient { get; }

        /// <summary>
        /// A copy of the patient that can be changed without changing this one.
        /// </summary>
        IPatientModel Clone();
    }
}
