using System;
using System.Globalization;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// Where a patient's files lie on the media share (PDATA).
    /// </summary>
    public static class PatientPathExtensions
    {
        /// <summary>
        /// Prefix of the patient folders on the media share; the provisioning keeps folders that
        /// match "P_*" as patient folders.
        /// </summary>
        public const string PatientFolderPrefix = "P_";

        /// <summary>
        /// The patient's folder relative to the media share root: "P_" followed by the patient key.
        /// </summary>
        public static string GetPatientPath(this PatientDto patientDto)
        {
            if (patientDto == null)
                throw new ArgumentNullException(nameof(patientDto));

            return PatientFolderPrefix + patientDto.Key.ToString(CultureInfo.InvariantCulture);
        }
    }
}
