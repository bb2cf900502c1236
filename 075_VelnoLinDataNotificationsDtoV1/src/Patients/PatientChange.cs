/*
 * Pairs a patient's compact record before and after a change, both set once in the constructor and
 * exposed read-only; PatientBulkChangeNotification holds a list of these.
 */
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Notifications.Dto.V1.Patients
{
    public class PatientChange
    {
        private readonly PatientCompactDto oldPatient;
        private readonly PatientCompactDto newPatient;


        public PatientChange(PatientCompactDto oldPatient, PatientCompactDto newPatient)
        {
            this.oldPatient = oldPatient;
            this.newPatient = newPatient;
        }
        public PatientCompactDto OldPatient => this.oldPatient;
        public PatientCompactDto NewPatient => this.newPatient;
    }
}
