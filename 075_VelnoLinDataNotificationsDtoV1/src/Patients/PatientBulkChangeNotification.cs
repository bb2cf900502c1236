/*
 * Groups several patient before-and-after pairs into one User-context notification, stamped with
 * local time at construction.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Patients
{
    [NotificationContextClass(NotificationContext.User)]
    public class PatientBulkChangeNotification : INotification
    {
        private readonly IReadOnlyList<PatientChange> patientChanges;
        private readonly DateTime? creationTimeStamp;


        public PatientBulkChangeNotification(IReadOnlyList<PatientChange> patientChanges)
        {
            this.creationTimeStamp = DateTime.Now;
            // This keeps the reference the caller passed; nothing here copies the list or checks
            // it for null or emptiness.
            this.patientChanges = patientChanges;
        }

        public IReadOnlyList<PatientChange> PatientChanges => this.patientChanges;

        public int Version => 1;

        public DateTime? CreationTimeStamp => this.creationTimeStamp;
    }
}
