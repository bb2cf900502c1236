using System.IO;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Access to the patient's photo.
    /// </summary>
    public static class PatientModelImageExtensions
    {
        /// <summary>
        /// The patient's photo, or null when the patient has none.
        /// </summary>
        public static MemoryStream TryGetPatientImage(this IPatientModel patient)
        {
            if (patient == null || !patient.GetHasPatientImage())
            {
                return null;
            }

            return patient.GetPatientImage();
        }
    }
}
