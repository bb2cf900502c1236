using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// This event fires if a patient was modified.
    /// </summary>
    public class PatientModifiedPayload
    {
        /// <summary>
        /// The patient is stored unchecked and may be null.
        /// </summary>
        public PatientModifiedPayload(IPatientSummary patient)
        {
            Patient = patient;
        }

        /// <summary>
        /// The modified patient.
        /// </summary>
        /// <value>
        /// The unique of the modified patient.
        /// </value>
        public IPatientSummary Patient { get; private set; }
    }
}
