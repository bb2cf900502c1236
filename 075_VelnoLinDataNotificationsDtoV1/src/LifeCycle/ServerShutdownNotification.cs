/*
 * Announces a server shutdown as a version 1 notification whose only data is a local timestamp,
 * fixed when the object is constructed and never settable afterwards.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

#pragma warning disable 1591

namespace VelnoLin.Data.Notifications.Dto.V1.LifeCycle;

[Serializable]
[NotificationContextClass(NotificationContext.ALL_INSTANCES)]
public class ServerShutdownNotification : INotification
{
    private readonly DateTime? _creationTimeStamp = DateTime.Now;

    public int Version => 1;

    public DateTime? CreationTimeStamp => _creationTimeStamp;
}
