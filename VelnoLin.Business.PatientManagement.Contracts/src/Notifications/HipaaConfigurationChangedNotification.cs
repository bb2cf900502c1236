using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Business.PatientManagement.Contracts.Notifications
{
    /// <summary>
    /// Sent to all stations after the HIPAA privacy settings were saved; receivers read the
    /// settings again.
    /// </summary>
    [Serializable]
    [NotificationContextClass(NotificationContext.UseCase)]
    public class HipaaConfigurationChangedNotification : INotification
    {
        public HipaaConfigurationChangedNotification()
        {
            CreationTimeStamp = DateTime.Now;
        }

        public int Version => 1;

        public DateTime? CreationTimeStamp { get; set; }
    }
}
