/*
 * Reports the ids of patients created and patients changed in one bulk save, as two read-only
 * lists fixed at construction along with the local creation time. ToString renders both lists as
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Patients
{
    [NotificationContextClass(NotificationContext.User)]
    public class PatientBulkSaveNotification : INotification
    {
        private readonly DateTime? creationTimeStamp;
        private readonly IReadOnlyList<Guid> newPatientGuids;
        private readonly IReadOnlyList<Guid> changedPatientGuids;


        public PatientBulkSaveNotification(IReadOnlyList<Guid> newPatientGuids, IReadOnlyList<Guid> changedPatientGuids)
        {
            this.creationTimeStamp = DateTime.Now;
            this.newPatientGuids = newPatientGuids;
            this.changedPatientGuids = changedPatientGuids;
        }

        public int Version => 1;
        public DateTime? CreationTimeStamp => this.creationTimeStamp;
        public IReadOnlyList<Guid> NewPatientGuids => this.newPatientGuids;
        public IReadOnlyList<Guid> ChangedPatientGuids => this.changedPatientGuids;

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // string.Join writes each Guid in its default hyphenated form. An empty list gives
            // empty quotes, as in NewPatientGuids = '', and a null list makes Join throw.
            stringBuilder.Append($"{nameof(NewPatientGuids)} = '" + string.Join(", ", NewPatientGuids) + "'");
            stringBuilder.Append($"{nameof(ChangedPatientGuids)} = '" + string.Join(", ", ChangedPatientGuids) + "'");

            return stringBuilder.ToString();
        }
    }
}
