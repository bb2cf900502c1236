/*
 * Describes the outcome of registering a patient: the patient's guid plus flags for cancellation,
 * deletion and errors. An empty guid means no patient was chosen, as in the shared NoPatient
 * instance.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class RegisterPatientPayload
    {
        public static readonly RegisterPatientPayload NoPatient;

        static RegisterPatientPayload()
        {
            NoPatient = new RegisterPatientPayload(Guid.Empty) { Cancel = false, ErrorOccurred = false };
        }

        public RegisterPatientPayload(Guid patientGuid)
        {
            PatientGuid = patientGuid;
            Cancel = false;
            ErrorOccurred = false;
        }

        public Guid PatientGuid { get; }

        /// <summary>
        /// False only for Guid.Empty.
        /// </summary>
        public bool HasPatient => PatientGuid != Guid.Empty;

        public bool Cancel { get; set; }

        public bool IsPatientDeleted { get; set; }

        public bool ErrorOccurred { get; set; }
    }
}
