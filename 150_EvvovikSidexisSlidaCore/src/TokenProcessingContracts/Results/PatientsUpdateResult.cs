using System.Collections.Generic;
using VelnoLin.Data.Services.Contracts.Base;
using Evvovik.Sidexis.SlidaCore.Results;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessingContracts.Results
{
    /// <summary>
    /// Represents the update result for the patient
    /// </summary>
    public class PatientsUpdateResult
    {
        /// <summary>
        /// Gets or sets the updated patient list
        /// </summary>
        public List<PatientUpdateInfo> UpdatedPatients { get; set; }

        /// <summary>
        /// Gets or sets the patient results for the non updated patient
        /// </summary>
        public List<PatientSaveResult> NotUpdatedPatientResults { get; set; }
    }
}
