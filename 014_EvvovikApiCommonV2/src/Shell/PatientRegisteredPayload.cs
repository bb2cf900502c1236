using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// This event fires when a the toolpanel switches the open patient.
    /// </summary>
    public class PatientRegisteredPayload
    {
        /// <summary>
        /// Either side can be null: OldPatient when no patient was open before, NewPatient when the
        /// switch closed the patient.
        /// </summary>
        public PatientRegisteredPayload(IPatientSummary oldPatient, IPatientSummary newPatient)
        {
            OldPatient = oldPatient;
            NewPatient = newPatient;
        }

        /// <summary>
        /// The patient that was open before. Can be null if there was no patient open before the switch to the new one.
        /// </summary>
        /// <value>
        /// The patient that was open before the switch.
        /// </value>
        public IPatientSummary OldPatient { get; private set; }

        /// <summary>
        /// The new patient. Can be null if the switch was an unregister which means that no patient is opened.
        /// </summary>
        /// <value>
        /// The patient that is the new patient.
        /// </value>
        public IPatientSummary NewPatient { get; private set; }
    }
}
