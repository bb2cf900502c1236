/*
 * Tells a client that its license was updated, as a version 1 notification carrying only the
 * client id and a local creation timestamp.
 */
using System;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;
using System.ComponentModel;

#pragma warning disable 1591

namespace VelnoLin.Data.Notifications.Dto.V1.License;

/// <summary>
/// A Notification which is sent from the server when a client's license was updated.
/// </summary>
[Serializable]
[NotificationContextClass(NotificationContext.LOCAL_CLIENT)]
public class LicenseInfoUpdatedNotification : INotification
{
    private Guid _clientGuid;

    private DateTime? _creationTimeStamp;

    /// <summary>
    /// The context attribute appears on the constructor as well as on the class. The constructor
    /// sets the id and stamps the time with DateTime.Now.
    /// </summary>
    [NotificationContextClass(NotificationContext.LOCAL_CLIENT)]
    public LicenseInfoUpdatedNotification(Guid clientGuid)
    {
        ClientGuid = clientGuid;
        CreationTimeStamp = DateTime.Now;
    }

    public Guid ClientGuid
    {
        get => _clientGuid;
        set => _clientGuid = value;
    }

    public int Version => 1;

    public DateTime? CreationTimeStamp
    {
        get => _creationTimeStamp;
        set => _creationTimeStamp = value;
    }
}
