namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// A patient list, including all available parameters
    /// </summary>
    public class PatientList
    {
        /// <summary>
        /// Gets or sets the complete patient count without limitation.
        /// </summary>
        public int OverallCount { get; set; }

        /// <summary>
        /// Gets or sets the patient list.
        /// </summary>
        /// <value>
        /// The patient list.
        /// </value>
        public PatientInfo[] Patients { get; set; }
    }
}
