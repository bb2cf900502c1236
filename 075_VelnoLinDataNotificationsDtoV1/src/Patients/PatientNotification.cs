/*
 * Exposes a patient's compact record before and after a change, plus a timestamp, under the
 * Patient notification context rather than the User context the other patient notifications use;
 * Version is fixed at 1.
 */
using System;
using VelnoLin.Data.Dto;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Patients
{
    [NotificationContextClass(NotificationContext.Patient)]
    public class PatientNotification : INotification
    {
        private readonly DateTime? creationTimeStamp;
        private readonly PatientCompactDto oldPatient;
        private readonly PatientCompactDto newPatient;


        public int Version => 1;
        public DateTime? CreationTimeStamp => this.creationTimeStamp;
        public PatientCompactDto OldPatient => this.oldPatient;
        public PatientCompactDto NewPatient => this.newPatient;
    }
}
