using System.Collections.Generic;
using VelnoLin.Data.Services.Contracts.Base;
using Evvovik.Sidexis.SlidaCore.Results;

namespace Evvovik.Sidexis.SlidaCore.TokenProcessingContracts.Results
{
    /// <summary>
    /// Represents the insert result for the patients
    /// </summary>
    public class PatientsInsertResult
    {
        /// <summary>
        /// Gets or sets the list for the inserted patient results
        /// </summary>
        public List<PatientSaveResult> InsertedPatientResults { get; set; }

        /// <summary>
        /// Gets or sets the list for the not inserted patient results
        /// </summary>
        public List<PatientSaveResult> NotInsertedPatientResults { get; set; }
    }
}
