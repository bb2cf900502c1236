using VelnoLin.Data.Dto;

namespace Evvovik.Sidexis.SlidaCore.Results
{
    /// <summary>
    /// Helpfull class to combine the old and the new patient data
    /// </summary>
    public class PatientUpdateInfo
    {
        #region Public Properties 

        /// <summary>
        /// Gets or sets the old patient
        /// </summary>
        public PatientDto OldPatient { get; set; }

        /// <summary>
        /// Gets or sets the new patient
        /// </summary>
        public PatientDto NewPatient { get; set; }
        #endregion
    }
}
